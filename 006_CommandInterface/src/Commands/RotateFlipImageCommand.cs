/*
 * Describes one rotate or flip step as an image command in one of two modes. The first constructor
 * picks a fixed RotateFlipType; the second picks free rotation by an angle, with background color,
 * original-size, crop and interpolation options. Options travel as string name/value pairs:
 * CurrentPreset writes every field under a key and SetValue parses the same keys back, so both
 * must keep matching key names and formats. CreateControl supplies a CustomRotationDialog only in
 * free mode, and CreateJob always returns a new RotateFlipJob.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Languages;
using CommandInterface;
using CommandInterface.Commands;

#endregion

namespace CommandInterface.Commands
{
	/// <summary>
	/// Summary description for RotateFlipImageCommand.
	/// </summary>
	public sealed class RotateFlipImageCommand : ImageCommandSingle
	{
		#region Constructors

		/// <summary>
		/// Fixed mode sets only rotateFlipType here. Angle, background color, crop and the other
		/// free-rotate fields keep their field initializers.
		/// </summary>
		public RotateFlipImageCommand(Language language, RotateFlipType rotateFlipType, bool loadLastPreset) : base(language, SelectionSupport.None)
		{
			freeRotate				= false;
			this.loadLastPreset		= loadLastPreset;

			this.rotateFlipType		= rotateFlipType;
		}
		/// <summary>
		/// Free mode leaves rotateFlipType at its default enum value and passes DefaultPreset to
		/// SetPreset to set the starting options.
		/// </summary>
		public RotateFlipImageCommand(Language language, bool loadLastPreset) : base(language, SelectionSupport.None)
		{
			freeRotate				= true;
			this.loadLastPreset		= loadLastPreset;

			SetPreset(DefaultPreset);
		}

		#endregion

		#region Fields

		public const string GROUP_RESAMPLING_FILTERS		= "ResamplingFilters";
		public const string NAME							= "RotateFlip";

		private bool freeRotate						= false;
		private bool loadLastPreset					= false;

		private RotateFlipType rotateFlipType;
		private float angle							= 0f;
		private Color colBackground					= Color.Empty;
		private bool keepOriginalSize				= false;
		private bool crop							= false;
		private InterpolationMode interpolation		= InterpolationMode.Default;

		#endregion

		#region Properties

		public override string Name
		{
			get
			{
				return NAME;
			}
		}
		/// <summary>
		/// Any fixed rotateFlipType other than the four listed keeps the text "-", which is still
		/// passed through translation.
		/// </summary>
		public override string Text
		{
			get
			{
				string text = "-";

				if(freeRotate)
					text	= "Free Rotate";
				else
				{
					switch(rotateFlipType)
					{
						case RotateFlipType.Rotate90FlipNone:
							text = "Rotate Clockwise"; break;
						case RotateFlipType.Rotate270FlipNone:
							text = "Rotate Counter-clockwise"; break;
						case RotateFlipType.RotateNoneFlipX:
							text = "Horizontal Flip"; break;
						case RotateFlipType.Rotate180FlipX:
							text = "Vertical Flip"; break;
					}
				}

				return language.Translate(text, GROUP_IMAGE_COMMANDS);
			}
		}
		/// <summary>
		/// Holds only the five free-rotate options. It has no freeRotate or rotateFlipType key, so
		/// it carries no mode.
		/// </summary>
		public override Preset DefaultPreset
		{
			get
			{
				return new Preset(
					new string[] {"angle", "color", "keepOriginalSize", "crop", "interpolation"},
					new string[] {0.ToString(), "000000", false.ToString(), false.ToString(), Convert.ToString((int) InterpolationMode.Bilinear)});
			}
		}
		/// <summary>
		/// Each field becomes a string that SetValue can read back. Angle and rotateFlipType use
		/// the invariant culture, and booleans become "True" or "False". The color becomes six hex
		/// digits RRGGBB from ColorToHex, with alpha dropped, so HexToColor gives it back opaque.
		/// Interpolation is stored as its enum number.
		/// </summary>
		public override Preset CurrentPreset
		{
			get
			{
				return new Preset(
					new string[] {"angle", "color", "keepOriginalSize", "crop", "interpolation", "freeRotate", "rotateFlipType"},
					new string[] {this.angle.ToString(System.Globalization.CultureInfo.InvariantCulture), new ColorSpaceConverter().ColorToHex(colBackground), this.keepOriginalSize.ToString(), this.crop.ToString(), Convert.ToString((int) interpolation), this.freeRotate.ToString(), ((int) rotateFlipType).ToString(System.Globalization.CultureInfo.InvariantCulture)});
			}
		}
		protected override bool RememberLastUsedPreset
		{
			get
			{
				return true;
			}
		}

		public bool FreeRotate
		{
			get
			{
				return freeRotate;
			}
		}
		public RotateFlipType RotateFlipType
		{
			get
			{
				return rotateFlipType;
			}
		}
		public float Angle
		{
			get
			{
				return angle;
			}
			set
			{
				// Clamps to -180..180; for example 200 becomes 180 and -270 becomes -180.
				angle = Math.Min(Math.Max(value, -180), 180);
			}
		}
		public Color ColBackground
		{
			get
			{
				return colBackground;
			}
			set
			{
				colBackground = value;
			}
		}
		public bool KeepOriginalSize
		{
			get
			{
				return keepOriginalSize;
			}
			set
			{
				keepOriginalSize = value;
			}
		}
		public bool Crop
		{
			get
			{
				return crop;
			}
			set
			{
				crop = value;
			}
		}
		public InterpolationMode Interpolation
		{
			get
			{
				return interpolation;
			}
			set
			{
				interpolation = value;
			}
		}

		#endregion

		#region Methods

		public override object Clone()
		{
			// The two-argument constructor sets freeRotate to true and the default preset, so the
			// real mode, rotate type and preset values are copied back in below.
			RotateFlipImageCommand clonedCommand = new RotateFlipImageCommand(language, loadLastPreset);
			// SelectionInfo is cloned so that changing the copy's selection leaves this command's
			// selection untouched.
			clonedCommand.SelectionInfo	= (SelectionInfo) SelectionInfo.Clone();
			clonedCommand.freeRotate		= freeRotate;
			clonedCommand.rotateFlipType	= rotateFlipType;
			clonedCommand.angle				= angle;
			clonedCommand.colBackground		= colBackground;
			clonedCommand.keepOriginalSize	= keepOriginalSize;
			clonedCommand.crop				= crop;
			clonedCommand.interpolation		= interpolation;

			return clonedCommand;
		}

		/// <summary>
		/// Only free rotation has options to edit. For a fixed rotate or flip it returns false and
		/// leaves commandCtrl as it was.
		/// </summary>
		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			if(!freeRotate)
				return false;
			
			commandCtrl	= new CustomRotationDialog(language, this, loadLastPreset);

			return true;
		}
		public override BitmapJobSingle CreateJob()
		{
			return new RotateFlipJob(language);
		}
		public override void SetValue(string name, string val)
		{
			// Unknown names fall through the switch and are ignored, while malformed values make
			// the Parse calls throw.
			switch(name)
			{
				case "angle":
					// Writes the field directly, so the -180..180 limit in Angle is skipped.
					// Presets and scripts hold numbers in the invariant culture.
					angle		= float.Parse(val, System.Globalization.CultureInfo.InvariantCulture); break;
				case "color":
					colBackground	= new ColorSpaceConverter().HexToColor(val); break;
				case "keepOriginalSize":
					keepOriginalSize		= bool.Parse(val); break;
				case "crop":
					crop		= bool.Parse(val); break;
				case "interpolation":
					interpolation	= (InterpolationMode) int.Parse(val); break;
				case "freeRotate":
					freeRotate		= bool.Parse(val); break;
				case "rotateFlipType":
					rotateFlipType	= (RotateFlipType) int.Parse(val, System.Globalization.CultureInfo.InvariantCulture); break;
			}
		}

		#endregion
	}
}
