/*
 * Image command with the fixed name "Negative" that has no presets, no settings control and no
 * named values, accepts rectangle selections, and returns a new NegativeJob from CreateJob. Its
 * displayed text is that name translated in the "ImageCommands" section of the application
 * language.
 */
using System;

using CommandInterface;
using ViewerControls;
using Languages;

using ImagingShop;

namespace ImagingShop.Commands
{
	public sealed class NegativeImageCommand : ImageCommandSingle
	{
		public const string NAME = "Negative";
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
				return MainClass.Language.Translate(NAME, "ImageCommands");
			}
		}

		public override Preset DefaultPreset
		{
			get
			{
				return null;
			}
		}

		public override Preset CurrentPreset
		{
			get
			{
				return null;
			}
		}

		protected override bool RememberLastUsedPreset
		{
			get
			{
				return true;
			}
		}

		public NegativeImageCommand() : base(MainClass.Language, SelectionSupport.Rectangle)
		{
		}

		public override Object Clone()
		{
			NegativeImageCommand c = new NegativeImageCommand();
			// The selection info is the only per-instance state, so copying it is all a clone
			// needs beyond a fresh instance.
			c.SelectionInfo = (SelectionInfo)base.SelectionInfo.Clone();
			return c;
		}

		/// <summary>
		/// Returning false tells the caller no settings control was created; the command runs
		/// without user input.
		/// </summary>
		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			return false;
		}

		public override BitmapJobSingle CreateJob()
		{
			return new NegativeJob();
		}

		public override void SetValue(string name, string val)
		{
		}
	}
}
