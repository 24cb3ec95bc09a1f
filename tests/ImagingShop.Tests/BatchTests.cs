/*
 * Builds small images, a hand-made JPEG EXIF segment and a minimal DNG under a per-run temporary
 * folder. It passes them through RenamingService and the job classes, then checks the files,
 * pixels, tags or page counts they leave. Each test writes to its own subfolder, so
 * Directory.GetFiles sees only that test's files. Rename options live on the shared
 * MainClass.CommonSettings, so the rename tests change them only around the job and reset them in
 * a finally block, even when the job throws.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using AppInfo;
using CommandInterface;
using ImagingShop;
using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Dialogs;
using ImagingShop.Services;
using Xunit;

// The File menu's batch jobs (rename, process, RAW), optimize, lossless rotation and
// print, run as FilesTab hands them on: output names from RenamingService, then the job.
public class BatchTests
{
	static readonly string Root = Path.Combine(Path.GetTempPath(), "batch" + Guid.NewGuid().ToString("N"));

	static string Folder(string name)
	{
		string dir = Path.Combine(Root, name);
		Directory.CreateDirectory(dir);
		return dir;
	}

	static string Image(string dir, string name, int width, int height, ImageFormat format)
	{
		string path = Path.Combine(dir, name);
		using (Bitmap b = new Bitmap(width, height))
		{
			using (Graphics g = Graphics.FromImage(b))
				g.FillRectangle(Brushes.Red, 0, 0, width / 2, height);
			b.Save(path, format);
		}
		return path;
	}

	/// <summary>As FilesTab: output names for the batch box's choices, then FileProcessor.</summary>
	static void Run(ICommand cmd, string[] inputs, string dir, string basePath, bool rename, ConversionInfo conversion, bool delete)
	{
		string[] outputs = new RenamingService().GetOutputFiles(inputs, dir, basePath, rename, conversion != null, conversion);
		// Processing is off only for a ScriptCommand with no steps, which is how the rename tests
		// ask for a rename alone; any other command, or a script with steps, is applied to the
		// images.
		bool processing = !(cmd is ScriptCommand) || ((ScriptCommand)cmd).Commands.Length != 0;
		new FileProcessor().Start(new FileProcessorData(inputs, outputs, processing, cmd, conversion != null, conversion, delete, false));
	}

	[Fact]
	public void BatchRenameGivesThePatternWithIndexAndCase()
	{
		string dir = Folder("rename");
		string[] inputs = { Image(dir, "a.jpg", 8, 8, ImageFormat.Jpeg), Image(dir, "b.jpg", 8, 8, ImageFormat.Jpeg) };
		CommonSettings settings = MainClass.CommonSettings;
		// With first index 7 and three decimals, :i becomes 007 and then 008, and :N gives the
		// source names a and b. ToUpper then turns Trip_a_007 into TRIP_A_007 while the extension
		// stays lower case, as the assertion shows.
		settings.RenamePattern = "Trip_:N_:i";
		settings.IndexingFirstIndex = 7;
		settings.IndexingDecimals = 3;
		settings.CaseChange = CaseChange.ToUpper;
		try
		{
			Run(new ScriptCommand(), inputs, dir, dir, true, null, true);
		}
		finally
		{
			settings.RenamePattern = ":N";
			settings.IndexingFirstIndex = 1;
			settings.CaseChange = CaseChange.NoChange;
		}

		Assert.Equal(new[] { "TRIP_A_007.jpg", "TRIP_B_008.jpg" }, Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName));
	}

	[Fact]
	public void RenameThatOnlyChangesTheCaseRenames()
	{
		string dir = Folder("case");
		string[] inputs = { Image(dir, "photo.jpg", 8, 8, ImageFormat.Jpeg) };
		MainClass.CommonSettings.CaseChange = CaseChange.ToUpper;
		try
		{
			// The new name differs from the old one only in case; a listing holding just PHOTO.jpg
			// shows the source was replaced, not copied beside it.
			Run(new ScriptCommand(), inputs, dir, dir, true, null, true);
		}
		finally
		{
			MainClass.CommonSettings.CaseChange = CaseChange.NoChange;
		}

		Assert.Equal(new[] { "PHOTO.jpg" }, Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName));
	}

	[Fact]
	public void BatchProcessRunsTheScriptIntoTheOutputFolderAndFormat()
	{
		string dir = Folder("process"), output = Folder("processed");
		string[] inputs = { Image(dir, "a.bmp", 20, 10, ImageFormat.Bmp), Image(dir, "b.bmp", 20, 10, ImageFormat.Bmp) };
		ScriptCommand script = new ScriptCommand(new ICommand[] { new NegativeImageCommand() });

		ConversionInfo png = new ConversionInfo(ImageFormat.Png, 90, false);
		// Rename is off and the output folder differs, so each output keeps its base name with the
		// png extension from the conversion. Delete is on, so the input folder is left empty.
		Run(script, inputs, dir, output, false, png, true);

		foreach (string name in new[] { "a.png", "b.png" })
			using (Bitmap b = new Bitmap(Path.Combine(output, name)))
			{
				Assert.Equal(ImageFormat.Png, b.RawFormat);
				// Pixel (2,5) lies in the red half, and the negative of red (255,0,0) is
				// (0,255,255).
				Assert.Equal(Color.FromArgb(0, 255, 255).ToArgb(), b.GetPixel(2, 5).ToArgb());
			}
		Assert.Empty(Directory.GetFiles(dir));

		// stopped after the first file: no input is deleted
		inputs = new[] { Image(dir, "c.bmp", 20, 10, ImageFormat.Bmp), Image(dir, "d.bmp", 20, 10, ImageFormat.Bmp) };
		FileProcessor processor = new FileProcessor();
		// The stop check turns true once c.png exists, so the job halts after the first file,
		// before d is processed.
		processor.CheckStopEvent += () => File.Exists(Path.Combine(output, "c.png"));
		processor.Start(new FileProcessorData(inputs, new RenamingService().GetOutputFiles(inputs, dir, output, false, true, png), true, script, true, png, true, false));
		Assert.False(File.Exists(Path.Combine(output, "d.png")));
		// a.bmp and b.bmp were removed by the first run, so the two files left are c.bmp and
		// d.bmp: a stopped run deletes no input.
		Assert.Equal(2, Directory.GetFiles(dir).Length);
	}

	[Fact]
	public void LosslessRotationSwapsTheJpegsSize()
	{
		string dir = Folder("rotate");
		string path = Image(dir, "r.jpg", 32, 16, ImageFormat.Jpeg);

		Run(new LosslessRotationCommand(true), new[] { path }, dir, dir, false, null, false);

		using (Bitmap b = new Bitmap(path))
		{
			// A 32x16 image turned a quarter becomes 16x32; the loose thresholds in the pixel
			// check allow for JPEG compression error.
			Assert.Equal(new Size(16, 32), b.Size);
			// the red half, on the left before, is on top after a clockwise turn
			Assert.True(b.GetPixel(8, 4).R > 200 && b.GetPixel(8, 28).R < 60);
		}
	}

	[Fact]
	public void OptimizeResizesByPercentAndKeepsTheExif()
	{
		string dir = Folder("optimize"), input = Image(dir, "a.jpg", 64, 48, ImageFormat.Jpeg), output = Path.Combine(dir, "out.jpg");
		// an EXIF DateTime put in by hand (GDI+ here writes no EXIF)
		byte[] jpeg = File.ReadAllBytes(input), date = Encoding.ASCII.GetBytes("2005:06:07 08:09:10\0");
		MemoryStream app1 = new MemoryStream();
		BinaryWriter w = new BinaryWriter(app1);
		w.Write(Encoding.ASCII.GetBytes("Exif\0\0II*\0")); w.Write(8); w.Write((short)1);
		// The one entry is tag 0x132, type 2 (Ascii in TagType), the date's length and offset 26.
		// The offset is 8 for the header, 2 for the entry count, 12 for the entry and 4 for the
		// next-directory offset, so the date bytes follow right after.
		w.Write((short)0x132); w.Write((short)2); w.Write(date.Length); w.Write(26); w.Write(0); w.Write(date);
		using (FileStream f = File.Create(input))
		{
			f.Write(jpeg, 0, 2);
			// JPEG segment lengths are big-endian and count their own two length bytes, hence
			// app1.Length + 2 split into a high and a low byte.
			f.Write(new byte[] { 0xFF, 0xE1, (byte)((app1.Length + 2) >> 8), (byte)(app1.Length + 2) }, 0, 4);
			f.Write(app1.ToArray(), 0, (int)app1.Length);
			f.Write(jpeg, 2, jpeg.Length - 2);
		}
		FileOptimizerData data = new FileOptimizerData(new[] { input }, new[] { output }, false);
		data.Resize = true;
		data.AspectRatioMode = AspectRatioMode.Width;
		// Width 50 with AspectRatioMode.Width scales 64x48 to 32x24, the height following the
		// width's ratio.
		data.Width = 50;

		new FileOptimizer().Start(data);

		using (Bitmap b = new Bitmap(output))
			Assert.Equal(new Size(32, 24), b.Size);
		MetadataTag tag = MetadataService.LoadMetadata(output).GetTag(TagKey.DateTime);
		Assert.Equal(new DateTime(2005, 6, 7, 8, 9, 10), new DateTime(Convert.ToInt64(tag.Data)));

		// a .png output entry beside the input is saved as .jpg over it: "delete" keeps that file, with its tags
		data.OutputFiles = new[] { Path.Combine(dir, "a.png") };
		data.Delete = true;
		new FileOptimizer().Start(data);
		using (Bitmap b = new Bitmap(input))
			Assert.Equal(new Size(32, 24), b.Size);
		Assert.Equal(tag.Data, MetadataService.LoadMetadata(input).GetTag(TagKey.DateTime).Data);
	}

	/// <summary>A 32x24 DNG of 16-bit RGGB samples, which dcraw reads.</summary>
	static string Dng(string dir)
	{
		byte[] make = Encoding.ASCII.GetBytes("Test\0\0");
		// Each row is tag, type, count and value. When written, a value of -1 is replaced by the
		// offset of the make bytes and -2 by the offset of the pixel data.
		int[,] tags = { { 254, 4, 1, 0 }, { 256, 4, 1, 32 }, { 257, 4, 1, 24 }, { 258, 3, 1, 16 }, { 259, 3, 1, 1 }, { 262, 3, 1, 32803 },
			{ 271, 2, 6, -1 }, { 273, 4, 1, -2 }, { 277, 3, 1, 1 }, { 278, 4, 1, 24 }, { 279, 4, 1, 32 * 24 * 2 }, { 284, 3, 1, 1 },
			{ 33421, 3, 2, 2 | 2 << 16 }, { 33422, 1, 4, 0x02010100 }, { 50706, 1, 4, 0x00000401 } };
		// extra is where data after the directory starts: 8 bytes of header, 2 for the count, 12
		// per entry and 4 for the next-directory offset. With 15 rows that is 194, so the make
		// bytes sit at 194 and the samples at 200.
		int count = tags.GetLength(0), extra = 8 + 2 + 12 * count + 4;
		string path = Path.Combine(dir, "photo.dng");
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			w.Write(new byte[] { 0x49, 0x49, 0x2A, 0 }); w.Write(8); w.Write((short)count);
			for (int i = 0; i < count; i++)
			{
				w.Write((ushort)tags[i, 0]); w.Write((short)tags[i, 1]); w.Write(tags[i, 2]);
				w.Write(tags[i, 3] == -1 ? extra : tags[i, 3] == -2 ? extra + make.Length : tags[i, 3]);
			}
			// A zero next-directory offset ends the chain. Then come the make bytes and 24 rows of
			// 32 16-bit samples, 3000 in the left 16 columns and 500 in the right, so the left
			// half comes out brighter in the raw test.
			w.Write(0); w.Write(make);
			for (int y = 0; y < 24; y++)
				for (int x = 0; x < 32; x++)
					w.Write((short)(x < 16 ? 3000 : 500));
		}
		return path;
	}

	[Fact]
	public void RawConversionWritesTheImageThroughDcraw()
	{
		string dir = Folder("raw");
		string raw = Dng(dir);
		RawConversionCommand cmd = new RawConversionCommand();
		cmd.CameraWhiteBalance = false;

		Run(new ScriptCommand(new ICommand[] { cmd }), new[] { raw }, dir, dir, false, null, false);

		using (Bitmap b = new Bitmap(Path.Combine(dir, "photo.tif")))
		{
			Assert.Equal(new Size(32, 24), b.Size);
			Assert.True(b.GetPixel(4, 12).GetBrightness() > b.GetPixel(28, 12).GetBrightness());
		}
	}

	[Fact]
	public void PrintPutsTheCopiesAtThePrintSizeOnPages()
	{
		string dir = Folder("print");
		PrintThumbnail thumb = new PrintThumbnail(Image(dir, "a.png", 60, 40, ImageFormat.Png), false);
		thumb.Copies = 4;
		PrintDocument document = new PrintDocument();
		PreviewPrintController pages = new PreviewPrintController();
		document.PrintController = pages;
		document.DefaultPageSettings.Margins = new Margins(50, 50, 50, 50);

		// 127 x 89 mm is 500 x 350 hundredths of an inch: one a row, two or three rows a page
		new PrintService().Print(document, new ThumbnailCollection(new[] { thumb }), new Size(127, 89));

		Assert.Equal(2, pages.GetPreviewPageInfo().Length);
	}

	[Fact]
	public void PageSetupReadsMillimetreMarginsAsHundredthsOfAnInch()
	{
		// Units 0 makes the stored left margin of 25.4 read as millimetres, and 25.4 mm is one
		// inch, or 100 hundredths.
		MainClass.Settings.SetItemValue("PageSetupDialog", "Left", 25.4);
		MainClass.Settings.SetItemValue("PageSetupDialog", "Units", 0);
		double left = 0, right = 0, top = 0, bottom = 0;
		using (ImagingShop.Dialogs.PageSetupDialog dialog = new ImagingShop.Dialogs.PageSetupDialog(new PrintDocument()))
			dialog.GetMarginsInHundreths(ref left, ref right, ref top, ref bottom, 0);

		Assert.Equal(100, left, 6);
		Assert.Equal(100, bottom, 6);
	}
}
