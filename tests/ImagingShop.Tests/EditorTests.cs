/*
 * Writes small pictures in several formats under a fresh temporary root and opens each in an
 * ImageTab that has no window. It checks loading, saving, zoom, cloning, clipboard copy, plugins
 * on a selection, repeat with undo and redo, the perspective tool and folder navigation. Private
 * reaches the tab's image box and its SelectTool method through reflection. The helper named File
 * hides System.IO.File inside the class, so the framework class is written out in full where bytes
 * are read and written.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CommandInterface;
using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Services;
using ViewerControls;
using Xunit;

// The jobs of an image tab as ImageTab runs them (load, commands through the undo
// history and ImageProcessor, selections, tools, clipboard, navigation, saving).
public class EditorTests
{
	static readonly string Root = Path.Combine(Path.GetTempPath(), "edt" + Guid.NewGuid().ToString("N"));

	static string File(string name, int w, int h, Func<int, int, Color> color, ImageFormat format)
	{
		string path = Path.Combine(Root, name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (Bitmap b = new Bitmap(w, h))
		{
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					b.SetPixel(x, y, color(x, y));
			b.Save(path, format);
		}
		return path;
	}

	static ImageTab Open(string path)
	{
		ImageTab tab = new ImageTab();
		Assert.True(tab.LoadImage(path));
		return tab;
	}

	static object Private(object obj, string name, params object[] args)
	{
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
		// A field is read only when there are no arguments and a field by that name exists, and
		// anything else is invoked as a method.
		if (args.Length == 0 && obj.GetType().GetField(name, flags) != null)
			return obj.GetType().GetField(name, flags).GetValue(obj);
		return obj.GetType().GetMethod(name, flags).Invoke(obj, args);
	}

	[Fact]
	public void JpegWithoutDensityOpens()
	{
		// a JFIF header without density units, as ImageMagick and many scanners write it
		string path = File("nodpi.jpg", 8, 6, (x, y) => Color.Gray, ImageFormat.Jpeg);
		byte[] data = System.IO.File.ReadAllBytes(path);
		// Bytes 6 to 10 hold the JFIF identifier and its zero, after the start marker, the APP0
		// marker and the segment length.
		Assert.Equal("JFIF", System.Text.Encoding.ASCII.GetString(data, 6, 4));
		// Byte 13 is the density unit, set to none, and bytes 14 to 17 are the X and Y density as
		// big-endian 16-bit values, both set to 1.
		data[13] = 0; data[14] = 0; data[15] = 1; data[16] = 0; data[17] = 1;
		System.IO.File.WriteAllBytes(path, data);

		ImageTab tab = Open(path);
		Assert.Equal(new Size(8, 6), tab.Picture.Bitmap.Size);
		// The opened picture must still report a positive resolution even though the file gives no
		// unit.
		Assert.True(tab.Picture.Resolution.Width > 0);
	}

	[Theory]
	[InlineData("bmp"), InlineData("gif"), InlineData("jpg"), InlineData("png"), InlineData("tif")]
	public void EditedImageIsSavedInItsFormat(string ext)
	{
		ImageFormat format = ext == "bmp" ? ImageFormat.Bmp : ext == "gif" ? ImageFormat.Gif : ext == "jpg" ? ImageFormat.Jpeg : ext == "png" ? ImageFormat.Png : ImageFormat.Tiff;
		string path = File("save." + ext, 6, 4, (x, y) => Color.White, format);
		ImageTab tab = Open(path);
		tab.DoImageCommand(new NegativeImageCommand());
		Assert.True(tab.Modified);
		Assert.True(tab.SaveImage(false));
		// A successful save clears Modified.
		Assert.False(tab.Modified);

		using (Image saved = Image.FromFile(path))
		{
			Assert.Equal(format.Guid, saved.RawFormat.Guid);
			// The negative of the white picture is black, and the range up to 8 allows for JPEG
			// loss.
			Assert.InRange(new Bitmap(saved).GetPixel(2, 2).R, 0, 8);
		}
	}

	[Fact]
	public void PictureOpensAtFullSizeAndZooms()
	{
		ImageTab tab = Open(File("zoom.png", 20, 10, (x, y) => Color.Red, ImageFormat.Png));
		ImageBox box = (ImageBox)Private(tab, "imageBox");
		box.Size = new Size(400, 300);
		Assert.True(box.Stretched);
		// The 20 by 10 picture fits inside the 400 by 300 box, so even stretched it stays at zoom
		// 1 and is not enlarged.
		Assert.Equal(1.0, box.Zoom);

		tab.ZoomIn(null, EventArgs.Empty);
		Assert.True(box.Zoom > 1.0);
		tab.OriginalSize(null, EventArgs.Empty);
		Assert.Equal(1.0, box.Zoom);
	}

	[Fact]
	public void CloneIsAModifiedCopyOfThePicture()
	{
		ImageTab tab = Open(File("clone.png", 5, 5, (x, y) => Color.Blue, ImageFormat.Png));
		ImageTab copy = (ImageTab)tab.Clone();
		Assert.True(copy.Modified);
		// The copy has no path yet and counts as modified until it is saved.
		Assert.Equal("", copy.Path);
		Assert.NotSame(tab.Picture.Bitmap, copy.Picture.Bitmap);
		Assert.Equal(Color.Blue.ToArgb(), copy.Picture.Bitmap.GetPixel(4, 4).ToArgb());
	}

	[Fact]
	public void SelectAllAndCopyLeaveTheWholePictureForPasteNewImage()
	{
		ImageTab tab = Open(File("copy.png", 7, 3, (x, y) => Color.FromArgb(255, 30 * x, 0, 0), ImageFormat.Png));
		tab.SelectAll();
		tab.Copy();

		IDataObject data = Clipboard.GetDataObject();
		Assert.True(data.GetDataPresent(typeof(Bitmap)));
		Bitmap pasted = (Bitmap)data.GetData(typeof(Bitmap));
		Assert.Equal(new Size(7, 3), pasted.Size);
		// Pixel 6,1 was made with red 30 * 6 = 180.
		Assert.Equal(180, pasted.GetPixel(6, 1).R);
	}

	[Fact]
	public void PluginOnAnEllipseSelectionIsBlendedBackByItsMask()
	{
		new PluginService().LoadPlugins(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin", "Plugins"));
		Plugin dilate = null;
		foreach (Plugin p in PluginService.Plugins)
			if (p.Instance.Name == "Dilate")
				dilate = p;

		// white dots near a corner (outside the ellipse) and in the middle (inside it)
		ImageTab tab = Open(File("sel.png", 40, 40, (x, y) => (x == 2 && y == 2) || (x == 20 && y == 20) ? Color.White : Color.Black, ImageFormat.Png));
		Private(tab, "SelectTool", ToolboxItems.EllipseSelection);
		// With the ellipse tool chosen, SelectAll is expected to give the ellipse inside the whole
		// 40 by 40 picture.
		tab.SelectAll();
		tab.DoImageCommand(dilate.Instance.CreateCommand(new Languages.Language()));

		Bitmap b = tab.Picture.Bitmap;
		// The centre dot at 20,20 lies inside the ellipse and spreads to 21,21.
		Assert.Equal(255, b.GetPixel(21, 21).R);
		// The corner dot at 2,2 is outside the ellipse, so Dilate's result is masked off there:
		// 3,3 stays black and the dot itself is kept.
		Assert.Equal(0, b.GetPixel(3, 3).R);
		Assert.Equal(255, b.GetPixel(2, 2).R);
	}

	[Fact]
	public void InpaintFillsTheSelectedArea()
	{
		new PluginService().LoadPlugins(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin", "Plugins"));
		Plugin inpaint = null;
		foreach (Plugin p in PluginService.Plugins)
			if (p.Instance.Name == "Inpaint")
				inpaint = p;

		ImageTab tab = Open(File("inpaint.png", 20, 20, (x, y) => x >= 8 && x < 12 && y >= 8 && y < 12 ? Color.Red : Color.FromArgb(255, 90, 90, 90), ImageFormat.Png));
		ImageCommand cmd = inpaint.Instance.CreateCommand(new Languages.Language());
		// the selection as ImageTab hands it to the command before ImageProcessor runs it
		cmd.SelectionInfo = new SelectionInfo("RectangleSelection", "7,7,12,7,7,12,12,12", 0, 0, false);
		Assert.True(tab.DoCommand(cmd, true));

		Color c = tab.Picture.Bitmap.GetPixel(10, 10);
		// The red square at 8 to 11 is filled from the 90 grey around it, so its centre lands
		// between 80 and 100.
		Assert.InRange(c.R, 80, 100);
		Assert.InRange(c.G, 80, 100);
	}

	[Fact]
	public void RepeatUndoAndRedoOfACommand()
	{
		ImageTab tab = Open(File("repeat.png", 4, 4, (x, y) => Color.FromArgb(255, 10, 20, 30), ImageFormat.Png));
		Assert.False(tab.CanRepeatAction);
		tab.DoImageCommand(new NegativeImageCommand());
		Assert.True(tab.CanRepeatAction);
		tab.RepeatLastAction();
		// The repeat runs the negative again: 10 became 245 and goes back to 10.
		Assert.Equal(10, tab.Picture.Bitmap.GetPixel(0, 0).R);

		tab.Undo();
		// Undo takes back only the repeated step.
		Assert.Equal(245, tab.Picture.Bitmap.GetPixel(0, 0).R);
		tab.UndoRedoPerformer.Redo();
		Assert.Equal(10, tab.Picture.Bitmap.GetPixel(0, 0).R);
	}

	[Fact]
	public void DoubleClickAppliesThePerspectiveTool()
	{
		ImageTab tab = Open(File("persp.png", 40, 30, (x, y) => x < 20 ? Color.Red : Color.Blue, ImageFormat.Png));
		Private(tab, "SelectTool", ToolboxItems.Perspective);
		ImageBox box = (ImageBox)Private(tab, "imageBox");
		// Control's protected OnDoubleClick is invoked on the box as a user's double click would
		// raise it.
		typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });

		// the middle half of the picture is stretched over the whole of it
		Assert.True(tab.Modified);
		// Pixel 2,15 near the left edge shows the red of the source's left half.
		Assert.Equal(Color.Red.ToArgb(), tab.Picture.Bitmap.GetPixel(2, 15).ToArgb());
	}

	[Fact]
	public void NextPreviousFirstAndLastImageOfTheFolder()
	{
		string a = File("nav/a.png", 2, 2, (x, y) => Color.Red, ImageFormat.Png);
		File("nav/b.png", 2, 2, (x, y) => Color.Green, ImageFormat.Png);
		string c = File("nav/c.png", 3, 3, (x, y) => Color.Blue, ImageFormat.Png);
		ImageTab tab = Open(a);
		tab.ViewNext();
		Assert.EndsWith("nav/b.png", tab.Path);
		tab.ViewLast();
		Assert.Equal(c, tab.Path);
		// The 3 by 3 size shows that the last picture was loaded, not just that its path was set.
		Assert.Equal(new Size(3, 3), tab.Picture.Bitmap.Size);
		tab.ViewPrevious();
		Assert.EndsWith("nav/b.png", tab.Path);
		tab.ViewFirst();
		Assert.Equal(a, tab.Path);
	}
}
