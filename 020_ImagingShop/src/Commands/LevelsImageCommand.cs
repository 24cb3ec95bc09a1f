/*
 * Stores sixteen integer level settings for a single-image command on rectangular selections.
 * There is one combined rgb group and one group for each of the r, g and b channels, and each
 * group has two input values and two output values. The values are exposed as properties, copied
 * one by one in Clone, and written to and read from a preset under sixteen string keys. The
 * constructor initialises them from DefaultPreset. Unlike the other commands here, it reports that
 * the last used preset is not remembered, and CreateJob returns a new LevelsJob on each call.
 */
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Command for adjusting the RGB levels
	/// </summary>
	public sealed class LevelsImageCommand : ImageCommandSingle
	{
		/// <summary>
		/// The name under which this command is known.
		/// </summary>
		public const string NAME = "Levels";
		
		#region Variables

        /// <summary>
        /// This is the combined group. Every group defaults to In1 0, In2 255, Out1 0 and Out2 255.
        /// </summary>
        private int rgbIn1;
        private int rgbIn2;
        private int rgbOut1;
        private int rgbOut2;

        /// <summary>
        /// The per-channel groups follow the same four-value layout as the combined group.
        /// </summary>
        private int rIn1;
        private int rIn2;
        private int rOut1;
        private int rOut2;

        private int gIn1;
        private int gIn2;
        private int gOut1;
        private int gOut2;

        private int bIn1;
        private int bIn2;
        private int bOut1;
        private int bOut2;

        #endregion

        #region Properties

        public override string Name
        {
			get { return NAME; }
		}
		
		public override string Text
		{
			// NAME doubles as the translation key, so the displayed text is whatever the language
			// table maps "Levels" to under the "ImageCommands" argument.
			get { return MainClass.Language.Translate(NAME, "ImageCommands"); }
		}
		
		public override Preset DefaultPreset
		{
			get
			{
				// The key array and the value array are paired by position, so both must keep the
				// same order. Every key here is also a case in SetValue.
				return new Preset(
					new string[] {
						"rgbIn1", "rgbIn2", "rgbOut1", "rgbOut2",
						"rIn1", "rIn2", "rOut1", "rOut2",
						"gIn1", "gIn2", "gOut1", "gOut2",
						"bIn1", "bIn2", "bOut1", "bOut2"},
					new string[] {
						"0", "255", "0", "255",
						"0", "255", "0", "255",
						"0", "255", "0", "255",
						"0", "255", "0", "255"}); ;
			}
		}
		
		public override Preset CurrentPreset
		{
			get
			{
				// Emits the current values with the same keys, in the same order, as
				// DefaultPreset.
				return new Preset(
					new string[] {
						"rgbIn1", "rgbIn2", "rgbOut1", "rgbOut2",
						"rIn1", "rIn2", "rOut1", "rOut2",
						"gIn1", "gIn2", "gOut1", "gOut2",
						"bIn1", "bIn2", "bOut1", "bOut2"},
					new string[] {
						rgbIn1.ToString(), rgbIn2.ToString(), rgbOut1.ToString(), rgbOut2.ToString(), 
						rIn1.ToString(), rIn2.ToString(), rOut1.ToString(), rOut2.ToString(),
						gIn1.ToString(), gIn2.ToString(), gOut1.ToString(), gOut2.ToString(),
						bIn1.ToString(), bIn2.ToString(), bOut1.ToString(), bOut2.ToString()});
			}
		}

		protected override bool RememberLastUsedPreset
		{
			// Returns false, whereas the RGB, arithmetic and indexed commands return true.
			get { return false; } 
		}

        /// <summary>
        /// The setters store any int without checking it against 0..255 or against the other value
        /// of its pair.
        /// </summary>
        public int RgbIn1
        {
            get { return rgbIn1; }
            set { rgbIn1 = value; }
        }
        public int RgbIn2
        {
            get { return rgbIn2; }
            set { rgbIn2 = value; }
        }
        public int RgbOut1
        {
            get { return rgbOut1; }
            set { rgbOut1 = value; }
        }
        public int RgbOut2
        {
            get { return rgbOut2; }
            set { rgbOut2 = value; }
        }

        public int RIn1
        {
            get { return rIn1; }
            set { rIn1 = value; }
        }
        public int RIn2
        {
            get { return rIn2; }
            set { rIn2 = value; }
        }
        public int ROut1
        {
            get { return rOut1; }
            set { rOut1 = value; }
        }
        public int ROut2
        {
            get { return rOut2; }
            set { rOut2 = value; }
        }

        public int GIn1
        {
            get { return gIn1; }
            set { gIn1 = value; }
        }
        public int GIn2
        {
            get { return gIn2; }
            set { gIn2 = value; }
        }
        public int GOut1
        {
            get { return gOut1; }
            set { gOut1 = value; }
        }
        public int GOut2
        {
            get { return gOut2; }
            set { gOut2 = value; }
        }

        public int BIn1
        {
            get { return bIn1; }
            set { bIn1 = value; }
        }
        public int BIn2
        {
            get { return bIn2; }
            set { bIn2 = value; }
        }
        public int BOut1
        {
            get { return bOut1; }
            set { bOut1 = value; }
        }
        public int BOut2
        {
            get { return bOut2; }
            set { bOut2 = value; }
        }

        #endregion

		/// <summary>
		/// Loads the defaults through SetPreset; without this call all sixteen fields would stay 0.
		/// </summary>
		public LevelsImageCommand()
			: base(MainClass.Language, SelectionSupport.Rectangle)
		{
			SetPreset(DefaultPreset);
		}

		/// <summary>
		/// Copies each of the sixteen fields. A field added to the command must also be copied
		/// here, or clones will keep the default set by the constructor.
		/// </summary>
		public override object Clone()
		{
			LevelsImageCommand c = new LevelsImageCommand();
			c.SelectionInfo = (SelectionInfo)(base.SelectionInfo.Clone());
			c.rgbIn1 = rgbIn1;
			c.rgbIn2 = rgbIn2;
			c.rgbOut1 = rgbOut1;
			c.rgbOut2 = rgbOut2;
			
			c.rIn1 = rIn1;
			c.rIn2 = rIn2;
			c.rOut1 = rOut1;
			c.rOut2 = rOut2;

			c.gIn1 = gIn1;
			c.gIn2 = gIn2;
			c.gOut1 = gOut1;
			c.gOut2 = gOut2;

			c.bIn1 = bIn1;
			c.bIn2 = bIn2;
			c.bOut1 = bOut1;
			c.bOut2 = bOut2;
			
			return c;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new LevelsImageCommandControl(this);
			return true;
		}

		/// <summary>
		/// Names are matched case-sensitively, so "RgbIn1" is ignored, and unknown names leave the
		/// state unchanged. int.Parse throws on text such as "12.5" or on values beyond the int
		/// range.
		/// </summary>
		public override void SetValue(string name, string val)
		{
			switch (name)
			{
				case "rgbIn1":
					rgbIn1 = int.Parse(val);
					break;
				case "rgbIn2":
					rgbIn2 = int.Parse(val);
					break;
				case "rgbOut1":
					rgbOut1 = int.Parse(val);
					break;
				case "rgbOut2":
					rgbOut2 = int.Parse(val);
					break;
					
				case "rIn1":
					rIn1 = int.Parse(val);
					break;
				case "rIn2":
					rIn2 = int.Parse(val);
					break;
				case "rOut1":
					rOut1 = int.Parse(val);
					break;
				case "rOut2":
					rOut2 = int.Parse(val);
					break;
					
				case "gIn1":
					gIn1 = int.Parse(val);
					break;
				case "gIn2":
					gIn2 = int.Parse(val);
					break;
				case "gOut1":
					gOut1 = int.Parse(val);
					break;
				case "gOut2":
					gOut2 = int.Parse(val);
					break;
					
				case "bIn1":
					bIn1 = int.Parse(val);
					break;
				case "bIn2":
					bIn2 = int.Parse(val);
					break;
				case "bOut1":
					bOut1 = int.Parse(val);
					break;
				case "bOut2":
					bOut2 = int.Parse(val);
					break;
			}
		}

		/// <summary>
		/// The new job receives no level values here.
		/// </summary>
		public override BitmapJobSingle CreateJob()
		{
			return new LevelsJob();
		}
	}
}
