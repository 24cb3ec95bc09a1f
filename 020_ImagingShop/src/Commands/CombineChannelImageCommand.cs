/*
 * Describes a command that merges three or four same-sized input images into one, with a color
 * space and a color flag as its parameters. The parameters travel as string presets: DefaultPreset
 * gives space 0 and color true, CurrentPreset writes the fields out with the same keys, and
 * SetValue parses them back by name. The parameterless constructor applies the default preset.
 * Editing goes through a ChannelsDialog, and CreateJob returns a new CombineChannelJob for each
 * run.
 */
using System;
using ImagingShop.Commands;

namespace ImagingShop.Commands
{
	public sealed class CombineChannelImageCommand : CommandInterface.ImageCommandMultiInput,
		IChannelsCommand
	{
		private ColorSpace space;
		private bool color;

		/// <summary>
		/// Sets only the space; color keeps its field default of false, which is why Clone copies
		/// color explicitly after calling this.
		/// </summary>
		public CombineChannelImageCommand(ColorSpace space) : base(MainClass.Language) {
			this.space = space;
		}

		public CombineChannelImageCommand() : base(MainClass.Language) {
			SetPreset(DefaultPreset);
		}

		/// <summary>
		/// The color flag is passed to the clone, so it starts with the value this instance
		/// holds.
		/// </summary>
		public override object Clone() {
			// NOTE: The clone method don't clone last-used parameters and 
			//       statistics. This behavior is clear because the clone will 
			//       only be used for IImageCommandControl-dialogs.
			CombineChannelImageCommand cmd = new CombineChannelImageCommand(space);
			cmd.SelectionInfo = (CommandInterface.SelectionInfo)SelectionInfo.Clone();
			cmd.preferredSize = preferredSize;
			cmd.bitmapCount = bitmapCount;
			cmd.color = color;
			return cmd;
		}

		public override bool CreateControl(ref CommandInterface.IImageCommandControl commandCtrl) {
			commandCtrl = new ChannelsDialog(this);
			return true;
		}

		/// <summary>
		/// Names other than the two preset keys are ignored. Text that int.Parse or bool.Parse
		/// cannot read throws instead of leaving the old value.
		/// </summary>
		public override void SetValue(string name, string val) {
			switch (name) {
				case "space":
					space = (ColorSpace) int.Parse(val);
					break;
				case "color":
					color = bool.Parse(val);
					break;
			}
		}

		#region CommandInterface.ImageCommandMultiInput implementation

		public override string Name {
			get {
				return "CombineChannel";
			}
		}

		public override string Text {
			get {
				return "Combine Channel";
			}
		}

		public override CommandInterface.Preset DefaultPreset {
			get {
				return new CommandInterface.Preset(new string[] { "space", "color" },
					new string[] { Convert.ToString(0), bool.TrueString });
			}
		}

		public override CommandInterface.Preset CurrentPreset {
			get {
				// bool.ToString gives "True" or "False", which bool.Parse in SetValue reads back,
				// so a saved preset round-trips.
				return new CommandInterface.Preset(new string[] { "space", "color" },
					new string[] { Convert.ToString((int)space), 
									 color.ToString() });
			}
		}

		protected override bool RememberLastUsedPreset {
			get {
				return true;
			}
		}

		public override bool NeedSameSize {
			get {
				return true;
			}
		}

		public override uint MinInputImages {
			get {
				return 3;
			}
		}

		public override uint MaxInputImages {
			get {
				return 4;
			}
		}

		#endregion

		#region IChannelsCommand implementation

		public ColorSpace Space {
			get {
				return space;
			}
			set {
				space = value;
			}
		}

		public bool Color {
			get {
				return color;
			}
			set {
				color = value;
			}
		}

		#endregion

		public override CommandInterface.BitmapJobMultiInput CreateJob() {
			return new CombineChannelJob();
		}
	}
}
