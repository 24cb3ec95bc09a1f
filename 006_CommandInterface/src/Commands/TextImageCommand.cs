/*
 * Holds the settings for drawing text onto an image: text, font, colour, opacity, brush and pen
 * choices, antialiasing, position and angle. All settings can be read as a Preset of name/value
 * strings. They are written back one name at a time through SetValue, which parses the string and
 * goes through the property setters, so font and pen sizes are clamped. The constructor applies
 * DefaultPreset, Clone copies the fields into a fresh instance, and CreateJob hands drawing to a
 * TextImageJob.
 */
namespace CommandInterface.Commands
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Languages;
	/// <summary>
	/// This command adds text to the image.
	/// </summary>
	public sealed class TextImageCommand : ImageCommandSingle, IImageCommandFormat
	{
		#region Constants

		public const string NAME = "AddText";
		public const string DEFAULT_FONT_NAME = "Arial Unicode MS";

		public const ushort MIN_FONT_SIZE = 1;
		public const ushort MAX_FONT_SIZE = 1000;
		public const ushort DEFAULT_FONT_SIZE = 36;

		public const uint DEFAULT_FONT_STYLE = 0;

		public const string DEFAULT_FONT_COLOR = "FFFFFF";

		public const byte DEFAULT_OPACITY = 255;

		public const bool DEFAULT_USE_PEN = false;

		public const ushort DEFAULT_BRUSH = 0;
		public const ushort DEFAULT_PEN = 0;

		public const float MIN_PEN_SIZE = 0.01f;
		public const float MAX_PEN_SIZE = 1000;
		public const float DEFAULT_PEN_SIZE = 2;

		public const ushort DEFAULT_PEN_DASH_CAP = 1;

		public const bool DEFAULT_ANTIALIASING = true;

		public const float MIN_ANGLE = 0;
		public const float MAX_ANGLE = 360;
		public const float DEFAULT_ANGLE = 0;

		public const int DASH_CAP_FLAT = 0;
		public const int DASH_CAP_ROUND = 1;
		public const int DASH_CAP_TRIANGLE = 2;

		#endregion

		#region Variables

		private string fontName;
		private uint fontStyle;
		private ushort fontSize;

		private Color fontColor;

		private byte opacity;

		private bool usePen;

		private ushort brush;
		private ushort pen;

		private float penSize;
		private ushort penDashCap;

		private bool antialiasing;

		private int positionX;
		private int positionY;

		private float angle;

		#endregion

		#region Properties

		/// <summary>
		/// Unlike textValue, bakTextValue is not part of either preset and is not copied by Clone.
		/// </summary>
		private string textValue = String.Empty;
		private string bakTextValue = String.Empty;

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
				// Line breaks become spaces so multi-line text fits a one-line label; for example,
				// Hello\r\nWorld is shown after the translated prefix as "Hello World".
				return this.language.Translate("Add text", NAME) + " \"" + this.textValue.Replace("\r\n", " ") + "\"";
			}
		}

		/// <summary>
		/// Keeps the current text and position and resets only the formatting to the constants. The
		/// names list and the values list must stay the same length and order. Floats are written
		/// with the invariant culture so SetValue can read them back on any locale.
		/// </summary>
		public override Preset DefaultPreset
		{
			get
			{
				return new Preset(
					new string[] {
					"textValue",
					"fontName",
					"fontSize", "fontStyle", "fontColor",
					"opacity",
					"usePen", "brush", "pen", "penSize", "penDashCap",
					"antialiasing",
					"positionX", "positionY", "angle"
					},
					new string[] {
						this.textValue,
						TextImageCommand.DEFAULT_FONT_NAME,
						TextImageCommand.DEFAULT_FONT_SIZE.ToString(),
						TextImageCommand.DEFAULT_FONT_STYLE.ToString(),
						TextImageCommand.DEFAULT_FONT_COLOR,
						TextImageCommand.DEFAULT_OPACITY.ToString(),
					TextImageCommand.DEFAULT_USE_PEN.ToString(),
					TextImageCommand.DEFAULT_BRUSH.ToString(), TextImageCommand.DEFAULT_PEN.ToString(),
					TextImageCommand.DEFAULT_PEN_SIZE.ToString(System.Globalization.CultureInfo.InvariantCulture), TextImageCommand.DEFAULT_PEN_DASH_CAP.ToString(),
					TextImageCommand.DEFAULT_ANTIALIASING.ToString(),
					this.positionX.ToString(), this.positionY.ToString(), TextImageCommand.DEFAULT_ANGLE.ToString(System.Globalization.CultureInfo.InvariantCulture)
						});
			}
		}

		public override Preset CurrentPreset
		{
			get
			{
				// Uses the same names and order as DefaultPreset, filled from the fields. The
				// colour is written as hex through ColorSpaceConverter so that HexToColor in
				// SetValue can read it back.
				return new Preset(
					new string[] {
					"textValue",
					"fontName",
					"fontSize", "fontStyle", "fontColor",
					"opacity",
					"usePen", "brush", "pen", "penSize", "penDashCap",
					"antialiasing",
					"positionX", "positionY", "angle"
					},
					new string[] {
						this.textValue,
						this.fontName.ToString(),
						this.fontSize.ToString(),
						this.fontStyle.ToString(),
						new ColorSpaceConverter().ColorToHex(this.fontColor),
						this.opacity.ToString(),
					this.usePen.ToString(),
					this.brush.ToString(), this.pen.ToString(),
					this.penSize.ToString(System.Globalization.CultureInfo.InvariantCulture), this.penDashCap.ToString(),
					this.antialiasing.ToString(),
					this.positionX.ToString(), this.positionY.ToString(), this.angle.ToString(System.Globalization.CultureInfo.InvariantCulture)
						});
			}
		}

		protected override bool RememberLastUsedPreset
		{
			get
			{
				return true;
			}
		}

		public string TextValue
		{
			set
			{
				this.textValue = value;
			}
			get
			{
				return this.textValue;
			}
		}

		public string BakTextValue
		{
			set
			{
				this.bakTextValue = value;
			}
			get
			{
				return this.bakTextValue;
			}
		}

		public string FontName
		{
			set
			{
				this.fontName = value;
			}
			get
			{
				return this.fontName;
			}
		}

		public ushort FontSize
		{
			set
			{
				// The value is clamped to 1..1000, so 0 becomes 1 and 5000 becomes 1000.
				this.fontSize = (ushort) Math.Min(Math.Max(value, TextImageCommand.MIN_FONT_SIZE), TextImageCommand.MAX_FONT_SIZE);
			}
			get
			{
				return this.fontSize;
			}
		}

		public uint FontStyle
		{
			set
			{
				this.fontStyle = value;
			}
			get
			{
				return this.fontStyle;
			}
		}

		public Color FontColor
		{
			set
			{
				this.fontColor = value;
			}
			get
			{
				return this.fontColor;
			}
		}

		public byte Opacity
		{
			set
			{
				this.opacity = value;
			}
			get
			{
				return this.opacity;
			}
		}

		public bool UsePen
		{
			set
			{
				this.usePen = value;
			}
			get
			{
				return this.usePen;
			}
		}

		public ushort Brush
		{
			set
			{
				this.brush = value;
			}
			get
			{
				return this.brush;
			}
		}

		public ushort Pen
		{
			set
			{
				this.pen = value;
			}
			get
			{
				return this.pen;
			}
		}

		public float PenSize
		{
			set
			{
				// The value is clamped to 0.01..1000, so a zero or negative width becomes 0.01.
				this.penSize = (float) Math.Min(Math.Max(value, TextImageCommand.MIN_PEN_SIZE), TextImageCommand.MAX_PEN_SIZE);
			}
			get
			{
				return this.penSize;
			}
		}

		public ushort PenDashCap
		{
			set
			{
				this.penDashCap = value;
			}
			get
			{
				return this.penDashCap;
			}
		}

		public bool Antialiasing
		{
			set
			{
				this.antialiasing = value;
			}
			get
			{
				return this.antialiasing;
			}
		}

		public int PositionX
		{
			set
			{
				this.positionX = value;
			}
			get
			{
				return this.positionX;
			}
		}

		public int PositionY
		{
			set
			{
				this.positionY = value;
			}
			get
			{
				return this.positionY;
			}
		}

		public float Angle
		{
			set
			{
				this.angle = value;
			}
			get
			{
				return this.angle;
			}
		}

		#endregion

		public TextImageCommand(Language language)
			:base(language, SelectionSupport.None)
		{
			// At this point textValue is empty and positionX and positionY are 0, so a new command
			// starts with empty text at (0,0) and default formatting.
			this.SetPreset(this.DefaultPreset);
		}

		public override object Clone()
		{
			// The new instance applies its own constructor defaults first. The field copies below
			// then overwrite them directly, bypassing the property setters.
			TextImageCommand obj = new TextImageCommand(this.language);

			obj.textValue = this.textValue;

			obj.fontName = this.fontName;
			obj.fontSize = this.fontSize;
			obj.fontStyle = this.fontStyle;

			obj.fontColor = this.fontColor;

			obj.opacity = this.opacity;

			obj.usePen = this.usePen;

			obj.brush = this.brush;
			obj.pen = this.pen;

			obj.penSize = this.penSize;
			obj.penDashCap = this.penDashCap;

			obj.antialiasing = this.antialiasing;

			obj.positionX = this.positionX;
			obj.positionY = this.positionY;

			obj.angle = this.angle;

			// The selection info is cloned so the copy does not share it with this command.
			obj.SelectionInfo = (SelectionInfo) this.SelectionInfo.Clone();

			return obj;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			// Controls are provided in the Tools
			return false;
		}

		public override BitmapJobSingle CreateJob()
		{
			// Each call returns a new job built with the same language.
			return new TextImageJob(language);
		}

		public override void SetValue(string name, string val)
		{
			// Names match the keys used in the presets, and an unknown name is ignored. The Parse
			// calls throw on malformed or out-of-range text; for example, fontSize "70000"
			// overflows ushort before any clamp is applied.
			switch (name)
			{
				case "textValue":
					this.TextValue = val;
					break;
				case "fontName":
					this.FontName = val;
					break;
				case "fontSize":
					this.FontSize = ushort.Parse(val);
					break;
				case "fontStyle":
					this.FontStyle = ushort.Parse(val);
					break;
				case "fontColor":
					// Reads the hex form written by CurrentPreset, such as the default FFFFFF.
					this.FontColor = new ColorSpaceConverter().HexToColor(val);
					break;
				case "opacity":
					this.Opacity = byte.Parse(val);
					break;
				case "usePen":
					// bool.Parse accepts the True/False text that bool.ToString produces in the
					// presets, regardless of case.
					this.UsePen = bool.Parse(val);
					break;
				case "brush":
					this.Brush = ushort.Parse(val);
					break;
				case "pen":
					this.Pen = ushort.Parse(val);
					break;
				case "penSize":
					// The invariant culture matches how the presets write floats, so "2.5" parses
					// even where the local decimal separator is a comma.
					this.PenSize = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "penDashCap":
					this.PenDashCap = ushort.Parse(val);
					break;
				case "antialiasing":
					this.Antialiasing = bool.Parse(val);
					break;
				case "positionX":
					this.PositionX = int.Parse(val);
					break;
				case "positionY":
					this.PositionY = int.Parse(val);
					break;
				case "angle":
					this.Angle = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					break;
			}
		}
	}
}
