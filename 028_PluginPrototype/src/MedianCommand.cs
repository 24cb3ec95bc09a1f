/*
 * Holds the filter's one setting, the window side length, and carries it between the host and the
 * job: presets store it under "size", SetValue parses it back, Clone copies it, and a MedianJob
 * reads Size when it runs.
 */
using Languages;
using CommandInterface;

namespace PluginPrototype
{
	public sealed class MedianCommand: ImageCommandSingle
	{
		public const string NAME = "Median";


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
				return NAME;
			}
		}
		#region Preset
		public override Preset DefaultPreset
		{
			get
			{
				// A side of 3 gives a 3 by 3 window of nine pixels.
				return new Preset(new string[] {"size"}, new string[] {"3"});
			}
		}
		public override Preset CurrentPreset
		{
			get
			{
				return new Preset(new string[] {"size"}, new string[] {size.ToString()});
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

		private ushort size;
		public ushort Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}
		
		// Constructor
		public MedianCommand(Language language): base(language, SelectionSupport.Optional)
		{
			// Sets initial preset
			SetPreset(DefaultPreset);
		}

		// Overrides
		public override object Clone()
		{
			MedianCommand command = new MedianCommand(language);
			command.SelectionInfo = (SelectionInfo) SelectionInfo.Clone();
			// Overwrites the default size that the new command's constructor set.
			command.size = size;
			return command;
		}
		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new MedianCommandControl(this, language);
			return true;
		}
		public override BitmapJobSingle CreateJob()
		{
			return new MedianJob(language);
		}
		public override void SetValue(string name, string val)
		{
			// Other names are ignored; ushort.Parse throws for text that is not a whole number
			// from 0 to 65535.
			if (name == "size") size = ushort.Parse(val);
		}
	}
}
