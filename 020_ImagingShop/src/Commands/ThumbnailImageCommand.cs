/*
 * Holds thumbnail settings and passes them to the ThumbnailJob that CreateJob returns, with
 * ThumbnailImageCommandDialog as the editor. The settings are which sides are fixed, the target
 * size, the background color, whether small images are enlarged, and the interpolation filter. The
 * parameterless constructor loads DefaultPreset through SetValue, so every field starts from the
 * preset strings. CurrentPreset and SetValue must agree on the seven keys and their formats:
 * booleans through ToString and Parse, sizes as unsigned decimals, the filter as its enum integer
 * and the color as hex through ColorSpaceConverter.
 */
using CommandInterface;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using MC = ImagingShop.MainClass;

namespace ImagingShop.Commands {
public sealed class ThumbnailImageCommand: ImageCommandSingle {
	public const string NAME = "Thumbnail";
	private bool fixedWidth;
	private bool fixedHeight;
	private uint width;
	private uint height;
	private Color background;
	private bool upscale;
	private InterpolationMode filter;
	
	public override string Name {
		get { return "Thumbnail"; }
	}
	
	public override string Text {
		// Name returns the fixed key, while Text is the translated label looked up in the
		// ImageCommands section.
		get { return MC.Language.Translate(NAME, "ImageCommands"); }
	}
	
	/// <summary>
	/// Defaults are width fixed at 256, height not fixed though stored as 256, a white background,
	/// no upscaling and High interpolation.
	/// </summary>
	public override Preset DefaultPreset {
		get {
			return new Preset(
				new string[] {
					"fixedWidth",
					"fixedHeight",
					"width",
					"height",
					"background",
					"upscale",
					"filter"
				},
				new string[] {
					bool.TrueString,
					bool.FalseString,
					"256",
					"256",
					(new ColorSpaceConverter()).ColorToHex(Color.White),
					bool.FalseString,
					Convert.ToString((int) InterpolationMode.High)
				}
			);
		}
	}

	public override Preset CurrentPreset {
		get {
			return new Preset(
				new string[] {
					"fixedWidth",
					"fixedHeight",
					"width",
					"height",
					"background",
					"upscale",
					"filter"
				},
				new string[] {
					fixedWidth.ToString(),
					fixedHeight.ToString(),
					width.ToString(),
					height.ToString(),
					(new ColorSpaceConverter()).ColorToHex(background),
					upscale.ToString(),
					Convert.ToString((int) filter)
				}
			);
		}
	}

	protected override bool RememberLastUsedPreset {
		get { return true; }
	}
	
	public bool FixedWidth {
		get { return fixedWidth; }
		set { fixedWidth = value; }
	}
	
	public bool FixedHeight {
		get { return fixedHeight; }
		set { fixedHeight = value; }
	}
	
	public uint Width {
		get { return width; }
		set { width = value; }
	}
	
	public uint Height {
		get { return height; }
		set { height = value; }
	}
	
	public Color Background {
		get { return background; }
		set { background = value; }
	}
	
	public bool Upscale {
		get { return upscale; }
		set { upscale = value; }
	}
	
	public InterpolationMode Filter {
		get { return filter; }
		set { filter = value; }
	}
	
	public ThumbnailImageCommand(): base(MC.Language, SelectionSupport.None) {
		this.SetPreset(this.DefaultPreset);
	}

	public override object Clone() {
		// The constructor applies DefaultPreset first, and every field is then overwritten, so the
		// copy matches this instance rather than the defaults.
		ThumbnailImageCommand res=new ThumbnailImageCommand();
		
		res.SelectionInfo=(SelectionInfo) SelectionInfo.Clone();
		res.fixedWidth=fixedWidth;
		res.fixedHeight=fixedHeight;
		res.width=width;
		res.height=height;
		res.background=background;
		res.upscale=upscale;
		res.filter=filter;
		
		return res;
	}

	public override bool CreateControl(ref IImageCommandControl commandCtrl) {
		commandCtrl=new ThumbnailImageCommandDialog(this);
		return true;
	}

	public override BitmapJobSingle CreateJob() {
		return new ThumbnailJob();
	}
	
	/// <summary>
	/// Keys that match no case leave all fields unchanged.
	/// </summary>
	public override void SetValue(string name, string val) {
		switch (name) {
		case "fixedWidth":
			fixedWidth=Boolean.Parse(val);
			break;
		case "fixedHeight":
			fixedHeight=Boolean.Parse(val);
			break;
		case "width":
			// UInt32.Parse throws on negative or non-numeric text, so width and height can never
			// hold a negative value, though zero parses without error.
			width=UInt32.Parse(val);
			break;
		case "height":
			height=UInt32.Parse(val);
			break;
		case "background":
			background=(new ColorSpaceConverter()).HexToColor(val);
			break;
		case "upscale":
			upscale=Boolean.Parse(val);
			break;
		case "filter":
			filter=(InterpolationMode) Int32.Parse(val);
			break;
		}
	}
}
}
