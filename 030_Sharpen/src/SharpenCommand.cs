/*
 * Holds the single "grays" option of the sharpen operation and exchanges it with the host as a
 * Preset built from parallel name and value string arrays. The language-only constructor applies
 * the default preset, while Clone copies the flag directly. CreateJob returns a SharpenJob, which
 * reads Grays from the command passed to its Run.
 */
using CommandInterface;
using Languages;

namespace Sharpen
{
	public sealed class SharpenCommand : ImageCommandSingle
	{
		// NAME property
		public const string NAME = "Sharpen";
		public override string Name
		{
			get{ return NAME; }
		}

		// TEXT property
		public override string Text
		{
			get{ return TranslateText(NAME); }
		}

		// DEFAULT_PRESET property
		public override Preset DefaultPreset
		{
			get
			{
				string[]	aNames  = {"grays"};
				// false.ToString() yields "False", which bool.Parse in SetValue reads back as
				// false.
				string[]	aValues	= {false.ToString()};
				return new Preset(aNames, aValues);
			}
		}

		// CURRENT_PRESET property
		public override Preset CurrentPreset
		{
			get
			{
				string[]	aNames  = {"grays"};
				// Uses the same name/value layout as DefaultPreset so the current flag can
				// round-trip through SetValue.
				string[]	aValues	= {grays.ToString()};
				return new Preset(aNames, aValues);
			}
		}

		// RememberLastUsedPreset property
		protected override bool RememberLastUsedPreset
		{
			get{ return true; }
		}

		// Grays property
		private bool grays;
		public bool Grays
		{
			get{ return grays; }
			set{ grays = value;}
		}

		public SharpenCommand(bool grays, Language language) : 
			base(language, SelectionSupport.Optional)
		{
			this.grays = grays;
		}

		public SharpenCommand(Language language) : 
			base(language, SelectionSupport.Optional)
		{
			SetPreset(this.DefaultPreset);
		}

		// return a copy of this command
		public override object Clone()
		{
			SharpenCommand cmd = new SharpenCommand(grays, language);
			// SelectionInfo is copied through its own Clone instead of having the reference
			// assigned.
			cmd.SelectionInfo = (SelectionInfo)(this.SelectionInfo.Clone());
			return cmd;
		}

		// return a new command controller
		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new SharpenCommandControl(this, language);
			return true;
		}

		// return a new job
		public override BitmapJobSingle CreateJob()
		{
            return new SharpenJob(language);
		}

		// set the value of name
		public override void SetValue(string name, string val)
		{
			// Any name other than "grays" is ignored; bool.Parse accepts "True" or "False" in any
			// letter case and throws on other text.
			if (name == "grays")
                this.grays = bool.Parse(val);
		}
	}
}
