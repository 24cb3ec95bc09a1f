/*
 * Drives the program's real forms and tab control in-process. Each test builds a shown window,
 * then hands a menu click or tab job to the Ui helper Dialogs together with one handler per dialog
 * it should open. It then checks the disk, the thumbnail list or a local HTTP listener for the
 * outcome. Tabs hosts the tab control and waits until the Files tab lists every entry of a temp
 * folder before selecting, so a job always sees a complete selection. Main keeps one MainForm in
 * the static main field for all menu tests, and FeedbackServer redirects the feedback address
 * through an environment variable for one test.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ImagingShop;
using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Dialogs;
using ImagingShop.Forms;
using ImagingShop.Services;
using ImagingShop.Wizards;
using WelmeRa.Controls;
using static Ui;
using Xunit;

// The Files tab's properties, find, print and e-mail (Outlook) jobs as the tab control
// runs them, and the Options and Help jobs of the main window, the crash dialog among them.
public class FilesOptionsJobsTests
{
	/// <summary>
	/// A GUID-named folder per test run keeps runs apart; the "N" format gives 32 hex digits
	/// without hyphens, so the name is usable as a path part.
	/// </summary>
	static readonly string Root = Path.Combine(Path.GetTempPath(), "fopt" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Private instance members, used to read form fields such as thumbnailCtrl, statusBarPanel and
	/// toolBar by reflection.
	/// </summary>
	const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Instance;

	static FilesOptionsJobsTests()
	{
		// As a static constructor, this runs OpenCatalogue exactly once, before the first member
		// of this class is used.
		OpenCatalogue();
	}

	static string Folder(string name)
	{
		string dir = Path.Combine(Root, name);
		// CreateDirectory does nothing when the folder already exists and makes missing parents,
		// so tests may ask for nested names like find/sub.
		Directory.CreateDirectory(dir);
		return dir;
	}

	static string Png(string dir, string name, int w, int h)
	{
		string path = Path.Combine(dir, name);
		// The picture is filled red so the saved PNG holds real pixels of the asked size; the
		// print test later looks for its width of 60 in the PDF.
		using (Bitmap b = new Bitmap(w, h))
		{
			using (Graphics g = Graphics.FromImage(b))
				g.Clear(Color.Red);
			b.Save(path, ImageFormat.Png);
		}
		return path;
	}

	/// <summary>Clicks the button that reads text (the program's own buttons or the framework's).</summary>
	static void Press(Control parent, string text)
	{
		// PushButton keeps its label in TText rather than Text, and the ampersand marking a
		// mnemonic is removed, so a button labelled "&OK" matches "OK".
		Control button = Find(parent, c => c is IButtonControl && (c is PushButton ? ((PushButton)c).TText : c.Text).Replace("&", "") == text);
		if (button is PushButton)
			((PushButton)button).PerformClick();
		else
			((IButtonControl)button).PerformClick();
	}

	/// <summary>Pumps the window messages until done holds (at most a minute).</summary>
	static void Until(Func<bool> done)
	{
		// Each pass pumps pending window messages so work posted to the UI thread can go on, then
		// sleeps 20 ms; 3000 passes bound the wait.
		for (int i = 0; i < 3000 && !done(); i++)
		{
			Application.DoEvents();
			Thread.Sleep(20);
		}
		// done is tested once more after the loop, so a wait that ran out fails right here rather
		// than at a later, less clear assert.
		Assert.True(done());
	}

	/// <summary>The main window's tab control (its Files tab at the folder, the named files selected), its jobs run as the main window runs them.</summary>
	static ImagingTabControl Tabs(string dir, params string[] selected)
	{
		// The same ProgressProvider form is passed twice to the tab control's constructor and is
		// also the parent that hosts it.
		ProgressProvider main = new ProgressProvider();
		main.ClientSize = new Size(640, 480);
		ImagingTabControl tabs = new ImagingTabControl(main, main);
		tabs.Dock = DockStyle.Fill;
		tabs.Parent = main;
		main.Show();
		tabs.Initialize();
		tabs.SetCurrentDirectory(dir);
		// Thumbnails appear as the folder loads; the wait compares their count with every file and
		// subfolder on disk, so selecting cannot miss ones still to come.
		Until(() => Names(tabs.ThumbnailControl.Thumbnails).Length == Directory.GetFileSystemEntries(dir).Length);
		foreach (Thumbnail th in tabs.ThumbnailControl.Thumbnails)
			th.Selected = Array.IndexOf(selected, Path.GetFileName(th.Path)) >= 0;
		tabs.ThumbnailControl.Focus();
		return tabs;
	}

	static string[] Names(ThumbnailCollection thumbnails)
	{
		ArrayList names = new ArrayList();
		foreach (Thumbnail th in thumbnails)
			names.Add(Path.GetFileName(th.Path));
		// Sorted so results don't depend on load order; in the find test beach1.png comes before
		// beach2.png.
		names.Sort();
		return (string[])names.ToArray(typeof(string));
	}

	/// <summary>The new entries of a folder since before (empty when it is not there).</summary>
	static string[] Added(string dir, string[] before)
	{
		ArrayList added = new ArrayList();
		// Entries are compared as full paths, the form GetFileSystemEntries returns, so before
		// must come from the same call on the same folder.
		if (Directory.Exists(dir))
			foreach (string entry in Directory.GetFileSystemEntries(dir))
				if (Array.IndexOf(before, entry) < 0)
					added.Add(entry);
		return (string[])added.ToArray(typeof(string));
	}

	[Fact]
	public void PropertiesDialogRenamesTheSelectedFileAndSetsItReadOnly()
	{
		string dir = Folder("props");
		Png(dir, "old.png", 12, 8);
		ImagingTabControl tabs = Tabs(dir, "old.png");

		// The name box takes the name without its extension: typing "new" gives new.png, as the
		// check below shows.
		Dialogs(tabs.ShowProperties, dialog =>
		{
			Find(dialog, c => c.Name == "tbName").Text = "new";
			((CheckBox)Find(dialog, c => c.Name == "chbReadOnly")).Checked = true;
			Press(dialog, "OK");
		});

		string renamed = Path.Combine(dir, "new.png");
		// Only new.png is left, so the dialog moved the file instead of copying it.
		Assert.Equal(new[] { "new.png" }, Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName));
		// The ReadOnly bit is masked out of the attributes; a nonzero result means the dialog set
		// it.
		Assert.NotEqual((FileAttributes)0, File.GetAttributes(renamed) & FileAttributes.ReadOnly);
		// The thumbnail list follows the disk change later, so the test waits for it rather than
		// checking at once.
		Until(() => Names(tabs.ThumbnailControl.Thumbnails)[0] == "new.png");
		// Disposing the host form closes the window and the tab control it holds, so no window of
		// this test is left for the next.
		tabs.FindForm().Dispose();
	}

	[Fact]
	public void FindDialogListsTheMatchingFilesInTheResultsWindow()
	{
		string dir = Folder("find");
		Png(dir, "beach1.png", 8, 8);
		Png(Folder("find/sub"), "beach2.png", 8, 8);
		Png(dir, "office.png", 8, 8);
		ImagingTabControl tabs = Tabs(dir);

		// The search text is upper case while the files are lower case, so the match must ignore
		// case to find the two beach files and skip office.png.
		Dialogs(() => tabs.Find(null), dialog =>
		{
			((CheckedListBox)Find(dialog, c => c.Name == "chlbCriteria")).SetItemChecked(0, true);
			((CheckBox)Find(dialog, c => c.Name == "chbSubdirectories")).Checked = true;
			Find(Find(dialog, c => c.Name == "pFilename"), c => c is TextBox).Text = "BEACH";
			Press(dialog, "OK");
		});

		Form results = null;
		// The results window is not modal, so it is looked up among the open forms; if several
		// were open, the last one found is used.
		foreach (Form f in Application.OpenForms)
			if (f is SearchResultsForm)
				results = f;
		// The found thumbnails and the status panel are private fields of the results form, read
		// by reflection.
		ThumbnailControl found = (ThumbnailControl)results.GetType().GetField("thumbnailCtrl", Flags).GetValue(results);
		StatusBarPanel status = (StatusBarPanel)results.GetType().GetField("statusBarPanel", Flags).GetValue(results);
		// The search runs while the window is shown; the list is complete only once the status
		// text begins with Finished.
		Until(() => status.Text.StartsWith("Finished"));
		// beach2.png lies in find/sub, so it is listed only because subfolders were searched.
		Assert.Equal(new[] { "beach1.png", "beach2.png" }, Names(found.Thumbnails));
		results.Close();
		tabs.FindForm().Dispose();
	}

	/// <summary>
	/// Where the "PDF" printer (cups-pdf) puts its files: its output folder, set up as the README says,
	/// outside the printing user's home.
	/// </summary>
	static string PdfFolder()
	{
		// The printer's output sits in a folder named after the user under its spool directory.
		return Path.Combine("/var/spool/cups-pdf", Environment.UserName);
	}

	[Fact]
	public void PrintWalksTheDialogsAndPrintsThePictureToThePdfPrinter()
	{
		string dir = Folder("print");
		Png(dir, "print.png", 60, 40);
		ImagingTabControl tabs = Tabs(dir, "print.png");
		string pdfs = PdfFolder();
		// Whether the folder existed, and what it held, are noted so the test can pick out its own
		// new PDF and remove only what it made.
		bool existed = Directory.Exists(pdfs);
		string[] before = existed ? Directory.GetFileSystemEntries(pdfs) : new string[0];

		// the pictures and copies, the print size, the printer (the default, "PDF"), the page setup
		Dialogs(tabs.DoPrint, selection => Press(selection, "OK"), sizes => Press(sizes, "OK"), printer => Press(printer, "OK"), setup => Press(setup, "OK"));

		string pdf = null;
		// -1 never equals a real file length, so the first pass can never count as stable.
		long length = -1;
		// The printer writes the file in the background; the wait ends when the new file has a
		// nonzero length that stayed the same between two passes 20 ms apart. Lengths read as 0,
		// 4096, 9000, 9000 stop at the fourth pass.
		Until(() =>
		{
			string[] added = Added(pdfs, before);
			if (added.Length == 0)
				return false;
			pdf = added[0];
			long last = length;
			length = new System.IO.FileInfo(pdf).Length;
			return length > 0 && length == last;
		});
		// Read as ASCII so the PDF's keywords can be searched as text; the binary stream bytes
		// don't affect these checks.
		string text = Encoding.ASCII.GetString(File.ReadAllBytes(pdf));
		// The PDF, and the folder if the test made it, are removed before the asserts, so a failed
		// check leaves nothing behind.
		File.Delete(pdf);
		if (!existed && Directory.GetFileSystemEntries(pdfs).Length == 0)
			Directory.Delete(pdfs);
		Assert.StartsWith("%PDF", text);
		// Exactly one page object; the word boundary stops /Type /Pages, the page-tree node, from
		// matching too.
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(text, @"/Type\s*/Page\b"));
		// Spaces are stripped because a PDF writer may put any spacing between the two names.
		Assert.Contains("/Subtype/Image", text.Replace(" ", ""));
		// The picture was made 60 pixels wide, so the image object must carry that width.
		Assert.Contains("/Width 60", text);
		tabs.FindForm().Dispose();
	}

	[Fact]
	public void MailExportsOutlookChoiceHandsTheMessageToTheMailProgram()
	{
		string dir = Folder("mail");
		string picture = Png(dir, "photo.png", 30, 20);
		ImagingTabControl tabs = Tabs(dir, "photo.png");
		// the MAPI stand-in puts the message into the outbox of the home the environment names
		string outbox = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Outbox");
		bool existed = Directory.Exists(outbox);
		// Only subfolders are noted, since each message lands in the outbox as a new folder.
		string[] before = existed ? Directory.GetDirectories(outbox) : new string[0];

		// Export as e-mail opens a wizard: the first page is left with Next, and the second takes
		// addresses, subject, body and the rbOutlook option.
		Dialogs(() => tabs.DoExport(ExportType.Email), sheet =>
		{
			Press(sheet, "Next >");
			Find(sheet, c => c.Name == "tbFrom").Text = "me@example.test";
			Find(sheet, c => c.Name == "tbTo").Text = "you@example.test";
			Find(sheet, c => c.Name == "tbSubject").Text = "Holiday";
			Find(sheet, c => c.Name == "tbBody").Text = "The beach.";
			((RadioButton)Find(sheet, c => c.Name == "rbOutlook")).PerformClick();
			// without optimizing, this page is the last
			((CheckBox)Find(sheet, c => c.Name == "chbOptimize")).Checked = false;
			Press(sheet, "Finish");
		});

		string[] added = null;
		// The wait needs exactly one new folder and the attachment inside it, because the folder
		// can appear before the picture is written into it.
		Until(() => (added = Added(outbox, before)).Length == 1 && File.Exists(Path.Combine(added[0], "photo.png")));
		string message = File.ReadAllText(Path.Combine(added[0], "message.txt"));
		byte[] attached = File.ReadAllBytes(Path.Combine(added[0], "photo.png"));
		// The message folder, and the outbox if the test made it, go before the asserts so a
		// failure leaves no trace.
		Directory.Delete(added[0], true);
		if (!existed)
			Directory.Delete(outbox);
		// Header lines in message.txt end with a bare newline.
		Assert.Contains("To: you@example.test\n", message);
		Assert.Contains("Subject: Holiday\n", message);
		Assert.Contains("Attachment: photo.png\n", message);
		Assert.Contains("The beach.", message);
		// Equal bytes show the picture went out unchanged, as unticking chbOptimize asked.
		Assert.Equal(File.ReadAllBytes(picture), attached);
		tabs.FindForm().Dispose();
	}

	/// <summary>
	/// One main window shared by every menu test in this class, made on first use.
	/// </summary>
	static MainForm main;

	/// <summary>The main window, built once as the program builds it (the settings wizard seen before, a temp folder the last one open).</summary>
	static MainForm Main()
	{
		if (main == null)
		{
			// The Files tab's last folder is set to a temp folder so the new window opens there
			// rather than in any real folder.
			MainClass.Settings.SetItemValue("FilesTab", "CurrentDirectory", Folder("main"));
			bool wizard = MainClass.CommonSettings.ShowWizard;
			// The wizard flag is turned off only around the constructor and restored in finally,
			// so the shared settings keep their value even if construction throws.
			MainClass.CommonSettings.ShowWizard = false;
			try { main = new MainForm(false); }
			finally { MainClass.CommonSettings.ShowWizard = wizard; }
		}
		return main;
	}

	static void Menu(string menu, string item)
	{
		// Walks the top menus and their direct items only, matching text with ampersands removed;
		// every match is clicked, and a name that matches nothing does nothing.
		foreach (MenuItem top in Main().Menu.MenuItems)
			if (top.Text.Replace("&", "") == menu)
				foreach (MenuItem mi in top.MenuItems)
					if (mi.Text.Replace("&", "") == item)
						mi.PerformClick();
	}

	[Fact]
	public void CustomizeButtonsAddsTheCheckedButtonAndLargeButtons()
	{
		// toolBar is a private field of MainForm.
		ToolBarControl toolBar = (ToolBarControl)typeof(MainForm).GetField("toolBar", Flags).GetValue(Main());
		// ButtonState has one flag per button, true where the button is shown; the count of true
		// flags before the dialog is the baseline.
		int shown = Array.FindAll(toolBar.ButtonState, b => b).Length;
		string added = null;

		Dialogs(() => Menu("Options", "Customize Buttons..."), dialog =>
		{
			CheckedListBox items = (CheckedListBox)Find(dialog, c => c.Name == "chlbMenuItems");
			int i = 0;
			// Moves to the first item not yet checked, which becomes the button the test adds.
			while (items.GetItemChecked(i))
				i++;
			items.SetItemChecked(i, true);
			added = items.Items[i].ToString();
			((CheckBox)Find(dialog, c => c.Name == "chbLarge")).Checked = true;
			Press(dialog, "OK");
		});

		Assert.True(toolBar.Large);
		// Exactly one more shown button: the newly checked item and nothing else.
		Assert.Equal(shown + 1, Array.FindAll(toolBar.ButtonState, b => b).Length);
		// The added button is matched to the checked item by its text and must be visible on the
		// bar.
		Assert.Contains(toolBar.Buttons, b => b.Available && b.ToString() == added);
	}

	/// <summary>An HTTP server on 127.0.0.1 that keeps the form posted to it.</summary>
	sealed class FeedbackServer : IDisposable
	{
		/// <summary>
		/// Written on the listener thread and read by the test once the dialogs are done.
		/// </summary>
		public string Posted;
		readonly HttpListener listener = new HttpListener();
		/// <summary>
		/// The variable's value before this server, put back in Dispose.
		/// </summary>
		readonly string old = Environment.GetEnvironmentVariable("IMAGINGSHOP_FEEDBACK_URL");

		public FeedbackServer()
		{
			// Binding port 0 lets the system pick a free loopback port; the probe stops at once so
			// HttpListener can take that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener.Prefixes.Add(url);
			listener.Start();
			// One background thread serves a single request: the body is URL-decoded into Posted
			// and the response closed empty. Closing the listener in Dispose ends a wait still
			// pending with an exception, which the empty catch swallows.
			new Thread(delegate()
			{
				try
				{
					HttpListenerContext c = listener.GetContext();
					using (StreamReader r = new StreamReader(c.Request.InputStream))
						Posted = WebUtility.UrlDecode(r.ReadToEnd());
					c.Response.Close();
				}
				catch { }
			}) { IsBackground = true }.Start();
			// Set only once the listener is running, so the program posts to the path /feedback on
			// this server.
			Environment.SetEnvironmentVariable("IMAGINGSHOP_FEEDBACK_URL", url + "feedback");
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("IMAGINGSHOP_FEEDBACK_URL", old);
			listener.Close();
		}
	}

	[Fact]
	public void SendFeedbackPostsTheTypedMessage()
	{
		using (FeedbackServer server = new FeedbackServer())
		{
			string thanks = null;
			// Two dialogs in turn: the feedback form, where text is typed and sent, then a message
			// box whose title is kept and which closes with OK.
			Dialogs(() => Menu("Help", "Send Feedback..."),
				dialog => { Find(dialog, c => c is TextBox).Text = "Nice program"; Press(dialog, "Send"); },
				box => { thanks = box.Text; box.DialogResult = DialogResult.OK; });

			Assert.Equal("Information", thanks);
			Assert.StartsWith("message=Nice program", server.Posted);
			// Feedback sent from the menu has no version field, unlike the crash report below.
			Assert.DoesNotContain("version=", server.Posted);
		}
	}

	[Fact]
	public void CrashDialogShowsTheErrorAndSendsItsReport()
	{
		using (FeedbackServer server = new FeedbackServer())
		{
			string shown = null;
			// an error in the program's message loop, as Main hands it to its handler
			ThreadExceptionEventArgs error = new ThreadExceptionEventArgs(new InvalidOperationException("Disk on fire"));
			// The handler is a private static method of MainClass, invoked by reflection with a
			// null sender and the event arguments the thread-exception event would pass.
			MethodInfo handler = typeof(MainClass).GetMethod("ApplicationOnThreadException", BindingFlags.NonPublic | BindingFlags.Static);
			// The crash dialog shows the error in a text box; its title and text are recorded
			// before Send, and the confirmation box after it closes with OK.
			Dialogs(() => handler.Invoke(null, new object[] { null, error }),
				dialog => { shown = dialog.Text + ": " + Find(dialog, c => c is TextBox).Text; Press(dialog, "Send"); },
				box => box.DialogResult = DialogResult.OK);

			// The exception message comes first, followed by CR LF, so more details follow on
			// later lines.
			Assert.StartsWith("Error Report: Disk on fire\r\n", shown);
			Assert.StartsWith("message=Disk on fire", server.Posted);
			// The crash report adds the program's version field, which menu feedback leaves out.
			Assert.Contains("version=1.32", server.Posted);
		}
	}

	[Fact]
	public void AboutBoxShowsTheVersionTheTrialAndTheThanks()
	{
		string version = null, registration = null;
		int thanks = 0;
		Dialogs(() => Menu("Help", "About..."),
			about =>
			{
				// Labels are found by the start of their text; the registration label begins with
				// either Trial or Registered.
				version = Find(about, c => c.Text.StartsWith("Version ")).Text;
				registration = Find(about, c => c.Text.StartsWith("Trial") || c.Text.StartsWith("Registered")).Text;
				((Button)Find(about, c => c.Name == "bThanks")).PerformClick();
				Press(about, "OK");
			},
			list => { thanks = ((ListView)Find(list, c => c is ListView)).Items.Count; list.DialogResult = DialogResult.OK; });

		// The shown version must be the assembly's own version number.
		Assert.Equal("Version " + typeof(MainClass).Assembly.GetName().Version, version);
		// The test run is unregistered, so the trial text is expected.
		Assert.Equal("Trial version", registration);
		Assert.True(thanks > 0);
	}
}
