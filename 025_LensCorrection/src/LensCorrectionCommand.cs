using Languages;
using CommandInterface;

namespace LensCorrection
{
    /// <summary>
    /// Command object for lens correction; holds the two settings exchanged with presets as strings
    /// under the keys "amount" and "highQuality".
    /// </summary>
    public sealed class LensCorrectionCommand : ImageCommandSingle
    {
        /// <summary>
        /// Command Internal Name.
        /// </summary>
        public const string NAME = "LensCorrection";

        #region Members

        private short amount;				// Amount of correction
		private bool highQuality;			// High quality adjustment with bicubic interpolation

        #endregion

        #region Command Interface Properties

        public override string Name
        {
            get { return NAME; }
        }

        public override string Text
        {
            get { return TranslateText("Lens Correction"); }
        }

        public override Preset DefaultPreset
        {
            get
            {
                // Defaults: an amount of 25 becomes 0.025 in the job; bicubic is on.
                return new Preset
                (
                    new string[] { "amount", "highQuality" },
                    new string[] { 25.ToString(), true.ToString() }
                );
            }
        }

        public override Preset CurrentPreset
        {
            get
            {
                // Keys and values must match what SetValue parses, so the remembered preset
                // reloads unchanged.
                return new Preset
                (
                    new string[] { "amount", "highQuality" },
                    new string[] { this.amount.ToString(), this.highQuality.ToString() }
                );
            }
        }

        protected override bool RememberLastUsedPreset
        {
            get { return true; }
        }

        #endregion

        #region Public Properties

        public short Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public bool HighQuality
        {
            get { return highQuality; }
            set { highQuality = value; }
        }

        #endregion

        #region Constructors and Destructor

        public LensCorrectionCommand(Language language, short amount, bool highQuality)
            : base(language, SelectionSupport.Optional)
        {
            this.amount = amount;
            this.highQuality = highQuality;
        }

        public LensCorrectionCommand(Language language)
            : base(language, SelectionSupport.Optional)
        {
            // SetPreset feeds each default pair through SetValue, so amount starts at 25 and
            // highQuality at true.
            this.SetPreset(this.DefaultPreset);    // Initialize and load default preset
        }

        #endregion	// Constructors and Destructor

        #region Public Methods

        public override object Clone()
        {
            // Settings are copied by value; SelectionInfo is cloned so the copy does not share
            // selection state with this command.
            LensCorrectionCommand cmd = new LensCorrectionCommand
            (
                this.language,
                this.amount,
                this.highQuality
            );

            cmd.SelectionInfo = (SelectionInfo)this.SelectionInfo.Clone();

            return cmd;
        }

        /// <summary>
        /// Create an instance of an IImageCommandControl for this command.
        /// </summary>
        /// <param name="commandCtrl">On exit, the instance of the IImageCommandControl for this command.</param>
        /// <returns>True if the command has a interface (i.e. not headless), otherwise false.</returns>
        public override bool CreateControl(ref IImageCommandControl commandCtrl)
        {
            commandCtrl = new LensCorrectionCommandControl(this, this.language);
            return true;
        }

        /// <summary>
        /// Create a job to be executed by the imaging library and
        /// run main procedure of this command.
        /// </summary>
        /// <returns>The freshly-made job for launching execution.</returns>
        public override BitmapJobSingle CreateJob()
        {
            return new LensCorrectionJob(this.language);
        }

        public override void SetValue(string name, string val)
        {
            // Unknown names are ignored; a malformed value throws from short.Parse or bool.Parse.
            // bool.Parse accepts the "True"/"False" text that bool.ToString produces.
            switch (name)
            {
                case "amount":
                    this.amount = short.Parse(val);
                    break;
                case "highQuality":
                    this.highQuality = bool.Parse(val);
                    break;
            }
        }

        #endregion	// Public Methods
	}
}
