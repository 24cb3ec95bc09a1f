/*
 * Checks that a flip and a custom 30-degree rotation, saved to an XML script and loaded back, give
 * the same pixels as the two commands run one after the other. Each command is cloned before
 * saving, and the temporary script file is deleted once it has been loaded.
 */
using System.Drawing;
using System.IO;
using CommandInterface;
using CommandInterface.Commands;
using ImagingShop;
using ImagingShop.Commands;
using Xunit;

// A recorded flip and a custom rotation replay from a saved script as they ran.
public class ScriptRotateFlipTests
{
	static Bitmap Run(ICommand cmd, Bitmap b)
	{
		// With no bitmap given, a 5 x 3 test image is built in which every pixel differs (red
		// 50*x, green 100*y, blue only at (0,0)), so any flip or turn shows; pixel (4,2), for
		// example, is (200,200,0).
		if (b == null)
		{
			b = new Bitmap(5, 3);
			for (int y = 0; y < 3; y++)
				for (int x = 0; x < 5; x++)
					b.SetPixel(x, y, Color.FromArgb(255, 50 * x, 100 * y, x == 0 && y == 0 ? 255 : 0));
		}
		ImageProcessorData data = new ImageProcessorData(cmd, new Bitmap[] {b});
		ImageProcessor processor = new ImageProcessor();
		processor.Start(data);
		// The result is read back from the data's bitmap array, not from the bitmap passed in.
		return data.Bitmaps[0];
	}

	[Fact]
	public void ScriptReplaysFlipAndCustomRotation()
	{
		RotateFlipImageCommand flip = new RotateFlipImageCommand(MainClass.Language, RotateFlipType.Rotate180FlipX, true);
		RotateFlipImageCommand rotate = new RotateFlipImageCommand(MainClass.Language, true);
		rotate.Angle = 30;
		string path = Path.Combine(Path.GetTempPath(), "ScriptRotateFlipTests.script.xml");
		new ScriptCommand(new ICommand[] {(ICommand)flip.Clone(), (ICommand)rotate.Clone()}).Save(path);
		ScriptCommand loaded = new ScriptCommand();
		loaded.Load(path);
		File.Delete(path);

		Bitmap expected = Run(rotate, Run(flip, null));
		Bitmap actual = Run(loaded, null);
		// Sizes are compared first so that the pixel loop stays inside both images.
		Assert.Equal(expected.Size, actual.Size);
		for (int y = 0; y < expected.Height; y++)
			for (int x = 0; x < expected.Width; x++)
				Assert.Equal(expected.GetPixel(x, y), actual.GetPixel(x, y));
	}
}
