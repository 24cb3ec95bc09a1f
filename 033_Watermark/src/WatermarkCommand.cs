/*
 * Holds one watermark's settings: font, colour, opacity, anchor, offsets and text. The settings
 * move three ways: through typed properties that WatermarkCommandControl edits, through string
 * presets that CurrentPreset writes and SetValue reads back key by key, and through the full
 * constructor that Clone uses. CreateControl hands out an editor bound to this instance, and
 * CreateJob hands out a WatermarkJob that reads these properties when Run receives the command.
 * Both presets list the same ten keys in the same order, and those keys match the cases in
 * SetValue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;
using Languages;

namespace Watermark
{
	public sealed class WatermarkCommand : ImageCommandSingle
	{
		// name of the command
		public new const String NAME = "Watermark";
		// private variable(s)
		private String fontFamily;
		/// <summary>
		/// Size in points, as the job passes it to the Font constructor.
		/// </summary>
		private Single fontSize;
		/// <summary>
		/// A combination of FontStyle flags, not one value.
		/// </summary>
		private FontStyle fontStyle;
		private Color fontColor;
		/// <summary>
		/// Opacity as a percentage, not 0–255: the job scales it by 255 / 100.
		/// </summary>
		private Byte alpha;
		private Boolean antiAlias;
		// 1=left top, 2=middle top, 3=right top, 4=left middle, 5=middle, 6=right middle, 7 left bottom, 8=middle bottom, 9=right bottom
		private Byte alignment;
		// horizontal offset from 0 to 100
		private UInt16 hOffset;
		// vertical offset from 0 to 100
		private UInt16 vOffset;
		/// <summary>
		/// Empty text makes the job return without drawing.
		/// </summary>
		private String strText;


		#region Constructors

		/// <summary>
		/// Stores each argument as given, with no range checks; Clone uses it to carry all ten
		/// settings.
		/// </summary>
		public WatermarkCommand(Language language, String fontFamily, Single fontSize, FontStyle fontStyle, Color fontColor,
			Byte alpha, Boolean antiAlias, Byte alignment, UInt16 hOffset, UInt16 vOffset, String strText)
            : base(language, SelectionSupport.None)
		{
			this.fontFamily = fontFamily;
			this.fontSize = fontSize;
			this.fontStyle = fontStyle;
			this.fontColor = fontColor;
			this.alpha = alpha;
			this.antiAlias = antiAlias;
			this.alignment = alignment;
			this.hOffset = hOffset;
			this.vOffset = vOffset;
			this.strText = strText;
		}

		public WatermarkCommand(Language language)
            : base(language, SelectionSupport.None)
		{
			this.SetPreset(DefaultPreset);
		}

		#endregion // Constructors


		#region Methods

		public override System.Object Clone()
		{
            // The constructor does not take SelectionInfo, so the copy gets it afterwards from
            // this.SelectionInfo.Clone().
            WatermarkCommand copy = new WatermarkCommand(language, this.fontFamily, this.fontSize, this.fontStyle, this.fontColor,
                this.alpha, this.antiAlias, this.alignment, this.hOffset, this.vOffset, this.strText);
			copy.SelectionInfo = (SelectionInfo)this.SelectionInfo.Clone();
			return copy;
        }

        /// <summary>
        /// Returns true and hands out, through the ref parameter, a control that edits this
        /// instance rather than a copy.
        /// </summary>
        public override Boolean CreateControl(ref IImageCommandControl commandCtrl)
        {
            commandCtrl = new WatermarkCommandControl(this, language);
			return true;
        }

        /// <summary>
        /// The job keeps only the language; the command reaches it as an argument of Run.
        /// </summary>
        public override BitmapJobSingle CreateJob()
        {
            return new WatermarkJob(language);
        }

        /// <summary>
        /// The font size is parsed with the invariant culture, as CurrentPreset writes it, so it
        /// reads back under any culture. A malformed value throws, and an unknown name is
        /// ignored.
        /// </summary>
        public override void SetValue(String name, String val)
        {
            switch (name)
            {
                case "fontFamily":
                    this.fontFamily = val;
                    break;
                case "fontSize":
                    this.fontSize = Single.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "fontStyle":
                    // The style travels as the flags' integer, e.g. "3" is Bold | Italic.
                    this.fontStyle = (FontStyle)Int32.Parse(val);
                    break;
                case "fontColor":
                    // Read with the same converter that CurrentPreset writes the hex with.
                    this.fontColor = (new ColorSpaceConverter()).HexToColor(val);
                    break;
                case "alpha":
                    // Values above 255, here and for alignment, or above 65535 for the offsets,
                    // throw OverflowException.
                    this.alpha = Byte.Parse(val);
                    break;
                case "antiAlias":
                    // Boolean.Parse ignores case, so both the ToString output and TrueString read
                    // back.
                    this.antiAlias = Boolean.Parse(val);
                    break;
                case "alignment":
                    this.alignment = Byte.Parse(val);
                    break;
                case "hOffset":
                    this.hOffset = UInt16.Parse(val);
                    break;
                case "vOffset":
                    this.vOffset = UInt16.Parse(val);
                    break;
                case "text":
                    this.strText = val;
                    break;
                default:
                    break;
            }
        }

		#endregion // Methods


		#region Properties

        public override String Name
        {
            get { return NAME; }
        }

        public override String Text
        {
            get { return TranslateText(NAME); }
        }

        public override Preset DefaultPreset
        {
            get
            {
                // Values line up with the names by position. The defaults are 24-point regular
                // (style 0) Times New Roman in white, 80 % opacity, anti-aliasing on, alignment 5
                // (centre), offsets of 10 % and the text "Text".
                return new Preset(new String[] { "fontFamily", "fontSize", "fontStyle", "fontColor", "alpha",
					"antiAlias", "alignment", "hOffset", "vOffset", "text" },
                    new String[] { "Times New Roman", "24", "0", (new ColorSpaceConverter()).ColorToHex(Color.White),
                        "80", Boolean.TrueString, "5", "10", "10", "Text" });
            }
        }

        public override Preset CurrentPreset
        {
            get
            {
                // Lists the keys SetValue accepts, each in a form SetValue parses back: size in
                // the invariant culture, style as an integer, colour as hex.
                return new Preset(new String[] { "fontFamily", "fontSize", "fontStyle", "fontColor", "alpha",
					"antiAlias", "alignment", "hOffset", "vOffset", "text" },
                    new String[] { this.fontFamily, this.fontSize.ToString(System.Globalization.CultureInfo.InvariantCulture),
						Convert.ToString((Int32)this.fontStyle), (new ColorSpaceConverter()).ColorToHex(this.fontColor),
						this.alpha.ToString(), this.antiAlias.ToString(), this.alignment.ToString(), this.hOffset.ToString(),
						this.vOffset.ToString(), this.strText });
            }
        }

		protected override Boolean RememberLastUsedPreset
		{
			get { return true; }
		}

		/// <summary>
		/// The properties below assign without validation; the control sets all of them on each
		/// change.
		/// </summary>
		public String FontFamily
		{
			get { return this.fontFamily; }
			set { this.fontFamily = value; }
		}

		public Single FontSize
		{
			get { return this.fontSize; }
			set { this.fontSize = value; }
		}

		public FontStyle FontStyle
		{
			get { return this.fontStyle; }
			set { this.fontStyle = value; }
		}

		public Color FontColor
		{
			get { return this.fontColor; }
			set { this.fontColor = value; }
		}

		public Byte Alpha
		{
			get { return this.alpha; }
			set { this.alpha = value; }
		}

		public Boolean AntiAlias
		{
			get { return this.antiAlias; }
			set { this.antiAlias = value; }
		}

		public Byte Alignment
		{
			get { return this.alignment; }
			set { this.alignment = value; }
		}

		public UInt16 HOffset
		{
			get { return this.hOffset; }
			set { this.hOffset = value; }
		}

		public UInt16 VOffset
		{
			get { return this.vOffset; }
			set { this.vOffset = value; }
		}

		public String StrText
		{
			get { return this.strText; }
			set { this.strText = value; }
		}

		#endregion // Properties
    }
}
