/*
 * Exposes a sepia-tone adjustment as an image command that has no settings of its own. Both
 * presets are null, SetValue ignores every name and value, and CreateControl returns false without
 * setting the control reference. The pixel work is handed off through CreateJob, which returns an
 * AdjustSepiaJob, and the command works on the whole image or on an optional selection.
 */
#region Usings

using System;
using System.Drawing;
using System.Drawing.Imaging;

using System.Windows.Forms;


using CommandInterface;
using ImagingShop.Controls;

#endregion

namespace ImagingShop.Commands
{
	/// <summary>
	/// Summary description for AdjustSepiaImageCommand.
	/// </summary>
	public sealed class AdjustSepiaImageCommand : ImageCommandSingle
	{
		#region Constants

		public const string NAME = "SepiaTone";

		#endregion
		
		#region Properties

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
				return MainClass.Language.Translate("Sepia Tone", "ImageCommands");
			}
		}

		public override CommandInterface.Preset DefaultPreset
		{
			get
			{
				return null;
			}
		}
		
		public override CommandInterface.Preset CurrentPreset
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

		#endregion
		
		#region Constructor

		public AdjustSepiaImageCommand() : base(MainClass.Language, SelectionSupport.Optional)
		{
		}

		#endregion

		#region Methods

		public override Object Clone()
		{
			AdjustSepiaImageCommand cmdImage = new AdjustSepiaImageCommand();
			// Only the selection info is copied, as its own clone, because the command carries no
			// other state.
			cmdImage.SelectionInfo = (SelectionInfo) base.SelectionInfo.Clone();
			
			return cmdImage;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			return false;
		}

		// Image job creation...
		public override BitmapJobSingle CreateJob()
		{
			return new AdjustSepiaJob();
		}

		public override void SetValue(string name, string val)
		{
		}

		#endregion
	}
}
