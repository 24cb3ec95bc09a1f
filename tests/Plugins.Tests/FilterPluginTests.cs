/*
 * Runs each filter plug-in on small grey test pictures whose values make the expected output easy
 * to work out, then checks pixels at and around the feature the filter acts on. Make fills every
 * channel with one value per pixel. Run drives a command through clone, job and Run, and R reads
 * back the red channel. The last progress message a job reports lands in the static message field,
 * which the Pixelate test checks. The final test loads the built plug-in folder through
 * PluginService and checks names, icons, commands and their order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using CommandInterface;
using ImagingShop.Services;
using Languages;
using Xunit;

// Each job is run as the host runs it: the plug-in's CreateCommand, a clone of
// the command, its CreateJob, and Run on a copy of the picture with the selection's bounding box.
public class FilterPluginTests
{
	/// <summary>
	/// Holds the last ShowProgress message of the most recent Run. Being static, it keeps its value
	/// across tests until another job overwrites it.
	/// </summary>
	static string message;

	/// <summary>
	/// Makes an opaque grey picture: the function's value v goes into red, green and blue alike.
	/// </summary>
	static Bitmap Make(int w, int h, Func<int, int, int> red)
	{
		Bitmap b = new Bitmap(w, h);
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
			{
				int v = red(x, y);
				b.SetPixel(x, y, Color.FromArgb(255, v, v, v));
			}
		return b;
	}

	/// <summary>
	/// Setup changes the new command before it is cloned, so the job sees those settings through
	/// the clone. The source is cloned as well, which leaves the caller's bitmap unchanged. The job
	/// gets bmp by ref, so the result is whatever bmp holds after Run. An empty box means the whole
	/// picture.
	/// </summary>
	static Bitmap Run<T>(PluginBase plugin, Bitmap src, Action<T> setup, Rectangle box, Language language = null) where T : ImageCommandSingle
	{
		T cmd = (T)plugin.CreateCommand(language ?? new Language());
		if (setup != null) setup(cmd);
		ImageCommandSingle clone = (ImageCommandSingle)cmd.Clone();
		BitmapJobSingle job = clone.CreateJob();
		job.ShowProgress += (o, e) => message = e.Message;
		Bitmap bmp = (Bitmap)src.Clone();
		job.Run(ref bmp, clone, box == Rectangle.Empty ? new Rectangle(0, 0, bmp.Width, bmp.Height) : box);
		return bmp;
	}

	/// <summary>
	/// Runs on the whole picture with a default language.
	/// </summary>
	static Bitmap Run<T>(PluginBase plugin, Bitmap src, Action<T> setup = null) where T : ImageCommandSingle
	{
		return Run(plugin, src, setup, Rectangle.Empty);
	}

	static int R(Bitmap b, int x, int y) { return b.GetPixel(x, y).R; }

	[Fact]
	public void BokehSpreadsABrightPixelIntoADisc()
	{
		// A single 255 pixel at the centre with radius 3: its direct neighbours turn bright, while
		// the corner, far outside the radius, stays 0.
		Bitmap r = Run<Bokeh.BokehCommand>(new Bokeh.Bokeh(), Make(15, 15, (x, y) => x == 7 && y == 7 ? 255 : 0), c => c.Radius = 3);
		Assert.True(R(r, 8, 7) > 200 && R(r, 7, 6) > 200);
		Assert.Equal(0, R(r, 0, 0));
	}

	[Fact]
	public void CustomFilterAppliesItsKernelAndDivisor()
	{
		// The left half is 0 and the right half 180. The 3x3 block of ones with divisor 9 averages
		// each neighbourhood. At x=4 one column of three is 180, so 540/9 = 60; at x=5 two columns
		// are, so 1080/9 = 120.
		Bitmap r = Run<CustomFilter.CustomFilterCommand>(new CustomFilter.CustomFilter(), Make(10, 6, (x, y) => x < 5 ? 0 : 180), c =>
		{
			int[,] k = new int[5, 5];
			for (int i = 1; i < 4; i++) for (int j = 1; j < 4; j++) k[i, j] = 1;
			c.Kernel = k;
			c.Divisor = 9;
		});
		Assert.InRange(R(r, 4, 3), 59, 60);
		Assert.InRange(R(r, 5, 3), 119, 120);
		Assert.Equal(0, R(r, 1, 3));
	}

	[Fact]
	public void DeinterlaceBlendsEachRowWithItsNeighbours()
	{
		// Rows alternate 200 and 0, so blending each row with its neighbours gives 100 on every
		// row, the first and last included.
		Bitmap r = Run<Deinterlace.DeinterlaceCommand>(new Deinterlace.Deinterlace(), Make(6, 7, (x, y) => y % 2 == 0 ? 200 : 0));
		for (int y = 0; y < 7; y++)
			Assert.Equal(100, R(r, 3, y));

		// A box from row 1 is blended from its own top row; row 0, outside it, stays.
		r = Run<Deinterlace.DeinterlaceCommand>(new Deinterlace.Deinterlace(), Make(6, 7, (x, y) => y % 2 == 0 ? 200 : 0), null, new Rectangle(0, 1, 6, 6));
		Assert.Equal(200, R(r, 3, 0));
		Assert.Equal(100, R(r, 3, 1));
	}

	[Fact]
	public void EdgePreservingBlurSmoothsNoiseButKeepsTheEdge()
	{
		Bitmap r = Run<EdgePreservingBlur.EdgePreservingBlurCommand>(new EdgePreservingBlur.EdgePreservingBlur(),
			Make(12, 12, (x, y) => x == 2 && y == 6 ? 60 : x < 6 ? 0 : 200), c => { c.Radius = 2; c.Treshold = 100; });
		Assert.Equal(0, R(r, 5, 6));
		Assert.Equal(200, R(r, 6, 6));
		Assert.InRange(R(r, 2, 6), 1, 40);

		// A radius larger than the image.
		r = Run<EdgePreservingBlur.EdgePreservingBlurCommand>(new EdgePreservingBlur.EdgePreservingBlur(),
			Make(3, 3, (x, y) => 90), c => { c.Radius = 5; c.Treshold = 100; });
		// Every pixel of the flat picture is 90, so a window that reaches past every border must
		// still give 90.
		Assert.Equal(90, R(r, 1, 1));
	}

	[Fact]
	public void ErodeTakesTheMinimumOf3x3()
	{
		// One 10 pixel at (3,3) among 250s: every pixel whose 3x3 block reaches it drops to 10,
		// while (5,3), two columns away, keeps 250.
		Bitmap r = Run<Erode.ErodeCommand>(new Erode.Erode(), Make(7, 7, (x, y) => x == 3 && y == 3 ? 10 : 250));
		Assert.Equal(10, R(r, 2, 2));
		Assert.Equal(10, R(r, 4, 3));
		Assert.Equal(250, R(r, 5, 3));
		Assert.Equal(250, R(r, 1, 1));
	}

	[Fact]
	public void DilateTakesTheMaximumOf3x3()
	{
		// The mirror case: the single 250 spreads over its 3x3 block, and everything else stays
		// 10.
		Bitmap r = Run<Dilate.DilateCommand>(new Dilate.Dilate(), Make(7, 7, (x, y) => x == 3 && y == 3 ? 250 : 10));
		Assert.Equal(250, R(r, 4, 4));
		Assert.Equal(250, R(r, 3, 2));
		Assert.Equal(10, R(r, 5, 3));
	}

	[Fact]
	public void InterlaceTakesEvenRowsFromTheFirstAndOddRowsFromTheSecond()
	{
		PluginBase plugin = new Demo.Interlace();
		// A multi-input command takes an array of pictures and hands back a new bitmap through
		// ref, so output starts as null.
		ImageCommandMultiInput cmd = (ImageCommandMultiInput)((ImageCommandMultiInput)plugin.CreateCommand(new Language())).Clone();
		Bitmap[] input = { Make(6, 6, (x, y) => 200), Make(6, 6, (x, y) => 40) };
		Bitmap output = null;
		cmd.CreateJob().Run(input, ref output, cmd);
		Assert.Equal(new Size(6, 6), output.Size);
		for (int y = 0; y < 6; y++)
			Assert.Equal(y % 2 == 0 ? 200 : 40, R(output, 2, y));
	}

	[Fact]
	public void GaussianBlurSoftensAStepEdge()
	{
		// A 0/200 step: the two pixels beside the edge move toward each other and still sum to
		// about 200, while pixels far from the edge barely change.
		Bitmap r = Run<GaussianBlur.GaussianBlurCommand>(new GaussianBlur.GaussianBlur(), Make(12, 6, (x, y) => x < 6 ? 0 : 200));
		Assert.InRange(R(r, 5, 3), 20, 99);
		Assert.InRange(R(r, 6, 3), 101, 180);
		Assert.InRange(R(r, 5, 3) + R(r, 6, 3), 197, 201);
		Assert.True(R(r, 0, 3) < 5 && R(r, 11, 3) > 195);
	}

	[Fact]
	public void GrainAddsGreyNoiseWithinTheAmount()
	{
		// Amount 20 on a flat 127: every pixel stays within 107..146 and R, G and B stay equal.
		// More than five different values show that this is noise rather than a uniform shift.
		Bitmap r = Run<Grain.GrainCommand>(new Grain.Grain(), Make(16, 16, (x, y) => 127), c => { c.Amount = 20; c.Size = 1; });
		HashSet<int> seen = new HashSet<int>();
		for (int y = 0; y < 16; y++)
			for (int x = 0; x < 16; x++)
			{
				Color p = r.GetPixel(x, y);
				Assert.InRange(p.R, 107, 146);
				Assert.True(p.R == p.G && p.G == p.B);
				seen.Add(p.R);
			}
		Assert.True(seen.Count > 5);
	}

	[Fact]
	public void LensCorrectionPullsTheImageOutwardFromTheCentre()
	{
		// A ramp rising by 6 per column: the centre pixel (20,20) keeps 120, while (30,20) shows
		// column 29's value, 174, as the picture is pulled outward.
		Bitmap r = Run<LensCorrection.LensCorrectionCommand>(new LensCorrection.LensCorrection(), Make(41, 41, (x, y) => x * 6),
			c => { c.Amount = 100; c.HighQuality = false; });
		Assert.Equal(120, R(r, 20, 20));
		Assert.Equal(29 * 6, R(r, 30, 20));
	}

	[Fact]
	public void PixelateAveragesBlocksAndTranslatesItsMessage()
	{
		Language lang = new Language();
		// A language pack read from a stream that holds only the Pixelate job's progress text.
		lang.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(
			"<Language code=\"xx\" name=\"X\"><Group name=\"PixelateJob\"><Eq from=\"Pixelating...\" to=\"Verpixeln\"/></Group></Language>")));
		// In 4x4 blocks of x*10+y, the left block's mean is 15 + 1.5 = 16.5 and gives 16; the
		// right block's is 55 + 1.5 = 56.5 and gives 56.
		Bitmap r = Run<Pixelate.PixelateCommand>(new Pixelate.Pixelate(), Make(8, 8, (x, y) => x * 10 + y),
			c => { c.Width = 4; c.Height = 4; }, Rectangle.Empty, lang);
		for (int y = 0; y < 4; y++)
			for (int x = 0; x < 4; x++)
			{
				Assert.Equal(16, R(r, x, y));
				Assert.Equal(56, R(r, x + 4, y));
			}
		// The job reported its progress text translated through the language passed to
		// CreateCommand.
		Assert.Equal("Verpixeln", message);
	}

	[Fact]
	public void PosterizeRoundsDownOnlyInsideTheSelection()
	{
		// The box covers x 2..5 and y 3..4. Inside it 200 becomes 189, while (6,4) and (2,5), just
		// outside, keep 200.
		Bitmap r = Run<Posterize.PosterizeCommand>(new Posterize.Posterize(), Make(8, 8, (x, y) => 200), null, new Rectangle(2, 3, 4, 2));
		Assert.Equal(189, R(r, 2, 3));
		Assert.Equal(189, R(r, 5, 4));
		Assert.Equal(200, R(r, 0, 0));
		Assert.Equal(200, R(r, 6, 4));
		Assert.Equal(200, R(r, 2, 5));
	}

	[Fact]
	public void SharpenAppliesItsKernelOnAStepEdge()
	{
		// On a 60/100 step, flat areas keep their value, while the pixels beside the edge
		// overshoot by the 40 step: 60 - 40 = 20 and 100 + 40 = 140.
		Bitmap r = Run<Sharpen.SharpenCommand>(new Sharpen.Sharpen(), Make(10, 6, (x, y) => x < 5 ? 60 : 100));
		Assert.Equal(60, R(r, 3, 3));
		Assert.Equal(20, R(r, 4, 3));
		Assert.Equal(140, R(r, 5, 3));
		Assert.Equal(100, R(r, 6, 3));
	}

	[Fact]
	public void UnsharpMaskRaisesContrastAtAnEdge()
	{
		// With amount 100, radius 3 and threshold 0, the two sides of the 60/100 edge are pushed
		// apart past 55 and 105, while pixels far from the edge stay within 2.
		Bitmap r = Run<UnsharpMask.UnsharpMaskCommand>(new UnsharpMask.UnsharpMask(), Make(12, 6, (x, y) => x < 6 ? 60 : 100),
			c => { c.Amount = 100; c.Radius = 3; c.Treshold = 0; });
		Assert.True(R(r, 5, 3) < 55);
		Assert.True(R(r, 6, 3) > 105);
		Assert.InRange(R(r, 0, 3), 58, 62);
		Assert.InRange(R(r, 11, 3), 98, 102);

		// a pixel outside the box keeps its alpha
		Bitmap src = Make(12, 6, (x, y) => x < 6 ? 60 : 100);
		src.SetPixel(0, 5, Color.Transparent);
		// The box covers rows 0..2 only, so the transparent pixel in row 5 must come through
		// untouched.
		r = Run<UnsharpMask.UnsharpMaskCommand>(new UnsharpMask.UnsharpMask(), src, c => c.Amount = 100, new Rectangle(0, 0, 12, 3));
		Assert.Equal(0, r.GetPixel(0, 5).A);
	}

	[Fact]
	public void EveryInstalledPluginLoadsThroughThePluginServiceWithItsIcon()
	{
		// Plug-ins are read from bin/Plugins, three levels up from the test's base folder.
		new PluginService().LoadPlugins(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin", "Plugins"));
		List<string> names = new List<string>();
		foreach (Plugin plugin in PluginService.Plugins)
		{
			Assert.NotNull(plugin.Instance.Icon);
			Assert.NotNull(plugin.Instance.CreateCommand(new Language()));
			names.Add(plugin.Instance.Name);
		}
		foreach (string name in new[] { "Bokeh", "Erode", "Dilate", "Gaussian Blur", "Grain", "Sharpen" })
			Assert.Contains(name, names);
		// At least 14 plug-ins are expected, with the six named ones among them.
		Assert.True(names.Count >= 14);
		// the Filter menu lists them by name
		for (int i = 1; i < names.Count; i++)
			Assert.True(string.Compare(names[i - 1], names[i]) <= 0);
	}
}
