/*
 * Holds the brightness and contrast integers for a brightness/contrast image command, and passes
 * them to and from the rest of the program as a named preset. The preset values travel as strings:
 * CurrentPreset formats both fields, and SetValue parses them back by key, so both must use the
 * same keys "brightness" and "contrast". The command also creates its own dialog control and an
 * AdjustBrightnessContrastJob. Clone copies the selection info through its own Clone, along with
 * both values.
 */
using System.Security;
using Languages;
using CommandInterface;

namespace ImagingShop.Commands
{
	//Brightness/Contrast
	
	public sealed class AdjustBrightnessContrastImageCommand : ImageCommandSingle
	{
		public const string NAME = "BrightnessContrast";
		
		int brightness;
		int contrast;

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
				return MainClass.Language.Translate("Brightness/Contrast adjustment", "ImageCommands");
			}
		}

		public override Preset DefaultPreset
		{
			get
			{
				// Both values start at zero, which appears to be the neutral setting the control
				// starts from.
				return new Preset(new string[]{"brightness", "contrast"}, new string[]{"0", "0"});
			}
		}

		public override Preset CurrentPreset
		{
			get
			{
				return new Preset(new string[]{"brightness", "contrast"}, new string[]{brightness.ToString(), contrast.ToString()});
			}
		}

		protected override bool RememberLastUsedPreset
		{
			get
			{
				return true;
			}
		}
		
		public int Brightness
		{
			get
			{
				return this.brightness;
			}
			set
			{
				this.brightness = value;
			}
		}
		
		public int Contrast
		{
			get
			{
				return this.contrast;
			}
			set
			{
				this.contrast = value;
			}
		}

		#endregion

		public AdjustBrightnessContrastImageCommand() : base(MainClass.Language, SelectionSupport.Optional)
		{
		}

		public override object Clone()
		{
			AdjustBrightnessContrastImageCommand clone = new AdjustBrightnessContrastImageCommand();

			clone.SelectionInfo = (SelectionInfo)this.SelectionInfo.Clone();
			clone.brightness = this.brightness;
			clone.contrast = this.contrast;

			return clone;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new AdjustBrightnessContrastImageCommandControl(this);
			return true;
		}

		public override BitmapJobSingle CreateJob()
		{
			return new AdjustBrightnessContrastJob();
		}

		public override void SetValue(string name, string val)
		{
			switch (name)
			{
				case "brightness":
					// int.Parse throws on text that is not an integer. Names other than the two
					// known keys fall through and are ignored.
					this.brightness = int.Parse(val);
					break;
				
				case "contrast":
					this.contrast = int.Parse(val);
					break;
			}
		}
	}
}
