/*
 * Gathers the settings for converting an image to an indexed palette: color count, quantization
 * and dithering choices, palette mode and an explicit palette, plus options for saving the output.
 * One IndexedJob is created in the constructor and then handed out by CreateJob, passed to the
 * control and shared with every clone, so all of them act on the same job object. The settings
 * round-trip through a seven-key string preset. Enums are written as their numeric values and the
 * palette as a flat comma-separated list.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Command that converts the current image to an indexed color image.
	/// </summary>
	public sealed class IndexedImageCommand : ImageCommandSingle
	{
		private const string NAME = "IndexedFormat";

		private ushort colors;
		private QuantizationMethod quantization;
		private DitheringMethod dithering;
		private ushort ditheringAmount;
		private bool ditheringColor;
		private PaletteDetermination paletteMode;
		/// <summary>
		/// This is null when the preset's palette string is empty; otherwise it holds one entry per
		/// parsed RGB triple.
		/// </summary>
		private Color[] palette;
        
		/// <summary>
		/// The output settings belong to no preset and are not copied by Clone. A clone therefore
		/// starts with false, an empty path, GIF, null property items and an empty resolution.
		/// </summary>
		private bool saveOutput;
		private string outputPath = "";
		private ImageFormat outputFormat = ImageFormat.Gif;
		private PropertyItem[] propertyItems;
		private SizeF resolution = SizeF.Empty;

		private IndexedJob indexedJob;
		
		public override string Name
		{
			get { return NAME; }
		}

		public override string Text
		{
			get { return MainClass.Language.Translate("Indexed Format", "ImageCommands"); }
		}
        
		public override Preset DefaultPreset
		{
			get
			{
				// The default palette string parses to two colors, (0,0,0) and (255,255,255).
				return new Preset(
					new string[] {"Colors", "Quantization", "Dithering", "DitheringAmount", "DitheringColor", "PaletteMode", "Palette"},
					new string[] {"256", 
									Convert.ToString((ushort)QuantizationMethod.Octree), 
									Convert.ToString((ushort)DitheringMethod.NearestNeighbor), 
									"100", 
									bool.FalseString, 
									Convert.ToString((ushort)PaletteDetermination.Determine), 
									"0,0,0,255,255,255"});
			}
		}

		public override Preset CurrentPreset
		{
			get
			{
				return new Preset(
					new string[] {"Colors", "Quantization", "Dithering", "DitheringAmount", "DitheringColor", "PaletteMode", "Palette"},
					new string[] {colors.ToString(),
									Convert.ToString((ushort)quantization),
									Convert.ToString((ushort)dithering),
									ditheringAmount.ToString(),
									ditheringColor.ToString(),
									Convert.ToString((ushort)paletteMode),
									PaletteToString(palette)});
			}
		}

		protected override bool RememberLastUsedPreset
		{
			get { return true; }
		}
		
		public ushort Colors
		{
			get { return colors; }
			set { colors = value; }
		}
 		
		public QuantizationMethod Quantization
		{
			get { return quantization; }
			set { quantization = value; }
		}
		
		public DitheringMethod Dithering
		{
			get { return dithering; }
			set { dithering = value; }
		}

		public ushort DitheringAmount
		{
			get { return ditheringAmount; }
			set { ditheringAmount = value; }
		}

		public bool DitheringColor
		{
			get { return ditheringColor; }
			set { ditheringColor = value; }
		}

		public PaletteDetermination PaletteMode
		{
			get { return paletteMode; }
			set { paletteMode = value; }
		}
		
		public Color[] Palette
		{
			get { return palette; }
			set { palette = value; }
		}
		
		public bool SaveOutput
		{
			get { return saveOutput; }
			set { saveOutput = value; }
		}
		
		public string OutputPath
		{
			get { return outputPath; }
			set { outputPath = value; }
		}

		public ImageFormat OutputFormat
		{
			get { return outputFormat; }
			set { outputFormat = value; }
		}
		
		public PropertyItem[] PropertyItems
		{
			get { return propertyItems; }
			set { propertyItems = value; }
		}

		public SizeF Resolution
		{
			get { return resolution; }
			set { resolution = value; }
		}

		/// <summary>
		/// Clone's fresh instance also builds its own job here, and Clone then replaces that job
		/// with the original's.
		/// </summary>
		public IndexedImageCommand()
			: base(MainClass.Language, SelectionSupport.None)
		{
			indexedJob = new IndexedJob();
			SetPreset(DefaultPreset);
		}

		public override object Clone()
		{
			IndexedImageCommand c = new IndexedImageCommand();
			c.SelectionInfo = (SelectionInfo)(base.SelectionInfo.Clone());
			c.colors = colors;
			c.quantization = quantization;
			c.dithering = dithering;
			c.ditheringAmount = ditheringAmount;
			c.ditheringColor = ditheringColor;
			c.paletteMode = paletteMode;
			// Palette may be null, which StringToPalette returns for an empty string.
			c.palette = palette == null ? null : (Color[])(palette.Clone());
			c.indexedJob = indexedJob;
			return c;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new IndexedImageCommandControl(this, indexedJob);
			return true;
		}

		/// <summary>
		/// Returns the same instance on every call rather than a new job.
		/// </summary>
		public override BitmapJobSingle CreateJob()
		{
			return indexedJob;
		}

		public override void SetValue(string name, string val)
		{
			// Enum values are parsed as ushort and cast without checking that they name a member.
			// Unknown keys are ignored.
			switch (name)
			{
				case "Colors":
					Colors = ushort.Parse(val);
					break;
				case "Quantization":
					Quantization = (QuantizationMethod)ushort.Parse(val);
					break;
				case "Dithering":
					Dithering = (DitheringMethod)ushort.Parse(val);
					break;
                case "DitheringAmount":
                    DitheringAmount = ushort.Parse(val);
                    break;
				case "DitheringColor":
					DitheringColor = bool.Parse(val);
					break;
				case "PaletteMode":
					PaletteMode = (PaletteDetermination)ushort.Parse(val);
					break;
				case "Palette":
					Palette = StringToPalette(val);
					break;
			}
		}

		/// <summary>
		/// Writes each color as R,G,B followed by a comma, then removes the final comma, so black
		/// and white give "0,0,0,255,255,255". Alpha is not stored. A null or empty array gives an
		/// empty string.
		/// </summary>
		private string PaletteToString(Color[] palette)
		{
			string strPal = "";

			if (palette == null || palette.Length == 0)
				return strPal;

			foreach (Color c in palette)
				strPal += c.R.ToString() + "," + c.G.ToString() + "," + c.B.ToString() + ",";

			strPal = strPal.Remove(strPal.Length - 1, 1);

			return strPal;
		}
        
		/// <summary>
		/// Reads the string in groups of three, and parts.Length / 3 drops an incomplete trailing
		/// group, so "1,2,3,4" yields one color. int.Parse throws on non-numeric parts and
		/// Color.FromArgb throws on values outside 0..255. The resulting colors are fully opaque.
		/// </summary>
		private Color[] StringToPalette(string strPal)
		{
			if (strPal == null || strPal.Length == 0)
				return null;

			string[] parts = strPal.Split(',');
			int count = parts.Length / 3;

			Color[] colors = new Color[count];

			for (int i = 0, j = 0; i < count; i++, j += 3)
				colors[i] = Color.FromArgb(int.Parse(parts[j]), int.Parse(parts[j + 1]), int.Parse(parts[j + 2]));
			
			return colors;
		}
    }
}
