/*
 * Holds the settings for splitting an image into one output per channel of a chosen color space,
 * plus a color flag, and hands them to the SplitChannelJob that CreateJob returns. Settings travel
 * as a Preset of string pairs. CurrentPreset writes the space as its enum integer and the flag
 * through bool.ToString, and SetValue parses each pair back, so both must use the same keys and
 * formats. CustomNames builds the output labels from the current space and translates them under
 * this class's name.
 */
using CommandInterface;
using System;
using System.Windows.Forms;

using MC = ImagingShop.MainClass;

namespace ImagingShop.Commands {
public sealed class SplitChannelImageCommand: ImageCommandMultiOutput, IChannelsCommand {
	private const string CLASS_NAME="SplitChannelImageCommand";
	private ColorSpace space;
	private bool color;
	
	public override string Name {
		get { return "SplitChannels"; }
	}
	
	public override string Text {
		get { return "Split Channels"; }
	}

	public override Preset DefaultPreset {
		get {
			return new Preset(
				new string[] {
					"space",
					"color"
				},
				new string[] {
					Convert.ToString((int) ColorSpace.RGB),
					bool.TrueString
				}
			);
		}
	}

	public override Preset CurrentPreset {
		get {
			return new Preset(
				new string[] {
					"space",
					"color"
				},
				new string[] {
					Convert.ToString((int) space),
					color.ToString()
				}
			);
		}
	}

	public override bool SupportsCustomNames {
		get { return true; }
	}

	/// <summary>
	/// The number of labels follows the space: CMYK gives four and each other listed space gives
	/// three. Each label goes through the translator with CLASS_NAME as its section, so
	/// translations must be stored under that section.
	/// </summary>
	public override string[] CustomNames {
		get {
			string[] names=null;
			switch (space) {
			case ColorSpace.RGB:
				names=new string[] { "Red", "Green", "Blue" };
				break;
			case ColorSpace.CMY:
				names=new string[] { "Cyan", "Magenta", "Yellow" };
				break;
			case ColorSpace.CMYK:
				names=new string[] { "Cyan", "Magenta", "Yellow", "Black" };
				break;
			case ColorSpace.HSL:
				names=new string[] { "Hue", "Saturation", "Lightness" };
				break;
			case ColorSpace.YCbCr:
				names=new string[] { "Y", "Cb", "Cr" };
				break;
			case ColorSpace.YIQ:
				names=new string[] { "Y", "I", "Q" };
				break;
			case ColorSpace.XYZ:
				names=new string[] { "X", "Y", "Z" };
				break;
			}
			
			for (int t=0; t<names.Length; t++) {
				names[t]=MC.Language.Translate(names[t], CLASS_NAME);
			}
			
			return names;
		}
	}

	protected override bool RememberLastUsedPreset {
		get { return true; }
	}

	public ColorSpace Space {
		get { return space; }
		set { space=value; }
	}

	public bool Color {
		get { return color; }
		set { color=value; }
	}

	/// <summary>
	/// Sets only the space, so color keeps the bool default false rather than the preset's true;
	/// Clone therefore copies color separately after construction.
	/// </summary>
	public SplitChannelImageCommand(ColorSpace space): base(MC.Language) {
		this.space=space;
	}

	public SplitChannelImageCommand(): base(MC.Language) {
		this.SetPreset(this.DefaultPreset);
	}

	public override object Clone() {
		SplitChannelImageCommand res=new SplitChannelImageCommand(space);

		res.SelectionInfo=(SelectionInfo) SelectionInfo.Clone();
		res.color=color;
		
		return res;
	}

	public override bool CreateControl(ref IImageCommandControl commandCtrl) {
		commandCtrl=new ChannelsDialog(this);
		return true;
	}
	
	/// <summary>
	/// Unknown keys fall through the switch and change nothing. A malformed value makes Int32.Parse
	/// or Boolean.Parse throw. Boolean.Parse accepts the True/False strings that the presets write.
	/// </summary>
	public override void SetValue(string name, string val) {
		switch (name) {
		case "space":
			space=(ColorSpace) Int32.Parse(val);
			break;
		case "color":
			color=Boolean.Parse(val);
			break;
		}
	}

	public override BitmapJobMultiOutput CreateJob() {
		return new SplitChannelJob();
	}
}
}
