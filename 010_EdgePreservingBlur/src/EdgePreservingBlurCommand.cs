/*
 * Holds the radius and threshold of the edge preserving blur, reads and writes them as named
 * string presets, and creates the control that edits them and the job that filters the bitmap.
 * Values set through the Radius and Treshold properties are clamped to the MIN/MAX constants,
 * while the three-argument constructor and SetValue store them unchecked.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using CommandInterface;
using Languages;

namespace EdgePreservingBlur
{
	public sealed class EdgePreservingBlurCommand : ImageCommandSingle
	{
		public const string NAME = "EdgePreservingBlur";

		private float	radius;
		private ushort	treshold;

		public const int MIN_RADIUS		= 1;
		public const int MAX_RADIUS		= 11;
		public const ushort MIN_TRESHOLD = 0;
		public const ushort MAX_TRESHOLD	= 255;

		public override string Name { get { return NAME; } }
		public override string Text { get { return TranslateText("Edge Preserving Blur"); } }
		public override Preset DefaultPreset { get { return new Preset(new string[] { "radius", "treshold" }, new string[] { "4", "18" }); } }
		/// <summary>
		/// Values are written with the invariant culture, as float.Parse in SetValue reads them,
		/// so a fractional radius reads back under any culture.
		/// </summary>
		public override Preset CurrentPreset { get { return new Preset(new string[] { "radius", "treshold" }, new string[] { radius.ToString(System.Globalization.CultureInfo.InvariantCulture), treshold.ToString() }); } }
		protected override bool RememberLastUsedPreset { get { return true; } }

		public float Radius
		{
			get { return radius; }
			// Clamps to 1..11, so 0.5 becomes 1 and 15 becomes 11.
			set { radius = Math.Min(Math.Max(value, EdgePreservingBlurCommand.MIN_RADIUS), EdgePreservingBlurCommand.MAX_RADIUS); }
		}
		public ushort Treshold
		{
			get { return treshold; }
			// Only the upper bound can act, since MIN_TRESHOLD is 0; 300 becomes 255.
			set { treshold = Math.Min(Math.Max(value, EdgePreservingBlurCommand.MIN_TRESHOLD), EdgePreservingBlurCommand.MAX_TRESHOLD); }
		}
		public EdgePreservingBlurCommand(Language language, float radius, ushort treshold)
			: base(language, SelectionSupport.Optional)
		{
			this.radius = radius;
			this.treshold = treshold;
		}
		public EdgePreservingBlurCommand(Language language)
			: base(language, SelectionSupport.Optional)
		{
			SetPreset(DefaultPreset);
		}

		public override Object Clone()
		{
			EdgePreservingBlurCommand cmdClone	= new EdgePreservingBlurCommand(this.language, this.radius, this.treshold);
			// The selection is cloned rather than shared, so changing the copy's selection leaves
			// this command's selection as it was.
			cmdClone.SelectionInfo				= (SelectionInfo)this.SelectionInfo.Clone();
			return cmdClone;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new EdgePreservingBlurCommandControl(this, this.language);
			return true;
		}


		public override BitmapJobSingle CreateJob()
		{
			return new EdgePreservingBlurJob(this.language);
		}

		/// <summary>
		/// Names other than "radius" and "treshold" are ignored; malformed text makes Parse throw.
		/// </summary>
		public override void SetValue(string name, string val)
		{
			switch (name)
			{
				case "radius":
					radius = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "treshold":
					// ushort.Parse throws OverflowException for values above 65535 or below 0.
					treshold = ushort.Parse(val);
					break;
			}
		}
	}

}
