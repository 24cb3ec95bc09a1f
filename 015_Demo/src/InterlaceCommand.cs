/*
 * Describes the interlace operation to the host. It needs exactly two input images, which may
 * differ in size. It offers no presets, no settings control and no settable values, and each
 * CreateJob call returns a new InterlaceJob that does the pixel work.
 */
using System;

using CommandInterface;
using Languages;

namespace Demo
{
	public sealed class InterlaceCommand : ImageCommandMultiInput
	{
		public const string NAME="Interlace";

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
				return base.TranslateText(NAME);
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

		public override uint MinInputImages
		{
			get
			{
				return 2;
			}
		}

		public override uint MaxInputImages
		{
			get
			{
				return 2;
			}
		}

		/// <summary>
		/// false lets the two inputs differ in size, because InterlaceJob.Run scales the second
		/// image to the first image's dimensions.
		/// </summary>
		public override bool NeedSameSize
		{
			get
			{
				return false;
			}
		}

		public InterlaceCommand(Language language) : base(language)
		{
		}

		/// <summary>
		/// This class declares no fields of its own, so the clone needs only the language and a
		/// cloned SelectionInfo.
		/// </summary>
		public override Object Clone()
		{
			InterlaceCommand cmd=new InterlaceCommand(language);
			cmd.SelectionInfo=(SelectionInfo)this.SelectionInfo.Clone();
			return cmd;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			return false;
		}

		public override BitmapJobMultiInput CreateJob()
		{
			return new InterlaceJob(language);
		}

		public override void SetValue(string name, string val)
		{
		}
	}
}
