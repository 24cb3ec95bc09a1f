using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using AppInfo;
using ImagingShop;
using ImagingShop.Controls;
using ImagingShop.Services;
using Xunit;

// The folder tree and the Exif values on Linux, below the window.
public class LinuxDesktopTests
{
	static readonly string Root = Path.Combine(Path.GetTempPath(), "lnx" + Guid.NewGuid().ToString("N"));

	static LinuxDesktopTests()
	{
		// the folder tree asks the program's kernel32 stand-in (bin/libkernel32.so) about drives
		string here = Path.GetDirectoryName(typeof(MainClass).Assembly.Location);
		if (!File.Exists(Path.Combine(here, "libkernel32.so")))
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../bin/libkernel32.so"), Path.Combine(here, "libkernel32.so"));
	}

	static string Folder(string name)
	{
		string dir = Path.Combine(Root, name);
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>
	/// A small JPEG (about 1 KB) with an Exif block in the given byte order: 300 dpi, ISO 100.
	/// </summary>
	static string Jpeg(string name, bool motorola)
	{
		string path = Path.Combine(Folder("exif"), name);
		MemoryStream tiff = new MemoryStream();
		Action<uint, int> put = delegate(uint value, int size)
		{
			for (int i = 0; i < size; i++)
				tiff.WriteByte((byte)(value >> 8 * (motorola ? size - 1 - i : i)));
		};
		put(motorola ? 0x4D4Du : 0x4949u, 2); put(42, 2); put(8, 4);
		put(3, 2);                                                     // IFD0: 3 entries
		put(0x011A, 2); put(5, 2); put(1, 4); put(50, 4);              // XResolution at 50
		put(0x8769, 2); put(4, 2); put(1, 4); put(58, 4);              // Exif IFD at 58
		put(0x8825, 2); put(4, 2); put(1, 4); put(88, 4);              // GPS IFD at 88
		put(0, 4);
		put(300, 4); put(1, 4);                                        // 300/1
		put(2, 2);                                                     // Exif IFD: 2 entries
		put(0x8827, 2); put(3, 2); put(1, 4); put(100, 2); put(0, 2);  // ISO 100
		put(0x9209, 2); put(3, 2); put(1, 4); put(25, 2); put(0, 2);   // Flash: fired, auto mode
		put(0, 4);
		put(1, 2);                                                     // GPS IFD: 1 entry
		put(2, 2); put(5, 2); put(3, 4); put(106, 4);                  // GPSLatitude at 106
		put(0, 4);
		put(48, 4); put(1, 4); put(51, 4); put(1, 4); put(30, 4); put(1, 4);  // 48° 51' 30"
		MemoryStream jpeg = new MemoryStream();
		using (Bitmap b = new Bitmap(64, 48))
			b.Save(jpeg, ImageFormat.Jpeg);
		byte[] body = jpeg.ToArray();
		using (FileStream fs = File.Create(path))
		{
			fs.Write(body, 0, 2);   // SOI, then the APP1 segment
			int length = 2 + 6 + (int)tiff.Length;
			fs.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0 }, 0, 10);
			tiff.WriteTo(fs);
			fs.Write(body, 2, body.Length - 2);
		}
		return path;
	}

	[Fact]
	public void TreeDrillsFromTheUnixRootWhenAnotherMountPointFollowsIt()
	{
		string dir = Folder("tree/deep");
		DirectoryTreeView tree = new DirectoryTreeView(null);
		// another mount point ("/home", "/boot" on most machines) listed after "/"; it stands in
		// for the desktop node, so the tree keeps the root count it expects
		tree.Nodes.RemoveAt(0);
		tree.Nodes.Add(new SortableTreeNode(Folder("mnt"), 6, 6));

		tree.Drill(dir);

		Assert.Equal(dir, tree.SelectedDirectory);
	}

	[Fact]
	public void TreeDrillsToAFolderOutsideTheHomeAfterAFolderOfTheDesktopBranch()
	{
		string dir = Folder("tree/outside");
		DirectoryTreeView tree = new DirectoryTreeView(null);
		// the last folder picked was one of the desktop branch, which holds no "/" here
		tree.LastVirtual = true;

		tree.Drill(dir);

		Assert.Equal(dir, tree.SelectedDirectory);
	}

	[Fact]
	public void MotorolaOrderExifGivesItsValuesToCaptionAndSort()
	{
		MetadataCollection tags = MetadataService.LoadMetadata(Jpeg("mm.jpg", true));

		Assert.Equal(300.0, Convert.ToDouble(tags.GetTag(TagKey.XResolution).Data));
		Assert.Equal(100L, Convert.ToInt64(tags.GetTag(TagKey.ISOSpeedRatings).Data));
		Assert.Equal("Flash fired", tags.GetTag(TagKey.Flash).ToString());
		Assert.Equal(48.0, Convert.ToDouble(tags.GetTag(TagKey.GPSLatitude).Data));
	}

	[Fact]
	public void ASmallJpegKeepsItsExifForImageInformation()
	{
		string path = Jpeg("small.jpg", false);
		Assert.True(new System.IO.FileInfo(path).Length < 64 * 1024);

		PropertyItem[] items = null;
		SizeF resolution = SizeF.Empty;
		new PictureIOService().LoadBitmap(path, ref items, ref resolution).Dispose();

		ExifService exif = new ExifService(items);
		Assert.Equal("100", exif.Properties[0x8827]);
		Assert.Equal("Flash fired", exif.Translation.GetValue("Flash", (string)exif.Properties[0x9209]));
		Assert.Equal("48/1", exif.Properties[2]);
	}
}
