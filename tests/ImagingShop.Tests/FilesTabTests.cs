/*
 * Drives a Files tab inside a shown window through its public commands and checks the files,
 * folders, catalogue rows and thumbnail lists that result. Helpers build folders and small PNG or
 * JPEG files under a temporary root that is unique to each run. Each dialog a command opens is
 * answered by a timer that runs during the dialog's modal loop. Jobs the tab raises run at once on
 * the calling thread, so every assertion sees finished work. OpenCatalogue runs once, from the
 * static constructor, before any test in the class.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using AppInfo;
using CommandInterface;
using ImagingShop;
using ImagingShop.Controls;
using ImagingShop.Services;
using ViewerControls;
using static Ui;
using Xunit;

// The jobs of the Files tab (browsing, notes, file operations, undo, album) as the tab runs them.
public class FilesTabTests
{
	/// <summary>
	/// The GUID in "N" format is 32 hex digits, so every run gets its own tree under the temp
	/// folder.
	/// </summary>
	static readonly string Root = Path.Combine(Path.GetTempPath(), "ftab" + Guid.NewGuid().ToString("N"));

	static FilesTabTests()
	{
		OpenCatalogue();
	}

	static string Folder(string name)
	{
		// CreateDirectory also makes any missing parents and does nothing if the folder exists, so
		// "paste/sub2" works in either order.
		string dir = Path.Combine(Root, name);
		Directory.CreateDirectory(dir);
		return dir;
	}

	static string Image(string dir, string name, int w, ImageFormat format)
	{
		string path = Path.Combine(dir, name);
		// The picture is w by 10 pixels, so its width alone can tell two files apart later (M.png
		// has a width of 7).
		using (Bitmap b = new Bitmap(w, 10))
			b.Save(path, format);
		return path;
	}

	/// <summary>The tab in a shown window, its jobs run at once (as the main window runs them).</summary>
	static FilesTab Tab(string dir)
	{
		FilesTab tab = new FilesTab();
		tab.Dock = DockStyle.Fill;
		// The job runs synchronously here, so when a tab command returns, its work is already
		// done.
		tab.DoJob += delegate(Job job, object data) { job.Start(data); };
		Form form = new Form();
		tab.Parent = form;
		// Showing the form gives the controls window handles, and Focus has no effect on a control
		// that is not visible.
		form.Show();
		tab.Initialize();
		tab.CurrentDirectory = dir;
		return tab;
	}

	/// <summary>Runs action; the dialog it opens gets text (if any) and is closed with result.</summary>
	static void Answer(DialogResult result, string text, MethodInvoker action)
	{
		// The action blocks in ShowDialog, so only a Windows Forms timer can act: it ticks on the
		// UI thread inside the dialog's modal loop.
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 50;
		timer.Tick += delegate
		{
			// The forms are copied into a new list first, because closing a form while looping
			// over the live OpenForms collection would change that collection.
			foreach (Form form in new ArrayList(Application.OpenForms))
				if (form.Modal && !form.InvokeRequired)
				{
					if (text != null)
						SetText(form, text);
					// Setting DialogResult on a modal form closes it and returns this result from
					// ShowDialog.
					form.DialogResult = result;
				}
		};
		timer.Start();
		// The timer is disposed even if the action throws, so it cannot answer a dialog in a later
		// test.
		try { action(); }
		finally { timer.Dispose(); }
	}

	/// <summary>
	/// Searches depth-first and sets every TextBox at any depth, not just the first one it finds.
	/// </summary>
	static void SetText(Control parent, string text)
	{
		foreach (Control c in parent.Controls)
			if (c is TextBox)
				c.Text = text;
			else
				SetText(c, text);
	}

	static string[] Names(FilesTab tab)
	{
		ArrayList names = new ArrayList();
		foreach (Thumbnail th in tab.ThumbnailControl.Thumbnails)
			names.Add(Path.GetFileName(th.Path));
		return (string[])names.ToArray(typeof(string));
	}

	static void Select(FilesTab tab, params string[] names)
	{
		// Thumbnails not named are deselected, so earlier selections are cleared; names with no
		// thumbnail are ignored.
		foreach (Thumbnail th in tab.ThumbnailControl.Thumbnails)
			th.Selected = Array.IndexOf(names, Path.GetFileName(th.Path)) >= 0;
	}

	[Fact]
	public void TreeDrillsToAFolderBelowTheRoot()
	{
		string dir = Folder("tree/deep");
		DirectoryControl tree = new DirectoryControl();
		tree.Updating = false;
		tree.SetCurrentDirectory(dir);
		Assert.Equal(new[] { dir }, tree.SelectedDirectories);
	}

	[Fact]
	public void RenameAndCreateDirectoryThroughTheTab()
	{
		string dir = Folder("rename");
		Image(dir, "old.png", 5, ImageFormat.Png);
		FilesTab tab = Tab(dir);

		Answer(DialogResult.OK, "made", tab.CreateDirectory);
		Assert.True(Directory.Exists(Path.Combine(dir, "made")));

		Select(tab, "old.png");
		tab.ThumbnailControl.Focus();
		// Only "new" is typed, and the file becomes new.png, so the extension is kept.
		Answer(DialogResult.OK, "new", tab.Rename);
		Assert.True(File.Exists(Path.Combine(dir, "new.png")));
		Assert.Contains("new.png", Names(tab));
	}

	[Fact]
	public void PasteMovesFilesAndFoldersIntoTheFolder()
	{
		string dir = Folder("paste"), dest = Folder("paste/sub2");
		Image(dir, "m.png", 5, ImageFormat.Png);
		Folder("paste/sub");
		Image(dest, "M.png", 7, ImageFormat.Png);
		FilesTab tab = Tab(dir);

		Select(tab, "m.png", "sub");
		tab.Cut();
		tab.CurrentDirectory = dest;
		// With names that differ only in case, m.png and M.png are separate files, and M.png keeps
		// its width of 7.
		Answer(DialogResult.Yes, null, tab.Paste);

		// "sub" is no part of "sub2", and "m.png" is another file than "M.png" here
		Assert.True(File.Exists(Path.Combine(dest, "m.png")));
		Assert.Equal(7, new Bitmap(Path.Combine(dest, "M.png")).Width);
		Assert.True(Directory.Exists(Path.Combine(dest, "sub")));
		Assert.False(File.Exists(Path.Combine(dir, "m.png")));
		// The tab now shows dest, which holds three entries: M.png, m.png and sub.
		Assert.Equal(3, Names(tab).Length);
	}

	[Fact]
	public void UndoGoesBackToTheFolderBefore()
	{
		string a = Folder("undo/a"), b = Folder("undo/b");
		Image(a, "in_a.png", 5, ImageFormat.Png);
		FilesTab tab = Tab(a);
		tab.CurrentDirectory = b;
		Assert.Empty(Names(tab));

		tab.Undo();
		Assert.Equal(a, tab.CurrentDirectory);
		Assert.Equal(new[] { "in_a.png" }, Names(tab));
	}

	[Fact]
	public void RefreshKeepsTheSortOrder()
	{
		string dir = Folder("refresh");
		Image(dir, "b.png", 5, ImageFormat.Png);
		Image(dir, "d.png", 5, ImageFormat.Png);
		FilesTab tab = Tab(dir);
		// These two files are added after the tab has listed the folder. Renew must pick them up
		// and sort them by name among the others.
		Image(dir, "c.png", 5, ImageFormat.Png);
		Image(dir, "a.png", 5, ImageFormat.Png);
		tab.Renew();
		Assert.Equal(new[] { "a.png", "b.png", "c.png", "d.png" }, Names(tab));
	}

	[Fact]
	public void DetachAlbumDeletesTheAlbumOfTheSelectedFolder()
	{
		string dir = Folder("detach"), album = Folder("detach/trip");
		File.WriteAllText(Path.Combine(album, "Album.xml"), "<Album />");
		FilesTab tab = Tab(dir);
		Select(tab, "trip");
		tab.ThumbnailControl.Focus();
		Answer(DialogResult.Yes, null, tab.DetachAlbum);
		Assert.False(File.Exists(Path.Combine(album, "Album.xml")));
	}

	[Fact]
	public void RotatingAsksAgainAfterANoWithDontShowAgainTicked()
	{
		FilesTab tab = Tab(Folder("rotate"));
		// Both passes must show the dialog: ticking the box and answering No on the first pass
		// must not suppress the second.
		for (int i = 0; i < 2; i++)
			Dialogs(() => tab.DoImageCommand(new CommandInterface.Commands.RotateFlipImageCommand(MainClass.Language, true)),
				f => { ((CheckBox)Find(f, c => c is CheckBox)).Checked = true; f.DialogResult = DialogResult.No; });
	}

	[Fact]
	public void ACommandOnTwoImagesOfOneSizeOpensItsDialog()
	{
		string dir = Folder("same");
		Image(dir, "a.png", 8, ImageFormat.Png);
		Image(dir, "b.png", 8, ImageFormat.Png);
		FilesTab tab = Tab(dir);
		Select(tab, "a.png", "b.png");
		tab.ThumbnailControl.Focus();
		Dialogs(() => tab.DoImageCommand(new ImagingShop.Commands.ArithmeticImageCommand()),
			f => { Assert.IsType<ImagingShop.Dialogs.PreviewDialog>(f); f.DialogResult = DialogResult.Cancel; });
	}

	[Fact]
	public void AllFiltersTellsWhenTheFirstImageDoesNotLoad()
	{
		string dir = Folder("filters");
		// The file has a .png name but holds text, so it cannot load as an image.
		File.WriteAllText(Path.Combine(dir, "broken.png"), "no picture");
		FilesTab tab = Tab(dir);
		Select(tab, "broken.png");
		tab.ThumbnailControl.Focus();
		Dialogs(tab.AllFilters, f => f.DialogResult = DialogResult.OK);
	}

	[Fact]
	public void QuickNotesGoIntoTheJpegFile()
	{
		string path = Image(Folder("notes"), "n.jpg", 20, ImageFormat.Jpeg);
		LosslessRewriterData data = new LosslessRewriterData(new[] { path }, "Title", "Subject", "Author", "a,b", "Comment");
		new LosslessRewriter().Start(data);
		// An empty message means the rewrite reported no error.
		Assert.Equal("", data.message);

		MetadataCollection tags = MetadataService.LoadMetadata(path);
		Assert.Equal("Title", tags.GetTag(TagKey.XPTitle).Data);
		Assert.Equal("a,b", tags.GetTag(TagKey.XPKeywords).Data);
		Assert.Equal(20, new Bitmap(path).Width);
	}

	[Fact]
	public void AChangedFileReplacesItsCatalogueRow()
	{
		string dir = Folder("changed");
		string path = Image(dir, "c.png", 5, ImageFormat.Png);
		MetadataLoaderData first = new MetadataLoaderData(dir, null);
		new MetadataLoader().Start(first);
		// Moving the write time an hour ahead makes the second load see the file as changed.
		File.SetLastWriteTime(path, DateTime.Now.AddHours(1));
		new MetadataLoader().Start(new MetadataLoaderData(dir, null));

		// A fresh data object reads back the stored rows. A single row means the changed file
		// replaced its row rather than adding a second one.
		ArrayList rows = new MetadataLoaderData(dir, null).OldMetadata;
		Assert.Single(rows);
		// a REAL column comes back as the double the tags hold
		Assert.IsType<double>(((MetadataCollection)rows[0]).GetTag(TagKey.XResolution).Data);
		Assert.Equal(new System.IO.FileInfo(path).LastWriteTime.Ticks, Convert.ToInt64(((MetadataCollection)rows[0]).GetTag(TagKey.FileWriteTime).Data));
	}
}
