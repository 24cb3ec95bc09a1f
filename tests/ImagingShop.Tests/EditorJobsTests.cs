/*
 * Loads generated PNGs into a real ImageTab inside a shown Form, picks tools and sends mouse input
 * by reflection on non-public members, then checks the tab's Picture.Bitmap. Hidden reads a
 * private field or calls a private method. Drag turns image points into the box's mouse down, move
 * and up calls, so each tool gets the events a user would give. Dialog-driven commands run through
 * the Dialogs helper, whose callback inspects the dialog and then closes or confirms it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CommandInterface;
using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Dialogs;
using ImagingShop.Forms;
using ImagingShop.Services;
using ViewerControls;
using WelmeRa.Controls;
using static Ui;
using Xunit;

// The editor's tools, Paste New Image and its dialogs as the image tab and the tab
// control run them, the tools driven by the mouse on the tab's image box.
public class EditorJobsTests
{
	static readonly string Root = Path.Combine(Path.GetTempPath(), "edj" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Only non-public instance members match, which covers the private fields and the protected
	/// mouse handlers that Hidden and Drag reach.
	/// </summary>
	const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Instance;

	static EditorJobsTests()
	{
		// the tab control's folder tree asks the program's kernel32 stand-in (bin/libkernel32.so) about drives
		string here = Path.GetDirectoryName(typeof(ImageTab).Assembly.Location);
		// This runs once before any test and copies the file from the bin folder three levels
		// above the test output, only when it is not already beside the assembly.
		if (!File.Exists(Path.Combine(here, "libkernel32.so")))
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../bin/libkernel32.so"), Path.Combine(here, "libkernel32.so"));
	}

	/// <summary>
	/// The form is shown so the box has a size and a handle for the coordinate mapping and
	/// painting; LoadImage must succeed, or the test stops here.
	/// </summary>
	static ImageTab Open(string name, int w, int h, Func<int, int, Color> color)
	{
		string path = Path.Combine(Root, name);
		Directory.CreateDirectory(Root);
		using (Bitmap b = new Bitmap(w, h))
		{
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					b.SetPixel(x, y, color(x, y));
			b.Save(path, ImageFormat.Png);
		}
		// the tab in a shown window, as the main window holds it (the box paints the tools)
		ImageTab tab = new ImageTab();
		tab.Dock = DockStyle.Fill;
		Form form = new Form();
		form.ClientSize = new Size(400, 300);
		tab.Parent = form;
		form.Show();
		Assert.True(tab.LoadImage(path));
		return tab;
	}

	static object Hidden(object obj, string name, params object[] args)
	{
		// With no arguments, a field of that name wins. Otherwise, or if no such field exists, the
		// method is invoked, and a missing name ends in a NullReferenceException.
		if (args.Length == 0 && obj.GetType().GetField(name, Flags) != null)
			return obj.GetType().GetField(name, Flags).GetValue(obj);
		return obj.GetType().GetMethod(name, Flags).Invoke(obj, args);
	}

	/// <summary>The left button pressed at the first image point, moved through the others and let go at the last.</summary>
	static void Drag(ImageTab tab, params Point[] points)
	{
		ImageBox box = (ImageBox)Hidden(tab, "imageBox");
		// ImageToScreen maps image pixels to control coordinates, so callers pass image points
		// whatever the box's zoom or offset.
		Point[] screen = (Point[])Hidden(box, "ImageToScreen", new object[] { points });
		for (int i = 0; i < screen.Length; i++)
		{
			// The first point presses and the rest move; a single point gives a press and a
			// release at the same spot, which is a click.
			string step = i == 0 ? "OnMouseDown" : "OnMouseMove";
			typeof(ImageBox).GetMethod(step, Flags).Invoke(box, new object[] { new MouseEventArgs(MouseButtons.Left, 1, screen[i].X, screen[i].Y, 0) });
		}
		Point last = screen[screen.Length - 1];
		typeof(ImageBox).GetMethod("OnMouseUp", Flags).Invoke(box, new object[] { new MouseEventArgs(MouseButtons.Left, 1, last.X, last.Y, 0) });
		box.Refresh();
	}

	static bool Grey(Color c)
	{
		return c.R == c.G && c.G == c.B;
	}

	[Fact]
	public void TextToolDrawsTheTypedTextFromTheClickedPoint()
	{
		ImageTab tab = Open("text.png", 120, 60, (x, y) => Color.Black);
		Hidden(tab, "SelectTool", ToolboxItems.Text);
		Drag(tab, new Point(20, 20));

		// the text is typed and applied in the tool options window
		ToolOptionsForm options = new ToolOptionsForm(new MenuItem());
		options.Owner = tab.FindForm();
		options.Show();
		options.CurrentTool = tab.CurrentTool;
		Find(options, c => c.Name == "tbText").Text = "HI";
		((Control)Hidden(tab, "imageBox")).Refresh();
		((PushButton)Find(options, c => c is PushButton && ((PushButton)c).TText == "Apply")).PerformClick();

		Bitmap b = tab.Picture.Bitmap;
		int marked = 0;
		for (int y = 0; y < b.Height; y++)
			for (int x = 0; x < b.Width; x++)
				if (b.GetPixel(x, y).ToArgb() != Color.Black.ToArgb())
				{
					// The text must lie at or after the click point, with one pixel of slack.
					Assert.True(x >= 19 && y >= 19, "drawn at " + x + "," + y);
					marked++;
				}
		// More than 20 changed pixels rules out a stray mark.
		Assert.True(marked > 20);
		Assert.True(tab.Modified);
		options.Dispose();
	}

	[Fact]
	public void RedEyeGreysTheRedOfTheSelectionOnly()
	{
		ImageTab tab = Open("redeye.png", 40, 40, (x, y) => Color.FromArgb(220, 30, 30));
		Hidden(tab, "SelectTool", ToolboxItems.RectangleSelection);
		Drag(tab, new Point(5, 5), new Point(15, 15));
		tab.DoImageCommand(new RedEyeImageCommand());

		Bitmap b = tab.Picture.Bitmap;
		// Inside the (5,5) to (15,15) selection the red is pulled to grey, while (30,30) outside
		// keeps its colour.
		Assert.True(Grey(b.GetPixel(10, 10)));
		Assert.True(b.GetPixel(10, 10).R < 150);
		Assert.Equal(Color.FromArgb(220, 30, 30).ToArgb(), b.GetPixel(30, 30).ToArgb());
	}

	[Fact]
	public void DropperShowsTheColourOfTheClickedPixel()
	{
		ImageTab tab = Open("dropper.png", 20, 20, (x, y) => Color.FromArgb(10 * x, 10 * y, 7));
		string shown = null;
		tab.ShowProgress += (obj, spea) => shown = spea.Info;
		Hidden(tab, "SelectTool", ToolboxItems.Dropper);
		Drag(tab, new Point(3, 12));
		// Pixel (3,12) gives R 10·3 = 30 and G 10·12 = 120, with B fixed at 7.
		Assert.Equal("R: 30, G: 120, B: 7", shown);
	}

	[Theory]
	[InlineData(ToolboxItems.FreehandSelection), InlineData(ToolboxItems.PolygoneSelection)]
	public void FreehandAndPolygonSelectionsLimitACommandToTheirShape(ToolboxItems tool)
	{
		ImageTab tab = Open("shape.png", 40, 40, (x, y) => Color.FromArgb(200, 40, 40));
		Hidden(tab, "SelectTool", tool);
		Point[] triangle = { new Point(2, 2), new Point(37, 2), new Point(2, 37) };
		// The freehand tool takes one drag through all three vertices; the polygon tool takes a
		// separate click for each.
		if (tool == ToolboxItems.FreehandSelection)
			Drag(tab, triangle);
		else
			foreach (Point p in triangle)
				Drag(tab, p);
		tab.DoImageCommand(new GreyscaleImageCommand());

		// inside the triangle grey; outside it, though inside its bounding box, still red
		Bitmap b = tab.Picture.Bitmap;
		Assert.True(Grey(b.GetPixel(8, 8)));
		// (32,32) is inside the triangle's bounding box but past the edge x + y = 39, so it must
		// stay red, while (8,8) lies inside and turns grey.
		Assert.Equal(Color.FromArgb(200, 40, 40).ToArgb(), b.GetPixel(32, 32).ToArgb());
	}

	[Fact]
	public void APolygonOnOneLineSelectsNothing()
	{
		ImageTab tab = Open("line.png", 20, 20, (x, y) => Color.FromArgb(200, 40, 40));
		Hidden(tab, "SelectTool", ToolboxItems.PolygoneSelection);
		// Three points on one line enclose no area, so the greyscale command leaves (10,5) red.
		foreach (Point p in new[] { new Point(2, 5), new Point(10, 5), new Point(17, 5) })
			Drag(tab, p);
		tab.DoImageCommand(new GreyscaleImageCommand());
		Assert.Equal(Color.FromArgb(200, 40, 40).ToArgb(), tab.Picture.Bitmap.GetPixel(10, 5).ToArgb());
	}

	[Fact]
	public void PasteNewImageOpensTheCopiedPartInANewTab()
	{
		ImageTab tab = Open("paste.png", 30, 20, (x, y) => Color.FromArgb(8 * x, 10 * y, 0));
		Hidden(tab, "SelectTool", ToolboxItems.RectangleSelection);
		// The inclusive box (10,5) to (19,14) is 10x10; pasted pixel (2,2) is source (12,7), with
		// colour (96,70,0).
		Drag(tab, new Point(10, 5), new Point(19, 14));
		tab.Copy();

		ProgressProvider main = new ProgressProvider();
		ImagingTabControl tabs = new ImagingTabControl(main, main);
		tabs.Parent = main;
		string told = null;
		// The message box that appears is recorded by its caption and confirmed with OK.
		Dialogs(tabs.PasteNewImage, box => { told = box.Text; box.DialogResult = DialogResult.OK; });

		ImageTab pasted = (ImageTab)tabs.SelectedControl;
		Assert.NotSame(tab, pasted);
		Assert.Equal("Information", told);
		Assert.Equal(new Size(10, 10), pasted.Picture.Bitmap.Size);
		Assert.Equal(Color.FromArgb(8 * 12, 10 * 7, 0).ToArgb(), pasted.Picture.Bitmap.GetPixel(2, 2).ToArgb());
		main.Dispose();
	}

	[Fact]
	public void HistogramAndExposureDialogsShowTheLevelsOfThePicture()
	{
		// a quarter black, the rest white
		ImageTab tab = Open("levels.png", 20, 20, (x, y) => x < 10 && y < 10 ? Color.Black : Color.White);
		string below = null, above = null, under = null, over = null;
		Color marked = Color.Empty;

		Dialogs(() => tab.DoImageInfoCommand(ImageInfoCommandType.Histogram), dialog =>
		{
			Control graph = Find(dialog, c => c.Name == "pbHistogram");
			// Moving to x 128 over the graph makes the labels show the shares of pixels below and
			// above that level.
			typeof(Control).GetMethod("OnMouseMove", Flags).Invoke(graph, new object[] { new MouseEventArgs(MouseButtons.None, 0, 128, 10, 0) });
			below = Find(dialog, c => c.Name == "lBelow").Text;
			above = Find(dialog, c => c.Name == "lAbove").Text;
			dialog.Close();
		});
		Dialogs(() => tab.DoImageInfoCommand(ImageInfoCommandType.Exposure), dialog =>
		{
			under = Find(dialog, c => c.ForeColor == Color.Blue).Text;
			over = Find(dialog, c => c.ForeColor == Color.Red).Text;
			// The blue and red labels give the under and over counts, 100 black and 300 white of
			// 400 pixels, and black pixels are marked blue in the preview.
			marked = ((Bitmap)((PictureBox)Find(dialog, c => c is PictureBox)).Image).GetPixel(2, 2);
			dialog.Close();
		});

		Assert.Equal("25 %", below);
		Assert.Equal("75 %", above);
		Assert.Equal("Underexposed: 100 (25 %)", under);
		Assert.Equal("Overexposed: 300 (75 %)", over);
		Assert.Equal(Color.Blue.ToArgb(), marked.ToArgb());
	}

	[Fact]
	public void AllFiltersRunsTheFilterChosenInTheDialog()
	{
		// Dilate comes from the plugins folder, which has to be loaded before the dialog lists its
		// filters.
		new PluginService().LoadPlugins(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin", "Plugins"));
		// one white dot that Dilate spreads to its neighbours
		ImageTab tab = Open("filters.png", 20, 20, (x, y) => x == 10 && y == 10 ? Color.White : Color.Black);

		Dialogs(tab.AllFilters, dialog =>
		{
			ListBox groups = (ListBox)Find(dialog, c => c is ListBox);
			groups.SelectedIndex = groups.Items.Count - 1;
			Control dilate = Find(dialog, c => c is FilterThumbnail && ((FilterThumbnail)c).Plugin.Instance.Name == "Dilate");
			// The mouse down selects the thumbnail, and the double click then runs its filter on
			// the picture.
			typeof(Control).GetMethod("OnMouseDown", Flags).Invoke(dilate, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0) });
			typeof(Control).GetMethod("OnDoubleClick", Flags).Invoke(dilate, new object[] { EventArgs.Empty });
		});

		Assert.True(tab.Modified);
		// The neighbour (11,10) turns white, while (15,15), far from the dot, stays black.
		Assert.Equal(255, tab.Picture.Bitmap.GetPixel(11, 10).R);
		Assert.Equal(0, tab.Picture.Bitmap.GetPixel(15, 15).R);
	}
}
