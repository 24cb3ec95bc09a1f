using System;
using CommandInterface;
using ImagingShop.Controls;

namespace ImagingShop.Commands
{
	public sealed class FractalImageCommand : ImageCommandSingle
	{
		public const string NAME = "Fractal";

		// local copy of the setting values
		bool percentage;
		double width;
		double height;
		float resolutionH;
		float resolutionV;

		/// <summary>
		/// Gets command name.
		/// </summary>
		public override String Name {
			get { return NAME; }
		}
		
		/// <summary>
		/// Gets description of this command.
		/// </summary>
		public override String Text {
			get { return MainClass.Language.Translate("Fractal Resolution Enhancement",
				"ImageCommands"); }
		}
		
		/// <summary>
		/// Gets default preset of this command.
		/// </summary>
		public override Preset DefaultPreset {
			// Keys must match the cases in SetValue, which parses these strings back.
			get { return new Preset(new string[] {
				"percentage", "width", "height", "resolutionH", "resolutionV"},
				new string[] {Boolean.TrueString, "100", "100", "90", "90"}); }
		}
		
		/// <summary>
		/// Gets a value indicating how current setting is expressed with the
		/// preset data structure.
		/// </summary>
		public override Preset CurrentPreset {
			get {    
				// Values are formatted with the current culture, the same culture the Parse calls
				// in SetValue use, so a preset round-trips within one culture.
				return new Preset(new string[] {
					"percentage", "width", "height", "resolutionH", "resolutionV"},
					new string[] {percentage.ToString(), width.ToString(),
								  height.ToString(), resolutionH.ToString(), resolutionV.ToString()});
			}
		}

		/// <summary>
		/// Gets a value indicating whether the last used preset for this
		/// command should be remembered.
		/// </summary>
		protected override bool RememberLastUsedPreset {
			get { return true; }
		}
		
		public bool Percentage {
			get {return percentage;}
			set {percentage = value;}
		}
		public double Width {
			get {return width;}
			// Negative sizes become 0; Run then raises a computed output size of 0 to 1 pixel.
			set {width = Math.Max(value, 0);}
		}
		public double Height {
			get {return height;}
			set {height = Math.Max(value, 0);}
		}
		public float ResolutionH {
			get {return resolutionH;}
			set {resolutionH = value;}
		}
		public float ResolutionV {
			get {return resolutionV;}
			set {resolutionV = value;}
		}
		public FractalImageCommand() : base(MainClass.Language,
			SelectionSupport.None)
		{
			SetPreset(DefaultPreset);
		}

		/// <summary>
		/// Clones this object.
		/// </summary>
		public override Object Clone()
		{
			// The constructor loads the default preset first; every field is then overwritten, so
			// the clone matches this command.
			FractalImageCommand clone = new FractalImageCommand();
			
			// Copied through Clone rather than shared by reference.
			clone.SelectionInfo = (SelectionInfo)SelectionInfo.Clone();
			clone.percentage = percentage;
			clone.width = width;
			clone.height = height;
			clone.resolutionH = resolutionH;
			clone.resolutionV = resolutionV;
			return clone;
		}

		/// <summary>
		/// Creates this command's dialog
		/// </summary>
		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new ResizeImageCommandDialog(this);
			return true;
		}

		/// <summary>
		/// Creates new resampling image job.
		/// </summary>
		public override BitmapJobSingle CreateJob()
		{
			return new FractalJob();
		}
		
		/// <summary>
		/// Unknown names are ignored and malformed values throw from Parse; values set here bypass
		/// the clamping in Width and Height.
		/// </summary>
		public override void SetValue(string name, string val)
		{
			switch (name) {
				case "percentage":
					percentage = Boolean.Parse(val);
					break;
				case "width":
					width = Double.Parse(val);
					break;
				case "height":
					height = Double.Parse(val);
					break;
				case "resolutionH":
					resolutionH = Single.Parse(val);
					break;
				case "resolutionV":
					resolutionV = Single.Parse(val);
					break;
			}
		}
		
	}

}
