using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Languages;
using CommandInterface;
using FilteringService;

namespace GaussianBlur
{
	public sealed class GaussianBlurCommand : ImageCommandSingle
	{
		public	const string NAME = "GaussianBlur";
		
		public const double MIN_RADIUS = 1.0;
		public const double MAX_RADIUS = 64.0;
		private double radius;

		public GaussianBlurCommand(Language language) : base(language, SelectionSupport.Optional)
		{
			// A new command starts from the default preset, so Radius is 3 until changed.
			SetPreset(DefaultPreset);
		}

		/// <summary>
		/// Gets the unique name for the Command
		/// </summary>
		public override string Name
		{
			get { return NAME; }
		}

		/// <summary>
		/// Gets the translated text for a display in
		/// the menu
		/// </summary>
		public override string Text
		{
			get { return TranslateText("Gaussian Blur"); }
		}
		/// <summary>
		/// Gets a value indicating the default preset
		/// of the command
		/// </summary>
		public override Preset DefaultPreset
		{
			get
			{
				return new Preset(new string[]{"radius"}, new string[]{"3"});
			}
		}
		
		/// <summary>
		/// Gets a value indicating the current preset
		/// of the command
		/// </summary>
		public override Preset CurrentPreset
		{
			get
			{
				// The radius is written with the invariant culture, matching double.Parse in
				// SetValue under any culture.
				return new Preset(new string[]{"radius"}, new string[]{radius.ToString(System.Globalization.CultureInfo.InvariantCulture)});
			}
		}

		/// <summary>
		/// Gets a value indicating wether the preview function
		/// should remember and use the last used preset for
		/// the preview control or it should set it to default.
		/// </summary>
		protected override bool RememberLastUsedPreset
		{
		    // Preview opens with the last used radius instead of the default.
		    get
		    {
			return true;
		    }
		}

		/// <summary>
		/// Gets or sets the blur radius, limited to the range 1 to MAX_RADIUS
		/// </summary>
		public double Radius
		{
			get { return radius; }
			// Out-of-range values are clamped, not rejected: 0.5 becomes 1, 100 becomes 64.
			set { radius = Math.Min(Math.Max(value, 1.0), MAX_RADIUS); }
		}

		public override object Clone()
		{
			GaussianBlurCommand rd = new GaussianBlurCommand(language);
			// The clone gets its own copy of the radius and selection, so editing one command
			// leaves the other unchanged.
			rd.Radius = this.radius;
			rd.SelectionInfo = (SelectionInfo)SelectionInfo.Clone();
			return rd;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new GaussianBlurCommandControl(this, language);
			return true;
		}

		public override BitmapJobSingle CreateJob()
		{
			return new GaussianBlurJob(language);
		}

		public override void SetValue(string name, string val)
		{
			// Other names are ignored; a non-numeric value makes double.Parse throw a
			// FormatException.
			if (name.Equals("radius"))
				Radius = double.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
