/*
 * Runs the ImagingShop services on small files made under one temporary root, then checks the
 * catalogue rows, search hits, copies, optimized sizes, file dates and renamed paths they produce.
 * The picture helpers build a block of EXIF entries by hand and splice it into a GDI+ JPEG, so
 * each test controls exactly the tags the services read. The static constructor opens the
 * catalogue once, and every test shares it. Row reads the catalogue back through
 * MetadataLoaderData. The rename test writes MainClass.CommonSettings, so it sets the pattern back
 * at its end.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using AppInfo;
using CommandInterface;
using ImagingShop;
using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Services;
using Pictures;
using static Ui;
using Xunit;

// The test classes share MainClass (its catalogue connection among it), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The services (catalogue, metadata, search, copy, optimizer, EXIF dates, renaming)
// as the program runs them.
public class ServicesTests
{
	/// <summary>
	/// The folder name gets a fresh GUID, so files from earlier runs do not mix with this run's
	/// folders.
	/// </summary>
	static readonly string Root = Path.Combine(Path.GetTempPath(), "svc" + Guid.NewGuid().ToString("N"));

	/// <summary>
	/// Opens the catalogue once, before any test of the class runs; every test then works on that
	/// same catalogue.
	/// </summary>
	static ServicesTests()
	{
		OpenCatalogue();
	}

	/// <summary>
	/// Creates the folder, with any missing parents as for "copy/src", and returns its full path. A
	/// second call with the same name returns the same folder.
	/// </summary>
	static string Folder(string name)
	{
		string dir = Path.Combine(Root, name);
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>A red JPEG whose EXIF holds DateTime and XPTitle (a title of 2+ characters; written by hand: GDI+ here writes no EXIF).</summary>
	static string Jpeg(string dir, string name, string date, string title)
	{
		MemoryStream tiff = new MemoryStream();
		BinaryWriter w = new BinaryWriter(tiff);
		// Both strings end in a NUL. The title is UTF-16, two bytes per character, so "Holiday"
		// takes 16 bytes and the 19-character date takes 20.
		byte[] d = Encoding.ASCII.GetBytes(date + "\0"), t = Encoding.Unicode.GetBytes(title + "\0");
		// Header, then the offset 8 of the entry list, then its count of two entries.
		w.Write(new byte[] { 0x49, 0x49, 0x2A, 0 }); w.Write(8); w.Write((short)2);
		// Each entry is tag, type, count and data offset. The data starts at 38: 8 header bytes +
		// 2 count bytes + two 12-byte entries + the 4-byte zero that ends the list.
		w.Write((short)0x132); w.Write((short)2); w.Write(d.Length); w.Write(38);
		// The title follows the date, so its offset is 38 plus the date's length, which is 58 for
		// a 20-byte date.
		w.Write(unchecked((short)0x9C9B)); w.Write((short)1); w.Write(t.Length); w.Write(38 + d.Length);
		// The zero ends the chain of entry lists; both payloads follow in the order their offsets
		// expect.
		w.Write(0); w.Write(d); w.Write(t);
		return WithExif(dir, name, tiff);
	}

	/// <summary>A 40x30 red JPEG whose Exif block is the given TIFF data.</summary>
	static string WithExif(string dir, string name, MemoryStream tiff)
	{
		MemoryStream jpeg = new MemoryStream();
		using (Bitmap b = new Bitmap(40, 30))
		{
			using (Graphics g = Graphics.FromImage(b))
				g.Clear(Color.Red);
			b.Save(jpeg, ImageFormat.Jpeg);
		}
		byte[] j = jpeg.ToArray();
		string path = Path.Combine(dir, name);
		using (FileStream f = File.Create(path))
		{
			// The segment length counts its own two length bytes, the six-byte "Exif\0\0" tag and
			// the TIFF data. For the 74-byte TIFF that Jpeg builds with "Holiday", the length is
			// 82, written high byte first, so the TIFF data must stay below 65528 bytes.
			int len = 8 + (int)tiff.Length;
			// The block goes right after the JPEG's first two bytes and before everything else
			// GDI+ wrote.
			f.Write(j, 0, 2);
			f.Write(new byte[] { 0xFF, 0xE1, (byte)(len >> 8), (byte)len }, 0, 4);
			f.Write(Encoding.ASCII.GetBytes("Exif\0\0"), 0, 6);
			f.Write(tiff.ToArray(), 0, (int)tiff.Length);
			f.Write(j, 2, j.Length - 2);
		}
		return path;
	}

	/// <summary>A JPEG whose Exif block holds only the focal length.</summary>
	static void FocalLengthJpeg(string dir, string name, int mm)
	{
		MemoryStream tiff = new MemoryStream();
		BinaryWriter w = new BinaryWriter(tiff);
		w.Write(new byte[] { 0x49, 0x49, 0x2A, 0 }); w.Write(8);
		// The first list has one entry whose value, 26, is the offset of a second list: 8 header
		// bytes + 2 count bytes + one 12-byte entry + the 4-byte end marker.
		w.Write((short)1); w.Write(unchecked((short)0x8769)); w.Write((short)4); w.Write(1); w.Write(26); w.Write(0);
		// The second list's one entry is the focal length; its value sits at 44 = 26 + 2 + 12 + 4.
		w.Write((short)1); w.Write(unchecked((short)0x920A)); w.Write((short)5); w.Write(1); w.Write(44); w.Write(0);
		// Writes mm and then 1, so 200 is stored as 200/1.
		w.Write(mm); w.Write(1);
		WithExif(dir, name, tiff);
	}

	/// <summary>
	/// Loads a folder the way the browser does and returns the loader data, so callers can count
	/// the thumbnails that were found.
	/// </summary>
	static MetadataLoaderData LoadFolder(string dir, ISearchFilter filter)
	{
		MetadataLoaderData data = new MetadataLoaderData(dir, filter);
		data.Background = true;
		new MetadataLoader().Start(data);
		// the browser loads the thumbnails, which writes new and changed rows to the catalogue
		foreach (ImageThumbnail thumbnail in data.ImageThumbnails)
			thumbnail.LoadThumbnail();
		return data;
	}

	/// <summary>
	/// Finds a file's catalogue row by its FileName tag, which holds the name without extension
	/// ("a" for a.jpg). Returns null when no row matches, as after a file has been dropped.
	/// </summary>
	static MetadataCollection Row(string dir, string fileName)
	{
		foreach (MetadataCollection row in new MetadataLoaderData(dir, null).OldMetadata)
			if ((string)row.GetTag(TagKey.FileName).Data == fileName)
				return row;
		return null;
	}

	[Fact]
	public void CatalogueKeepsTheFolderAndDropsGoneFiles()
	{
		string dir = Folder("catalogue");
		Jpeg(dir, "a.jpg", "2005:06:07 08:09:10", "Holiday");
		Jpeg(dir, "b.jpg", "2006:01:02 03:04:05", "Work");

		MetadataLoaderData loaded = LoadFolder(dir, null);
		Assert.Equal(2, loaded.ImageThumbnails.Count);

		MetadataCollection a = Row(dir, "a");
		Assert.Equal("Holiday", a.GetTag(TagKey.XPTitle).Data);
		// The date is stored as ticks: the EXIF text 2005:06:07 08:09:10 becomes that DateTime's
		// tick count.
		Assert.Equal(new DateTime(2005, 6, 7, 8, 9, 10).Ticks, Convert.ToInt64(a.GetTag(TagKey.DateTime).Data));
		Assert.Equal(40L, Convert.ToInt64(a.GetTag(TagKey.ImageWidth).Data));
		// With the title Holiday, the bracketed XPTitle part yields "(Holiday) " ahead of the name
		// and extension.
		Assert.Equal("(Holiday) a.jpg", a.ToString("[XPTitle<(>) ][Filename][FileExtension]"));

		// Loading again after b.jpg is gone must remove its row and leave only a.jpg's.
		File.Delete(Path.Combine(dir, "b.jpg"));
		LoadFolder(dir, null);
		Assert.Single(new MetadataLoaderData(dir, null).OldMetadata);
		Assert.Null(Row(dir, "b"));
	}

	[Fact]
	public void DatabaseManagementRemovesOrphans()
	{
		string dir = Folder("orphans");
		Jpeg(dir, "kept.jpg", "2005:06:07 08:09:10", "Kept");
		Jpeg(dir, "gone.jpg", "2005:06:07 08:09:10", "Gone");
		LoadFolder(dir, null);
		File.Delete(Path.Combine(dir, "gone.jpg"));

		// Removes the row of the deleted file even though the folder was not loaded again.
		new DatabaseManager().Start(new DatabaseManagerData(true));

		Assert.Null(Row(dir, "gone"));
		Assert.NotNull(Row(dir, "kept"));
	}

	/// <summary>
	/// Runs the search, reads data.thumbnails once Start returns, and returns the file names
	/// sorted, so the asserts do not depend on the order files are found.
	/// </summary>
	static string[] Search(SearchServiceData data)
	{
		new SearchService().Start(data);
		ArrayList names = new ArrayList();
		foreach (Thumbnail th in data.thumbnails)
			names.Add(Path.GetFileName(th.Path));
		names.Sort();
		return (string[])names.ToArray(typeof(string));
	}

	[Fact]
	public void SearchFindsByNameAndByTitle()
	{
		string dir = Folder("search");
		Jpeg(dir, "beach.jpg", "2005:06:07 08:09:10", "Summer Holiday");
		Jpeg(dir, "office.jpg", "2006:01:02 03:04:05", "Work");

		SearchServiceData byName = new SearchServiceData(dir, false);
		// "OFF" matches office.jpg, so the name match ignores case.
		byName.SetFilesCriteria("OFF", false, string.Empty, false, null);
		Assert.Equal(new[] { "office.jpg" }, Search(byName));

		SearchServiceData byTitle = new SearchServiceData(dir, false);
		// The lower-case "holiday" finds the title "Summer Holiday": part of the title is enough
		// and case is ignored.
		byTitle.SetNotesCriteria(true, "holiday", false, false, "", false, false, "", false, false, "", KeywordComparationType.OR, false, "", false);
		Assert.Equal(new[] { "beach.jpg" }, Search(byTitle));

		// These are added after the first two searches, so those searches saw only the two titled
		// files.
		FocalLengthJpeg(dir, "wide.jpg", 24);
		FocalLengthJpeg(dir, "tele.jpg", 200);
		SearchServiceData byFocalLength = new SearchServiceData(dir, false);
		// Only the last criterion is on, focal length more than 100. The 200 mm file meets it; the
		// 24 mm file and the files with no focal length do not.
		byFocalLength.SetMetadataCriteria(false, 0, NumberComparationType.Equal, false, 0, NumberComparationType.Equal, false, 0, NumberComparationType.Equal,
			false, 0, NumberComparationType.Equal, false, FlashValue.DidNotFire, true, 100, NumberComparationType.More);
		Assert.Equal(new[] { "tele.jpg" }, Search(byFocalLength));
	}

	[Fact]
	public void CopyServiceCopiesAndRefusesACopyOntoItself()
	{
		string src = Folder("copy/src"), dest = Folder("copy/dest");
		string file = Path.Combine(src, "a.txt");
		File.WriteAllText(file, "x");
		CopyService service = new CopyService(null);

		string message = string.Empty;
		// A folder cannot be copied into its own subfolder, and the refusal fills in a message.
		Assert.False(service.CanCopyMove(src, Path.Combine(src, "sub"), ref message));
		Assert.NotEqual(string.Empty, message);
		Assert.True(service.CanCopyMove(src, dest, ref message));

		// One file item is copied from src to dest, and the source must still exist afterwards.
		service.Start(new FileCommand(null, FileCommandType.CopyMove, src, new[] { new FileItem(file, false) }, dest, false, false));
		Assert.True(File.Exists(Path.Combine(dest, "a.txt")) && File.Exists(file));
	}

	[Fact]
	public void FileOptimizerReachesTheTargetSize()
	{
		string dir = Folder("optimize");
		string input = Path.Combine(dir, "noise.png"), output = Path.Combine(dir, "out", "noise.jpg");
		Directory.CreateDirectory(Path.GetDirectoryName(output));
		// The fixed seed gives the same noise on every run, so the size the optimizer reaches is
		// repeatable.
		Random random = new Random(1);
		using (Bitmap b = new Bitmap(400, 300))
		{
			// Random colours compress poorly, which makes the 30000-byte target a real constraint
			// on the optimizer.
			for (int y = 0; y < b.Height; y++)
				for (int x = 0; x < b.Width; x++)
					b.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
			b.Save(input, ImageFormat.Png);
		}
		FileOptimizerData data = new FileOptimizerData(new[] { input }, new[] { output }, false);
		data.VariableQuality = true;
		data.TargetSize = 30000;

		new FileOptimizer().Start(data);

		// The lower bound of 1000 bytes shows that an image was written, not an empty file.
		Assert.InRange(new System.IO.FileInfo(output).Length, 1000, 30000);
	}

	[Fact]
	public void ExifToolsSetsTheFileDateFromExif()
	{
		string path = Jpeg(Folder("exifdate"), "a.jpg", "2005:06:07 08:09:10", "Pic A");
		ExifToolsData data = new ExifToolsData(ExifCommandType.SetFileDateTime);
		data.Paths = new[] { path };
		data.SetLastWriteDateTime = true;

		new ExifTools().Start(data);

		// The EXIF text carries no time zone, and the check reads the write time in local time.
		Assert.Equal(new DateTime(2005, 6, 7, 8, 9, 10), File.GetLastWriteTime(path));
	}

	[Fact]
	public void RenamingFollowsThePatternIntoTheTargetFolder()
	{
		string dir = Folder("rename"), sub = Folder("rename/trip"), target = Folder("renamed");
		string[] inputs = { Jpeg(sub, "x.jpg", "2005:06:07 08:09:10", "Pic A"), Jpeg(sub, "y.jpg", "2006:01:02 03:04:05", "Pic B") };
		// The pattern takes the year and month from the EXIF date, then the file name, then a
		// running index padded to IndexingDecimals digits. For x.jpg this gives 2005-06_x_01.
		MainClass.CommonSettings.RenamePattern = ":Y-:M_:N_:i";
		MainClass.CommonSettings.IndexingDecimals = 2;

		// The inputs lie in rename/trip, below the folder passed as root, so the outputs keep the
		// trip subfolder under the target. The extension comes from the PNG conversion.
		string[] outputs = new RenamingService().GetOutputFiles(inputs, dir, target + "\\", true, true, new ConversionInfo(ImageFormat.Png, 90, false));

		Assert.Equal(Path.Combine(target, "trip", "2005-06_x_01.png"), outputs[0]);
		Assert.Equal(Path.Combine(target, "trip", "2006-01_y_02.png"), outputs[1]);
		// Sets the shared pattern back to :N, because MainClass settings outlive this test.
		MainClass.CommonSettings.RenamePattern = ":N";
	}
}
