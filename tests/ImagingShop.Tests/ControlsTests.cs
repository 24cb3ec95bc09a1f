/*
 * Drives BrowserControl, ThumbnailCollection, AlbumInfo and AlbumInfoControl on real folders under
 * a fresh temporary root. It checks listing order, sorting, background thumbnail loading with its
 * catalogue rows, and album files written and read back. The static constructor calls
 * OpenCatalogue once before any test of the class runs, and the browser test later reads
 * MainClass.DBService.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using AppInfo;
using ImagingShop;
using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Services;
using static Ui;
using Xunit;

// The browser controls (thumbnail engine, sorting, albums) as the program drives them.
public class ControlsTests
{
	static readonly string Root = Path.Combine(Path.GetTempPath(), "ctl" + Guid.NewGuid().ToString("N"));

	static ControlsTests()
	{
		OpenCatalogue();
	}

	static string Folder(string name)
	{
		string dir = Path.Combine(Root, name);
		Directory.CreateDirectory(dir);
		return dir;
	}

	static void Png(string path, int w, int h, Color color)
	{
		using (Bitmap b = new Bitmap(w, h))
		{
			using (Graphics g = Graphics.FromImage(b))
				g.Clear(color);
			b.Save(path, ImageFormat.Png);
		}
	}

	static string[] Names(ThumbnailCollection thumbnails)
	{
		ArrayList names = new ArrayList();
		foreach (Thumbnail th in thumbnails)
			names.Add(Path.GetFileName(th.Path));
		return (string[])names.ToArray(typeof(string));
	}

	[Fact]
	public void BrowserListsFolderSortsByTagAndCataloguesImages()
	{
		string dir = Folder("browse");
		Directory.CreateDirectory(Path.Combine(dir, "sub"));
		Png(Path.Combine(dir, "a.png"), 300, 200, Color.Red);
		Png(Path.Combine(dir, "b.png"), 8, 8, Color.Green);
		Png(Path.Combine(dir, "c.png"), 60, 40, Color.Blue);
		File.WriteAllText(Path.Combine(dir, "notes.txt"), "x");

		BrowserControl browser = new BrowserControl();
		browser.SetCurrentDirectory(dir, true, false);
		ThumbnailControl ctrl = browser.ThumbnailControl;
		// The subfolder comes before the images, and notes.txt is left out.
		Assert.Equal(new[] { "sub", "a.png", "b.png", "c.png" }, Names(ctrl.Thumbnails));

		browser.Sort(TagKey.FileSize, true, false);
		// Ordered by size with the largest first, which for these one-colour PNGs follows their
		// pixel counts: 300 by 200, then 60 by 40, then 8 by 8. The folder stays in front.
		Assert.Equal(new[] { "sub", "a.png", "c.png", "b.png" }, Names(ctrl.Thumbnails));

		// the loader loads every tile and stores the new images in the catalogue
		for (int i = 0; i < 200 && ctrl.ThumbnailLoaderRunning; i++)
			Thread.Sleep(50);
		// The wait above gives up after 200 rounds of 50 ms, ten seconds, so a slow loader fails
		// here instead of hanging.
		foreach (Thumbnail th in ctrl.Thumbnails)
			if (th is ImageThumbnail)
				Assert.Equal(ThumbnailState.Loaded, th.State);
		// The path check keeps .png rows from other folders out of the count, and a trailing
		// separator of either kind is trimmed first.
		ArrayList rows = MainClass.DBService.GetMetadata(null, TagKey.FileExtension + "='.png'");
		int found = 0;
		foreach (MetadataCollection row in rows)
			if (Convert.ToString(row.GetTag(TagKey.FilePath).Data).TrimEnd('\\', '/').EndsWith("browse"))
				found++;
		Assert.Equal(3, found);
	}

	[Fact]
	public void NumericSortOrdersNumbersByValue()
	{
		ThumbnailCollection c = new ThumbnailCollection();
		foreach (string n in new[] { "img10.png", "img9.png", "img100.png" })
			c.Add(new FileThumbnail("/x/" + n, false));
		// With the third argument true, the digits compare as numbers: 9, then 10, then 100. With
		// it false, the names compare as text and img9 sorts last.
		c.Sort(TagKey.FileName, false, true);
		Assert.Equal(new[] { "img9.png", "img10.png", "img100.png" }, Names(c));
		c.Sort(TagKey.FileName, false, false);
		Assert.Equal(new[] { "img10.png", "img100.png", "img9.png" }, Names(c));
	}

	[Fact]
	public void AlbumInfoWritesAndReadsAlbumXml()
	{
		string dir = Folder("album");
		AlbumInfo album = new AlbumInfo(dir);
		album.Caption = "Holidays";
		album.Author = "Ann";
		album.HasDate = true;
		album.Date = new DateTime(2020, 7, 1);
		album.MaskType = MaskType.Preview;
		album.PreviewFile = "p.jpg";
		album.SaveChanges();
		Assert.True(File.Exists(Path.Combine(dir, AlbumInfo.FILE_ALBUM)));

		AlbumInfo read = new AlbumInfo(dir);
		Assert.True(read.Load());
		Assert.Equal("Holidays", read.Caption);
		Assert.Equal("Ann", read.Author);
		// Only the date part is compared.
		Assert.Equal(new DateTime(2020, 7, 1), read.Date.Date);
		Assert.Equal(MaskType.Preview, read.MaskType);
		Assert.Equal("p.jpg", read.PreviewFile);

		// Two albums edited at once: the field the user typed in goes to both, the others keep
		// each album's own value.
		AlbumInfo other = new AlbumInfo(Folder("album2"));
		other.Caption = "Work";
		other.SaveChanges();
		AlbumInfoControl ctrl = new AlbumInfoControl(new[] { read, other });
		System.Windows.Forms.TextBox author = (System.Windows.Forms.TextBox)Find(ctrl, c => c.Name == "tbAuthor");
		author.Text = "Cid";
		// Assigning Text from code leaves Modified false, so it is set by hand to mark the box as
		// typed in.
		author.Modified = true;
		ctrl.ApplyChanges();
		read.Load();
		other.Load();
		Assert.Equal("Holidays", read.Caption);
		Assert.Equal("Work", other.Caption);
		Assert.Equal("Cid", other.Author);
	}
}
