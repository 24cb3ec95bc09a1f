/*
 * Runs built-in image commands on tiny bitmaps built pixel by pixel and checks exact colours or
 * sizes against hand-worked values. Most go through Process, which fails unless ImageProcessor's
 * Finished event reports success. Tests that stop a job or watch its progress call CreateJob and
 * Run directly and hook CheckStopEvent and ShowProgress. The exposure and histogram counters run
 * through their own Start and leave results on their data objects, and selections are
 * SelectionInfo strings of corner coordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using CommandInterface;
using CommandInterface.Commands;
using ImagingShop.Commands;
using Xunit;

// The built-in image commands run as the program runs them, through ImageProcessor
// (single input with the selection, multi input, multi output, scripts), and the undo history.
public class CommandsTests
{
	static Bitmap Make(int w, int h, Func<int, int, Color> color)
	{
		Bitmap b = new Bitmap(w, h);
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
				b.SetPixel(x, y, color(x, y));
		return b;
	}

	/// <summary>
	/// ok is read right after Start, so this relies on Finished being raised before Start returns.
	/// Results come back in data.Bitmaps, which can hold a different number of images than were
	/// given, as split and combine show.
	/// </summary>
	static Bitmap[] Process(ICommand cmd, params Bitmap[] input)
	{
		ImageProcessorData data = new ImageProcessorData(cmd, input);
		ImageProcessor processor = new ImageProcessor();
		bool ok = false;
		processor.Finished += (o, e) => ok = e.OK;
		processor.Start(data);
		Assert.True(ok);
		return data.Bitmaps;
	}

	/// <summary>
	/// Each channel varies with position, so shifted or swapped pixels show up. For example, (1,2)
	/// gives R 50, G 80 and B (200+236)%256 = 180, the values the negative test inverts.
	/// </summary>
	static Color Colorful(int x, int y)
	{
		return Color.FromArgb(255, (40 * x + 10) % 256, (30 * y + 20) % 256, (200 + 236 * x) % 256);
	}

	/// <summary>
	/// Corners go top-left, top-right, bottom-left, bottom-right, and they are inclusive: the crop
	/// test's 1..3 by 2..4 gives a 3x3 result.
	/// </summary>
	static SelectionInfo Rectangle(int x1, int y1, int x2, int y2)
	{
		return new SelectionInfo("RectangleSelection", x1 + "," + y1 + "," + x2 + "," + y1 + "," + x1 + "," + y2 + "," + x2 + "," + y2, 0, 0, false);
	}

	[Fact]
	public void NegativeInvertsOnlyTheSelection()
	{
		NegativeImageCommand cmd = new NegativeImageCommand();
		cmd.SelectionInfo = Rectangle(1, 1, 2, 2);
		Bitmap b = Process(cmd, Make(4, 4, Colorful))[0];
		Color inside = b.GetPixel(1, 2), outside = b.GetPixel(3, 0);
		Assert.Equal(Color.FromArgb(255, 255 - 50, 255 - 80, 255 - 180), inside);
		Assert.Equal(Colorful(3, 0), outside);
	}

	[Fact]
	public void GreyscaleEqualisesChannels()
	{
		Bitmap b = Process(new GreyscaleImageCommand(), Make(3, 3, Colorful))[0];
		for (int y = 0; y < 3; y++)
			for (int x = 0; x < 3; x++)
			{
				Color c = b.GetPixel(x, y);
				Assert.True(c.R == c.G && c.G == c.B);
			}
		Color src = Colorful(2, 1);
		// The luma uses integer weights: Colorful(2,1) is (90,50,160), and (299·90 + 587·50 +
		// 114·160)/1000 = 74500/1000 = 74.
		Assert.Equal((299 * src.R + 587 * src.G + 114 * src.B) / 1000, b.GetPixel(2, 1).R);

		// A selection smaller than its blur still gives a mask; outside it nothing changes.
		GreyscaleImageCommand small = new GreyscaleImageCommand();
		small.SelectionInfo = new SelectionInfo("RectangleSelection", "1,1,2,1,1,2,2,2", 0, 16, false);
		Assert.Equal(Colorful(0, 0), Process(small, Make(4, 4, Colorful))[0].GetPixel(0, 0));
	}

	[Fact]
	public void HslWithoutSaturationGivesGrey()
	{
		AdjustHSLImageCommand cmd = new AdjustHSLImageCommand();
		cmd.S = -100;
		Color c = Process(cmd, Make(2, 2, (x, y) => Color.FromArgb(255, 200, 40, 90)))[0].GetPixel(1, 1);
		Assert.InRange(Math.Abs(c.R - c.G) + Math.Abs(c.G - c.B), 0, 2);
		Assert.InRange(c.R, 90, 100);
	}

	[Fact]
	public void ThumbnailFitsTheBoxOnTheBackground()
	{
		ThumbnailImageCommand cmd = new ThumbnailImageCommand();
		cmd.FixedHeight = true;
		cmd.Width = 8;
		cmd.Height = 8;
		cmd.Background = Color.Blue;
		// A 16x8 picture fitted into an 8x8 box becomes 8x4, so the top row shows the blue
		// background while the middle stays red.
		Bitmap b = Process(cmd, Make(16, 8, (x, y) => Color.Red))[0];
		Assert.Equal(new Size(8, 8), b.Size);
		Assert.Equal(Color.FromArgb(255, 0, 0, 255), b.GetPixel(4, 0));
		Assert.Equal(Color.FromArgb(255, 255, 0, 0), b.GetPixel(4, 4));
	}

	[Fact]
	public void BrightnessAndContrastMoveLevels()
	{
		AdjustBrightnessContrastImageCommand cmd = new AdjustBrightnessContrastImageCommand();
		cmd.Brightness = 20;
		cmd.Contrast = -100;
		// Contrast -100 flattens any colour to mid grey, whatever the brightness.
		Assert.Equal(Color.FromArgb(255, 128, 128, 128), Process(cmd, Make(1, 1, (x, y) => Color.FromArgb(255, 10, 120, 250)))[0].GetPixel(0, 0));
		cmd.Contrast = 0;
		// Brightness 20 adds 51, which is 20 % of 255, to each channel: 10 becomes 61, 120 becomes
		// 171, and 250 clamps at 255.
		Assert.Equal(Color.FromArgb(255, 61, 171, 255), Process(cmd, Make(1, 1, (x, y) => Color.FromArgb(255, 10, 120, 250)))[0].GetPixel(0, 0));
	}

	[Fact]
	public void ExposureFindsClippedPixels()
	{
		ExposureCounterData data = new ExposureCounterData(Make(3, 1, (x, y) => x == 0 ? Color.Black : x == 1 ? Color.White : Color.Gray));
		new ExposureCounter().Start(data);
		Assert.Equal(1, data.UnderexposedPixels);
		Assert.Equal(1, data.OverexposedPixels);
		// The overexposed white pixel is painted red in the marked copy held by data.Picture.
		Assert.Equal(Color.FromArgb(255, 255, 0, 0), data.Picture.Bitmap.GetPixel(1, 0));
	}

	[Fact]
	public void ResizeGivesTheSizeAsked()
	{
		ResizeImageCommand cmd = new ResizeImageCommand();
		cmd.Width = 7;
		cmd.Height = 3;
		Assert.Equal(new Size(7, 3), Process(cmd, Make(10, 10, Colorful))[0].Size);
	}

	[Fact]
	public void ResizeStoppedInEitherPassKeepsTheSource()
	{
		foreach (bool secondPass in new[] { false, true })
		{
			ResizeImageCommand cmd = new ResizeImageCommand();
			cmd.Width = 7;
			cmd.Height = 3;
			cmd.Filter = InterpolationFilter.Box;
			Bitmap b = Make(10, 10, Colorful);
			BitmapJobSingle job = cmd.CreateJob();
			int covered = 0;
			job.ShowProgress += (o, e) => covered = e.Covered;
			// the first pass counts the 10 source rows
			job.CheckStopEvent += () => !secondPass || covered >= 10;
			job.Run(ref b, cmd, new System.Drawing.Rectangle(0, 0, 10, 10));
			Assert.Equal(new Size(10, 10), b.Size);
			Assert.Equal(Colorful(3, 4), b.GetPixel(3, 4));
		}
	}

	[Fact]
	public void AddBordersNeedsBothSidesPositive()
	{
		ResizeImageCommand cmd = new ResizeImageCommand(true);
		cmd.Left = -20;
		cmd.Right = 5;
		// A negative Left with a positive Right adds no border at all, so the size stays 10x10.
		Assert.Equal(new Size(10, 10), Process(cmd, Make(10, 10, Colorful))[0].Size);
	}

	[Fact]
	public void CropBySelectionKeepsTheBox()
	{
		CropImageCommand cmd = new CropImageCommand(false);
		cmd.SelectionInfo = Rectangle(1, 2, 3, 4);
		Bitmap b = Process(cmd, Make(6, 6, Colorful))[0];
		Assert.Equal(new Size(3, 3), b.Size);
		Assert.Equal(Colorful(1, 2), b.GetPixel(0, 0));
	}

	[Fact]
	public void Rotate90SwapsTheSize()
	{
		RotateFlipImageCommand cmd = new RotateFlipImageCommand(ImagingShop.MainClass.Language, RotateFlipType.Rotate90FlipNone, true);
		Bitmap b = Process(cmd, Make(5, 3, Colorful))[0];
		Assert.Equal(new Size(3, 5), b.Size);
		// A clockwise quarter turn moves the old bottom-left pixel (0,2) to the new top-left.
		Assert.Equal(Colorful(0, 2), b.GetPixel(0, 0));
	}

	[Fact]
	public void LevelsAndCurvesMapKnownValues()
	{
		LevelsImageCommand levels = new LevelsImageCommand();
		levels.RgbIn2 = 127;
		Bitmap b = Process(levels, Make(1, 1, (x, y) => Color.FromArgb(255, 127, 0, 64)))[0];
		// An input white point of 127 stretches levels by about 2: 127 becomes 255, 64 becomes
		// 128, and 0 stays 0.
		Assert.Equal(Color.FromArgb(255, 255, 0, 128), b.GetPixel(0, 0));

		CurvesImageCommand curves = new CurvesImageCommand();
		curves.AptRgb = new Point[] {new Point(0, 255), new Point(255, 0)};
		b = Process(curves, Make(1, 1, (x, y) => Color.FromArgb(255, 0, 255, 255)))[0];
		// Two points from (0,255) to (255,0) make an inverting curve.
		Assert.Equal(Color.FromArgb(255, 255, 0, 0), b.GetPixel(0, 0));
	}

	[Fact]
	public void SplitThenCombineGivesTheImageBack()
	{
		Bitmap src = Make(4, 3, Colorful);
		// The source is cloned, so the original stays available for the pixel-by-pixel comparison.
		Bitmap[] channels = Process(new SplitChannelImageCommand(ColorSpace.RGB), (Bitmap)src.Clone());
		Assert.Equal(3, channels.Length);
		Bitmap b = Process(new CombineChannelImageCommand(ColorSpace.RGB), channels)[0];
		for (int y = 0; y < 3; y++)
			for (int x = 0; x < 4; x++)
				Assert.Equal(src.GetPixel(x, y), b.GetPixel(x, y));

		// Black has no cyan: its cyan channel in colour stays white.
		SplitChannelImageCommand cmyk = new SplitChannelImageCommand(ColorSpace.CMYK);
		cmyk.Color = true;
		channels = Process(cmyk, Make(1, 1, (x, y) => Color.FromArgb(255, 0, 0, 0)));
		Assert.Equal(Color.FromArgb(255, 255, 255, 255), channels[0].GetPixel(0, 0));
	}

	[Theory]
	[InlineData(QuantizationMethod.Octree)]
	[InlineData(QuantizationMethod.MedianCut)]
	public void QuantizeLeavesAtMostNColours(QuantizationMethod method)
	{
		IndexedImageCommand cmd = new IndexedImageCommand();
		cmd.Colors = 4;
		cmd.Quantization = method;
		cmd.Dithering = DitheringMethod.NearestNeighbor;
		cmd.PaletteMode = PaletteDetermination.Determine;
		Bitmap b = Process(cmd, Make(16, 16, (x, y) => Color.FromArgb(255, x * 16, y * 16, (x * y) % 256)))[0];
		HashSet<Color> colours = new HashSet<Color>();
		for (int y = 0; y < 16; y++)
			for (int x = 0; x < 16; x++)
				colours.Add(b.GetPixel(x, y));
		// The range allows between 2 and 4 distinct colours: the colour count is an upper bound,
		// and the quantiser may merge colours.
		Assert.InRange(colours.Count, 2, 4);
	}

	[Fact]
	public void ColourOrderedDitheringSavesItsColours()
	{
		// as PictureIOService saves an indexed file
		IndexedImageCommand cmd = new IndexedImageCommand();
		cmd.Dithering = DitheringMethod.Ordered2x2;
		cmd.DitheringColor = true;
		cmd.SaveOutput = true;
		cmd.OutputPath = Path.Combine(Path.GetTempPath(), "CommandsTests.dither.png");
		cmd.OutputFormat = System.Drawing.Imaging.ImageFormat.Png;
		cmd.Resolution = new SizeF(96, 96);
		Bitmap b = Make(2, 2, (x, y) => x == 0 ? Color.White : Color.Red);
		cmd.CreateJob().Run(ref b, cmd, System.Drawing.Rectangle.Empty);
		using (Bitmap saved = new Bitmap(cmd.OutputPath))
		{
			// Reading back the saved PNG shows the pure white and red of the source came through
			// the colour dithering unchanged.
			Assert.Equal(Color.White.ToArgb(), saved.GetPixel(0, 1).ToArgb());
			Assert.Equal(Color.Red.ToArgb(), saved.GetPixel(1, 0).ToArgb());
		}
	}

	[Theory]
	[InlineData(DitheringMethod.Ordered2x2)]
	[InlineData(DitheringMethod.NearestNeighbor)]
	[InlineData(DitheringMethod.Random)]
	[InlineData(DitheringMethod.FloydSteinberg)]
	public void StoppedIndexedPreviewLeavesTheBitmapUnlocked(DitheringMethod method)
	{
		IndexedImageCommand cmd = new IndexedImageCommand();
		cmd.Dithering = method;
		cmd.PaletteMode = PaletteDetermination.Custom;
		cmd.Palette = new[] { Color.Black, Color.White };
		BitmapJobSingle job = cmd.CreateJob();
		job.CheckStopEvent += () => true;
		Bitmap b = Make(4, 4, Colorful);
		job.Run(ref b, cmd, System.Drawing.Rectangle.Empty);
		// GDI+ LockBits throws on a bitmap that is already locked, so this lock and unlock pair
		// passes only if the stopped job released its lock.
		b.UnlockBits(b.LockBits(new System.Drawing.Rectangle(0, 0, 4, 4), System.Drawing.Imaging.ImageLockMode.ReadOnly, b.PixelFormat));
	}

	[Fact]
	public void ScriptSavedAndLoadedRunsTheSameSteps()
	{
		AdjustRGBImageCommand rgb = new AdjustRGBImageCommand();
		rgb.R = 20;
		ScriptCommand script = new ScriptCommand(new ICommand[] {new NegativeImageCommand(), rgb});
		script.Name = "Test";
		script.Category = "Tests";
		string path = Path.Combine(Path.GetTempPath(), "CommandsTests.script.xml");
		script.Save(path);

		ScriptCommand loaded = new ScriptCommand();
		loaded.Load(path);
		File.Delete(path);
		Assert.Equal("Tests", loaded.Category);
		Assert.Equal(2, loaded.Commands.Length);

		Bitmap b = Process(loaded, Make(2, 2, (x, y) => Color.FromArgb(255, 100, 50, 0)))[0];
		// Order matters here: the negative turns (100,50,0) into (155,205,255), and R+20 then
		// gives 175; the other order would give 135.
		Assert.Equal(Color.FromArgb(255, 175, 205, 255), b.GetPixel(1, 1));
	}

	[Fact]
	public void PreviewDialogShowsTheCommandsResult()
	{
		AdjustGammaImageCommandControl gamma = new AdjustGammaImageCommandControl(new AdjustGammaImageCommand());
		Pictures.Picture picture = new Pictures.Picture();
		picture.Bitmap = Make(4, 4, (x, y) => Color.FromArgb(255, 64, 64, 64));
		ImagingShop.Dialogs.PreviewDialog dlg = new ImagingShop.Dialogs.PreviewDialog(new Pictures.Picture[] {picture}, new string[] {"x"}, gamma);
		// the dialog opens at the last used gamma (Presets.xml beside the program, shared by every run); the user sets 2
		((WelmeRa.Controls.TrackBoxText)gamma.Controls[0].Controls[0]).Value = 2;
		dlg.Show();
		// The preview result arrives after Show returns, so messages are pumped for up to ten
		// seconds until PictureOutput has a bitmap.
		for (DateTime end = DateTime.Now.AddSeconds(10); DateTime.Now < end && dlg.PictureOutput.Bitmap == null; System.Threading.Thread.Sleep(50))
			System.Windows.Forms.Application.DoEvents();
		Assert.Equal(128, dlg.PictureOutput.Bitmap.GetPixel(3, 3).R);
		dlg.Close();
	}

	[Fact]
	public void HistogramCountsLevels()
	{
		HistogramCounterData data = new HistogramCounterData(Make(2, 2, (x, y) => x == 0 ? Color.Black : Color.FromArgb(255, 200, 0, 0)), 1);
		new HistogramCounter().Start(data);
		Assert.Equal(4, data.Pixels);
		Assert.Equal(2, data.Histogram[(int)HistogramType.Red, 200]);
		// The left column is black and the right is (200,0,0), so each of the two red levels holds
		// two of the four pixels.
		Assert.Equal(2, data.Histogram[(int)HistogramType.Red, 0]);
	}
}
