/*
 * Holds the posterize setting, the number of levels, as a byte and converts it to and from string
 * presets under the single key "levels". The constructor applies the default preset of 4 levels.
 * CreateControl supplies the editing control, and CreateJob returns the PosterizeJob that changes
 * the pixels.
 */
using System;
using System.Drawing;
using CommandInterface;
using Languages;

namespace Posterize
{
	/// <summary>
	/// Posterize command.
	/// </summary>
	public sealed class PosterizeCommand : ImageCommandSingle
	{
		// Constants: command name, ranges.
		public const string NAME = "Posterize";
		public const byte MIN_LEVELS = 2;
		public const byte MAX_LEVELS = 128;
		// ***
		
		// Fields.
		private byte levels;
		// ***

		// Properties.
		public override string Name
		{
			get { return NAME; }
		}

		public override string Text
		{
			get { return TranslateText(NAME); }
		}

		public override Preset DefaultPreset
		{
			get { return new Preset(new string[] {"levels"}, new string[] {"4"}); }
		}
		
		public override Preset CurrentPreset
		{
			// Writes levels as decimal text, which SetValue reads back with Byte.Parse.
			get { return new Preset(new string[] { "levels" }, new string[] { levels.ToString() }); }
		}

		protected override bool RememberLastUsedPreset
		{
			get { return true; }
		}

		public byte Levels
		{
			get { return levels; }
			set { levels = value; }
		}
		// ***

		/// <summary>
		/// Instantiates.
		/// </summary>
		public PosterizeCommand(Language language) : base(language, SelectionSupport.Rectangle)
		{
			SetPreset(DefaultPreset);
		}

		public override object Clone()
		{
			PosterizeCommand cmd = new PosterizeCommand(language);
			cmd.levels = levels;
			// Gives the copy its own clone of the selection info rather than the same reference.
			cmd.SelectionInfo = (SelectionInfo)SelectionInfo.Clone();
			return cmd;
		}
		
		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new PosterizeCommandControl(this, language);
			return true;
		}
		
		public override BitmapJobSingle CreateJob()
		{
			return new PosterizeJob(language);
		}

		public override void SetValue(string name, string val)
		{
			switch (name)
			{
				case "levels":
					// Byte.Parse throws on non-numeric text or values above 255; any other name is
					// ignored.
					levels = Byte.Parse(val);
					break;
			}
		}
	}
}
