using System;
using System.Globalization;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Removes red eyes inside the selection. A pixel counts as red when red squared is at least
	/// Treshold times green squared plus blue squared; its lightness is multiplied by Darken.
	/// </summary>
	public sealed class RedEyeImageCommand : ImageCommandSingle
	{
		public const string NAME = "RedEye";

		private double treshold;
		private double darken;

		public override string Name
		{
			get { return NAME; }
		}

		public override string Text
		{
			get { return MainClass.Language.Translate("Red Eye Reduction", "ImageCommands"); }
		}

		public override Preset DefaultPreset
		{
			get
			{
				return new Preset(new string[] {"treshold", "darken"}, new string[] {"2", "0.8"});
			}
		}

		public override Preset CurrentPreset
		{
			get
			{
				return new Preset(new string[] {"treshold", "darken"},
					new string[] {treshold.ToString(CultureInfo.InvariantCulture), darken.ToString(CultureInfo.InvariantCulture)});
			}
		}

		protected override bool RememberLastUsedPreset
		{
			get { return true; }
		}

		public double Treshold
		{
			get { return treshold; }
			set { treshold = value; }
		}

		public double Darken
		{
			get { return darken; }
			set { darken = value; }
		}

		public RedEyeImageCommand()
			: base(MainClass.Language, SelectionSupport.Required)
		{
			SetPreset(DefaultPreset);
		}

		public override object Clone()
		{
			RedEyeImageCommand c = new RedEyeImageCommand();
			c.SelectionInfo = (SelectionInfo)(base.SelectionInfo.Clone());
			c.treshold = treshold;
			c.darken = darken;
			return c;
		}

		/// <summary>
		/// The command has no settings control; the selection tells where the eyes are.
		/// </summary>
		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			return false;
		}

		public override void SetValue(string name, string val)
		{
			switch (name)
			{
				case "treshold":
					treshold = double.Parse(val, CultureInfo.InvariantCulture);
					break;
				case "darken":
					darken = double.Parse(val, CultureInfo.InvariantCulture);
					break;
			}
		}

		public override BitmapJobSingle CreateJob()
		{
			return new RedEyeJob();
		}
	}
}
