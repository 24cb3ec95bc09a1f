/*
 * Exercises image plug-ins end to end on small synthetic bitmaps whose expected output can be
 * worked out by hand. Make and Grey build the inputs, and Run drives a single-input job through
 * the host's sequence. Each fact then checks a property the filter must keep, such as blur
 * averages, size changes or pixel displacement. The last two facts drive the settings controls
 * through preset, update, value-changed and randomize calls, and count the ValueChanged events.
 */
using System;
using System.Drawing;
using CommandInterface;
using Languages;
using Xunit;

// Each job is run as the host runs it: the plug-in's CreateCommand, a clone of
// the command (the preview runs on a clone), its CreateJob, and Run on a copy of the picture with
// the selection's bounding box (the whole picture here).
public class MorePluginTests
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
	/// The callback is invoked three times per pixel, once per channel, so it must return the same
	/// value for the same coordinates.
	/// </summary>
	static Bitmap Grey(int w, int h, Func<int, int, int> v)
	{
		return Make(w, h, (x, y) => Color.FromArgb(v(x, y), v(x, y), v(x, y)));
	}

	/// <summary>
	/// The optional join hook sees the job before Run. The source is cloned, so a caller may reuse
	/// it across calls, as the Fractal loop does.
	/// </summary>
	static Bitmap Run<T>(PluginBase plugin, Bitmap src, Action<T> setup, Action<BitmapJobSingle> join = null) where T : ImageCommandSingle
	{
		T cmd = (T)plugin.CreateCommand(new Language());
		setup(cmd);
		ImageCommandSingle clone = (ImageCommandSingle)cmd.Clone();
		BitmapJobSingle job = clone.CreateJob();
		if (join != null) join(job);
		Bitmap bmp = (Bitmap)src.Clone();
		// The bitmap is passed by ref because a job may hand back a different bitmap; the Fractal
		// job returns one of a new size.
		job.Run(ref bmp, clone, new Rectangle(0, 0, bmp.Width, bmp.Height));
		return bmp;
	}

	static int R(Bitmap b, int x, int y) { return b.GetPixel(x, y).R; }

	[Fact]
	public void AnaglyphTakesRedFromTheLeftAndGreenBlueFromTheRightImage()
	{
		// In type 2 the output takes red 200 from the left image and green 100 and blue 150 from
		// the right one.
		AnaglyphCmd(2, Color.FromArgb(200, 30, 40), Color.FromArgb(10, 100, 150), Color.FromArgb(200, 100, 150));
		// grey mode: red is the left image's luma, green and blue the right image's
		AnaglyphCmd(1, Color.FromArgb(200, 0, 0), Color.FromArgb(0, 0, 200), Color.FromArgb(59, 22, 22));
	}

	static void AnaglyphCmd(ushort type, Color left, Color right, Color expected)
	{
		Anaglyph.AnaglyphCommand cmd = (Anaglyph.AnaglyphCommand)new Anaglyph.Anaglyph().CreateCommand(new Language());
		cmd.Type = type;
		ImageCommandMultiInput clone = (ImageCommandMultiInput)cmd.Clone();
		// The right image is half the size of the left one, yet the output must match the left's
		// 8x6. Pixel (4,3) is read from its middle.
		Bitmap[] input = { Make(8, 6, (x, y) => left), Make(4, 3, (x, y) => right) };
		Bitmap output = null;
		clone.CreateJob().Run(input, ref output, clone);
		Assert.Equal(new Size(8, 6), output.Size);
		Color c = output.GetPixel(4, 3);
		Assert.Equal(expected.ToArgb(), c.ToArgb());
	}

	[Fact]
	public void AverageBlursAStepEdge()
	{
		// With radius 1 the 3x3 box at x=3 spans x=2..4, so it averages 0, 0 and 255 to 85. At x=4
		// it averages 0, 255 and 255 to 170. Columns 0 and 7 lie away from the edge and keep 0 and
		// 255.
		Bitmap r = Run<Average.AverageCommand>(new Average.Sharpen(), Grey(8, 4, (x, y) => x < 4 ? 0 : 255), c => { c.Radius = 1; c.Iterations = 1; });
		Assert.Equal(85, R(r, 3, 2));
		Assert.Equal(170, R(r, 4, 2));
		Assert.Equal(0, R(r, 0, 1));
		Assert.Equal(255, R(r, 7, 1));
	}

	[Fact]
	public void FractalDoublesTheSizePerZoomStepAndKeepsTheColour()
	{
		Bitmap src = Make(16, 12, (x, y) => Color.FromArgb(120, 60, 200));
		for (ushort zoom = 0; zoom < 2; zoom++)
		{
			Bitmap r = Run<Fractal.FractalCommand>(new Fractal.Fractal(), src, c => { c.Zoom = zoom; c.Quality = Fractal.FractalCommand.QUALITY_LOW; });
			// Zoom 0 doubles 16x12 to 32x24, and zoom 1 quadruples it to 64x48.
			Assert.Equal(new Size(16 << (zoom + 1), 12 << (zoom + 1)), r.Size);
			Color c0 = r.GetPixel(r.Width / 2, r.Height / 2);
			Assert.InRange(c0.R, 117, 123);
			Assert.InRange(c0.G, 57, 63);
			Assert.InRange(c0.B, 197, 203);
		}
	}

	[Fact]
	public void JitterMovesPixelsNoFurtherThanTheOffset()
	{
		// R encodes x*6 and G encodes y*6, so R/6 and G/6 recover the coordinates a pixel came
		// from. The largest value, 39*6=234, still fits in a byte.
		Bitmap r = Run<Jitter.JitterCommand>(new Jitter.Jitter(), Make(40, 40, (x, y) => Color.FromArgb(x * 6, y * 6, 0)), c => c.Offset = 3);
		int moved = 0;
		// The 3-pixel border is skipped, so a shift of up to 3 is never clamped at an edge. That
		// leaves 34*34=1156 pixels, of which more than 100 must move.
		for (int y = 3; y < 37; y++)
			for (int x = 3; x < 37; x++)
			{
				Color c = r.GetPixel(x, y);
				Assert.InRange(c.R / 6 - x, -3, 3);
				Assert.InRange(c.G / 6 - y, -3, 3);
				if (c.R / 6 != x || c.G / 6 != y) moved++;
			}
		Assert.True(moved > 100);
	}

	[Fact]
	public void MotionBlurSmearsAlongTheAngle()
	{
		// A lone 250 dot in the centre shows the direction of the smear.
		Bitmap src = Grey(21, 21, (x, y) => x == 10 && y == 10 ? 250 : 0);
		Bitmap h = Run<MotionBlur.MotionBlurCommand>(new MotionBlur.MotionBlur(), src, c => { c.Type = 0; c.Angle = 0; c.Radius = 3; c.OneWay = false; });
		Assert.True(R(h, 12, 10) > 0 && R(h, 8, 10) > 0);
		Assert.Equal(0, R(h, 10, 12));
		Bitmap v = Run<MotionBlur.MotionBlurCommand>(new MotionBlur.MotionBlur(), src, c => { c.Type = 0; c.Angle = Math.PI / 2; c.Radius = 3; c.OneWay = false; });
		Assert.True(R(v, 10, 12) > 0 && R(v, 10, 8) > 0);
		Assert.Equal(0, R(v, 12, 10));
	}

	[Fact]
	public void MedianRemovesALoneOutlierPixel()
	{
		// A 3x3 median of eight 100s and one 255 is 100, so every pixel, the borders included,
		// must read 100.
		Bitmap r = Run<PluginPrototype.MedianCommand>(new PluginPrototype.Median(), Grey(10, 10, (x, y) => x == 5 && y == 5 ? 255 : 100), c => c.Size = 3);
		for (int y = 0; y < 10; y++)
			for (int x = 0; x < 10; x++)
				Assert.Equal(100, R(r, x, y));
	}

	[Fact]
	public void WatermarkDrawsItsTextWithItsAlpha()
	{
		Bitmap r = Run<Watermark.WatermarkCommand>(new Watermark.Watermark(), Grey(120, 40, (x, y) => 0), c =>
		{
			c.StrText = "WM"; c.FontColor = Color.White; c.Alpha = 50; c.AntiAlias = false; c.FontSize = 20;
		});
		int max = 0, drawn = 0;
		for (int y = 0; y < 40; y++)
			for (int x = 0; x < 120; x++)
			{
				max = Math.Max(max, R(r, x, y));
				if (R(r, x, y) > 0) drawn++;
			}
		// White text over black with alpha 50 and no antialiasing must stay well below full white.
		// Corner (2,2) must stay outside the glyphs.
		Assert.InRange(max, 120, 135);
		Assert.True(drawn > 30);
		Assert.Equal(0, R(r, 2, 2));
	}

	// The preview dialog's preset list (SetPreset, UpdateView, PerformValueChanged) must leave the
	// command holding the preset.
	[Fact]
	public void SettingsControlsKeepAPresetChosenInThePreviewDialog()
	{
		Preset(new Anaglyph.Anaglyph(), "type", "3");
		Preset(new Average.Sharpen(), "radius", "9");
		Preset(new Jitter.Jitter(), "offset", "7");
		Preset(new PluginPrototype.Median(), "size", "5");
	}

	static void Preset(PluginBase plugin, string name, string value)
	{
		ImageCommand cmd = plugin.CreateCommand(new Language());
		IImageCommandControl ctrl = null;
		Assert.True(cmd.CreateControl(ref ctrl));
		int changes = 0;
		((IImageCommandControlValues)ctrl).ValueChanged += (o, e) => changes++;
		// A single PerformValueChanged after SetPreset and UpdateView must raise exactly one
		// ValueChanged.
		cmd.SetPreset(new Preset(new[] { name }, new[] { value }));
		ctrl.UpdateView();
		((IImageCommandControlValues)ctrl).PerformValueChanged();
		Assert.Equal(1, changes);
		Assert.Equal(value, cmd.CurrentPreset.Values[Array.IndexOf(cmd.CurrentPreset.Names, name)]);
		// the Randomize button hands the new values on once
		((IImageCommandControlValues)ctrl).RandomizeParams();
		Assert.Equal(2, changes);
	}

	[Fact]
	public void WatermarkControlLoadsTheCommandAndWritesChangesBack()
	{
		Watermark.WatermarkCommand cmd = (Watermark.WatermarkCommand)new Watermark.Watermark().CreateCommand(new Language());
		cmd.FontStyle = FontStyle.Bold;
		IImageCommandControl ctrl = null;
		Assert.True(cmd.CreateControl(ref ctrl));
		int changes = 0;
		((IImageCommandControlValues)ctrl).ValueChanged += (o, e) => changes++;
		ctrl.UpdateView();
		// Loading the view from the command must not raise ValueChanged or overwrite FontStyle.
		Assert.Equal(0, changes);
		Assert.Equal(FontStyle.Bold, cmd.FontStyle);
		((IImageCommandControlValues)ctrl).RandomizeParams();
		Assert.Equal(1, changes);
		Assert.Equal(FontStyle.Bold, cmd.FontStyle);
		// The expected name comes from a Font object, not a literal, because the system may
		// substitute the family.
		Assert.Equal(new Font("Times New Roman", 10).Name, cmd.FontFamily);
	}
}
