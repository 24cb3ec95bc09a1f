using System;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Converts the image to greyscale with one of the GreyscaleImageCommandMethod methods. R, G and
	/// B are the channel weights in percent for WeightedAverageUser and the reference colour for
	/// ColorDistance.
	/// </summary>
	public sealed class GreyscaleImageCommand : ImageCommandSingle
	{
		public const string NAME = "Greyscale";

		private GreyscaleImageCommandMethod method;
		private int r;
		private int g;
		private int b;
		private bool normalize;

		public override string Name
		{
			get { return NAME; }
		}

		public override string Text
		{
			get { return MainClass.Language.Translate("Greyscale", "ImageCommands"); }
		}

		public override Preset DefaultPreset
		{
			get
			{
				return new Preset(
					new string[] {"method", "r", "g", "b", "normalize"},
					new string[] {Convert.ToString((int)GreyscaleImageCommandMethod.WeightedAverage), "30", "59", "11", bool.TrueString});
			}
		}

		public override Preset CurrentPreset
		{
			get
			{
				return new Preset(
					new string[] {"method", "r", "g", "b", "normalize"},
					new string[] {Convert.ToString((int)method), r.ToString(), g.ToString(), b.ToString(), normalize.ToString()});
			}
		}

		protected override bool RememberLastUsedPreset
		{
			get { return true; }
		}

		public GreyscaleImageCommandMethod Method
		{
			get { return method; }
			set { method = value; }
		}

		public int R
		{
			get { return r; }
			set { r = value; }
		}

		public int G
		{
			get { return g; }
			set { g = value; }
		}

		public int B
		{
			get { return b; }
			set { b = value; }
		}

		public bool Normalize
		{
			get { return normalize; }
			set { normalize = value; }
		}

		public GreyscaleImageCommand()
			: base(MainClass.Language, SelectionSupport.Optional)
		{
			SetPreset(DefaultPreset);
		}

		public override object Clone()
		{
			GreyscaleImageCommand c = new GreyscaleImageCommand();
			c.SelectionInfo = (SelectionInfo)(base.SelectionInfo.Clone());
			c.method = method;
			c.r = r;
			c.g = g;
			c.b = b;
			c.normalize = normalize;
			return c;
		}

		/// <summary>
		/// The command has no settings control; it runs with its preset.
		/// </summary>
		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			return false;
		}

		public override void SetValue(string name, string val)
		{
			switch (name)
			{
				case "method":
					method = (GreyscaleImageCommandMethod)int.Parse(val);
					break;
				case "r":
					r = int.Parse(val);
					break;
				case "g":
					g = int.Parse(val);
					break;
				case "b":
					b = int.Parse(val);
					break;
				case "normalize":
					normalize = bool.Parse(val);
					break;
			}
		}

		public override BitmapJobSingle CreateJob()
		{
			return new GreyscaleJob();
		}
	}
}
