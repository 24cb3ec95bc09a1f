/*
 * Gamma correction command holding a single value, gamma, which starts at 1. It offers that value
 * as a preset named "gamma", reads it back through SetValue and copies it in Clone, and it
 * supplies a settings control and a job object. The base is told that a selection is required, and
 * the command asks to remember its last used preset.
 */
using System.Drawing.Imaging;

using ViewerControls;
using Pictures;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Adjust image gamma.
	/// </summary>
    public sealed class AdjustGammaImageCommand : ImageCommandSingle
	{
		#region Constants

		public new const string NAME = "Gamma";

		#endregion

		#region Field

		private double gamma = 1;

		#endregion

		#region Properties

		public override string Name
		{
			get
			{
				return NAME;
			}
		}

		public override string Text
		{
			get
			{
                return MainClass.Language.Translate("Gamma Correction", "ImageCommands");
			}
		}

		public override Preset DefaultPreset
		{
			get{ return new Preset(new string[]{"gamma"},new string[]{"1"});}
		}

		public override Preset CurrentPreset
		{
			// Formatted with the invariant culture; SetValue parses with it too, so presets saved
			// under one culture parse under another.
			get{ return new Preset(new string[]{"gamma"},new string[]{gamma.ToString(System.Globalization.CultureInfo.InvariantCulture)});}
		}

		protected override bool RememberLastUsedPreset
		{
			get{ return true; }
		}

		public double Gamma
		{
			get { return gamma; }
			set { gamma = value; }
		}

		#endregion

		#region Constructor

        public AdjustGammaImageCommand()
            : base(MainClass.Language, SelectionSupport.Required)
		{
		}

		#endregion

		#region Methods

		public override object Clone()
		{
            AdjustGammaImageCommand cmd = new AdjustGammaImageCommand();
			// The selection is cloned rather than shared, and gamma is copied; anything else comes
			// from the constructor.
			cmd.SelectionInfo = (SelectionInfo) this.SelectionInfo.Clone();
			cmd.gamma = this.gamma;
			return cmd;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
            commandCtrl = new AdjustGammaImageCommandControl(this);
			return true;

		}

		public override BitmapJobSingle CreateJob()
		{
			return new AdjustGammaImageJob();
		}

		public override void SetValue(string name, string val)
		{
			switch(name)
			{
				case "gamma":
					// Parsing uses the invariant culture, so "1.5" reads the same under any
					// locale. Unknown names are ignored, and text that is not a number throws
					// before gamma changes.
					gamma = double.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					break;
			};
		}

		#endregion 
	}
}
