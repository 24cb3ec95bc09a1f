/*
 * Drives the import and export wizards through their real forms on the UI thread, then checks the
 * files, mail, web pages and wallpaper they produce. WinForms timers that tick every 200 ms find
 * the modal forms that come up: message boxes, file dialogs and wizard sheets. The timers answer
 * those forms while the code under test runs its own message loop. Import runs the real
 * main-window import and waits for its copy job to end. The export tests walk a WizardSheet
 * directly and then start the service with the data the pages filled in. A one-message SMTP
 * listener on the loopback address receives the mail export.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ImagingShop;
using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Services;
using ImagingShop.Wizards;
using ImagingShop.Wizards.Export;
using ImagingShop.Wizards.Import;
using static Ui;
using Xunit;

// The import and export wizards, walked page by page through the WizardSheet as a user
// would, then the job that the program starts with the package.
public class WizardTests
{
	/// <summary>
	/// A fresh folder per run, so earlier files cannot change the counts the tests check.
	/// </summary>
	static readonly string Root = Path.Combine(Path.GetTempPath(), "wiz" + Guid.NewGuid().ToString("N"));

	static WizardTests()
	{
		// set by the program's start: the scanner's pictures and the optimized attachments go there
		typeof(MainClass).GetField("tempDirectory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, Folder("temp") + "/");
	}

	static string Folder(string name)
	{
		string dir = Path.Combine(Root, name);
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>A JPEG as GDI+ writes it here: no resolution stored, so it reads as 0 DPI.</summary>
	static string Jpeg(string dir, string name, int width, int height)
	{
		string path = Path.Combine(dir, name);
		using (Bitmap b = new Bitmap(width, height))
		{
			using (Graphics g = Graphics.FromImage(b))
				g.Clear(Color.Blue);
			b.Save(path, ImageFormat.Jpeg);
		}
		return path;
	}

	static Control Named(Control parent, string name)
	{
		// Find searches parent's controls for the first one matching the predicate.
		return Find(parent, c => c.Name == name);
	}

	static void Click(Control parent, string text)
	{
		((IButtonControl)Find(parent, c => c is IButtonControl && c.Text == text)).PerformClick();
		// Pumping messages after the click lets the handlers it queued run before the next step.
		Application.DoEvents();
	}

	/// <summary>Runs the action while message boxes get Yes (else their first button); returns how many came up.</summary>
	static int Answering(Action run)
	{
		int boxes = 0;
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 200;
		// The timer ticks on the UI thread, and it still fires while a modal box runs its own
		// message loop. At most one form is answered per tick.
		timer.Tick += delegate
		{
			foreach (Form form in Application.OpenForms)
			{
				// only the boxes shown modally (not forms that other tests left open, the wizard, or the file dialog)
				bool box = form.Modal && !(form is WizardSheet) && Find(form, c => c is ComboBox) == null;
				Control yes = box ? Find(form, c => c is IButtonControl && c.Text.Replace("&", "") == "Yes") : null;
				// Boxes with no Yes button get their first button, whatever it is.
				Control button = box ? yes ?? Find(form, c => c is IButtonControl) : null;
				if (button == null) continue;
				boxes++;
				((IButtonControl)button).PerformClick();
				return;
			}
		};
		timer.Start();
		try { run(); }
		finally { timer.Dispose(); }
		// The count lets a test assert that no box came up at all.
		return boxes;
	}

	/// <summary>Walks the sheet from its first page: each step sets a page, then Next (Finish on the last).</summary>
	static int Walk(UserControl firstPage, params Action<Form>[] pages)
	{
		return Answering(delegate
		{
			using (WizardSheet sheet = new WizardSheet("Wizard", firstPage))
			{
				sheet.Show();
				// The last step clicks Finish instead of "Next >", so pages.Length must equal the
				// number of pages the sheet shows.
				for (int i = 0; i < pages.Length; i++)
				{
					pages[i](sheet);
					Application.DoEvents();
					Click(sheet, i < pages.Length - 1 ? "Next >" : "Finish");
				}
				// The sheet has to close with OK: a page that rejects its input leaves it open and
				// fails this check.
				Assert.Equal(DialogResult.OK, sheet.DialogResult);
			}
		});
	}

	/// <summary>The program's import (ImagingTabControl.DoImport) in a main window browsing dest: its modal
	/// wizard is walked as Walk does, then the copy job it starts runs to its end; returns the boxes that came up.</summary>
	static int Import(ImportType type, string dest, params Action<Form>[] pages)
	{
		// The main window starts browsing this folder, and the import uses it as its destination.
		MainClass.Settings.SetItemValue("FilesTab", "CurrentDirectory", dest);
		using (ProgressProvider window = new ProgressProvider())
		{
			ImagingTabControl tabs = new ImagingTabControl(window, window);
			tabs.Dock = DockStyle.Fill;
			tabs.Parent = window;
			window.Show();
			tabs.Initialize();
			int page = 0;
			System.Windows.Forms.Timer walker = new System.Windows.Forms.Timer();
			walker.Interval = 200;
			walker.Tick += delegate
			{
				// The wizard that DoImport opens is modal, so it is only reached from this timer
				// while DoImport blocks.
				foreach (Form sheet in Application.OpenForms)
					if (sheet is WizardSheet && sheet.Modal && page < pages.Length)
					{
						// Stopping the walker while one page is handled keeps it from re-entering
						// while a nested loop, such as AddFiles's dialog, is open.
						walker.Stop();
						pages[page](sheet);
						Application.DoEvents();
						// ++page both moves to the next step and decides that the last step clicks
						// Finish.
						Click(sheet, ++page < pages.Length ? "Next >" : "Finish");
						walker.Start();
						return;
					}
			};
			walker.Start();
			try
			{
				return Answering(delegate
				{
					tabs.DoImport(type);
					// DoImport returns while the copy job may still be running. Messages are
					// pumped until it stops, for at most ten seconds.
					for (DateTime end = DateTime.Now.AddSeconds(10); window.CurrentJob is CopyService && window.CurrentJob.IsRunning && DateTime.Now < end; Thread.Sleep(50))
						Application.DoEvents();
				});
			}
			finally { walker.Dispose(); }
		}
	}

	/// <summary>Chooses the files in the open dialog of the page's "Add Files..." button.</summary>
	static void AddFiles(Form sheet, params string[] files)
	{
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 200;
		timer.Tick += delegate
		{
			foreach (Form dialog in Application.OpenForms)
				if (dialog.Modal && !(dialog is WizardSheet))
				{
					timer.Stop();
					// Each path is quoted and the quoted names are joined with spaces in the
					// dialog's editable name box, so several files are chosen at once.
					Find(dialog, c => c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown).Text = "\"" + string.Join("\" \"", files) + "\"";
					((IButtonControl)Find(dialog, c => c is IButtonControl && c.Text.Replace("&", "") == "Open")).PerformClick();
					return;
				}
		};
		timer.Start();
		// Click blocks inside the dialog's modal loop until this timer presses Open.
		try { Click(sheet, "Add Files..."); }
		finally { timer.Dispose(); }
	}

	[Fact]
	public void ImportWizardMovesTheChosenFilesIntoTheFolder()
	{
		string src = Folder("import/src"), dest = Folder("import/dest");
		string[] files = { Jpeg(src, "a.jpg", 8, 8), Jpeg(src, "b.jpg", 8, 8) };

		Import(ImportType.Files, dest, sheet =>
		{
			AddFiles(sheet, files);
			((RadioButton)Named(sheet, "rbMove")).Checked = true;
		});

		Assert.True(File.Exists(Path.Combine(dest, "a.jpg")) && File.Exists(Path.Combine(dest, "b.jpg")));
		// With "rbMove" chosen, the source folder ends up empty.
		Assert.Empty(Directory.GetFiles(src));
	}

	[Fact]
	public void ScannerImportAcquiresTwoPicturesAndMovesThemIn()
	{
		string dest = Folder("scan");

		// Each Acquire click adds one picture, so two pictures are expected in dest.
		int boxes = Import(ImportType.Wia, dest, sheet => { Click(sheet, "Acquire"); Click(sheet, "Acquire"); });

		Assert.Equal(0, boxes);
		Assert.Equal(2, Directory.GetFiles(dest).Length);
		// The acquired pictures are moved out of the temp folder, not copied.
		Assert.Empty(Directory.GetFiles(MainClass.TempDirectory));
	}

	/// <summary>A one-message SMTP server on 127.0.0.1; the message (envelope and data) lands in the returned builder.</summary>
	static StringBuilder SmtpServer(out int port)
	{
		// Port 0 lets the system pick a free port, which is handed back through port.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		port = ((IPEndPoint)listener.LocalEndpoint).Port;
		StringBuilder received = new StringBuilder();
		// Only one client is accepted; the listener stops once that session ends.
		Thread thread = new Thread(delegate()
		{
			using (TcpClient client = listener.AcceptTcpClient())
			{
				client.ReceiveTimeout = 20000;
				StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
				StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
				writer.WriteLine("220 localhost");
				bool data = false;
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					// Every line, commands and message data alike, is appended under a lock
					// because the test thread reads the builder.
					lock (received) received.AppendLine(line);
					// In data mode every line is taken as message text until a lone ".", which
					// ends the message.
					if (data) { if (line == ".") { data = false; writer.WriteLine("250 OK"); } continue; }
					// Only the first four characters are compared, in upper case. Every command
					// other than DATA and QUIT simply gets 250.
					string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpper() : line;
					if (verb == "DATA") { data = true; writer.WriteLine("354 go on"); }
					else if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
					else writer.WriteLine("250 OK");
				}
			}
			listener.Stop();
		});
		// A background thread cannot keep the test process alive if no client ever connects.
		thread.IsBackground = true;
		thread.Start();
		return received;
	}

	[Fact]
	public void MailExportSendsTheOptimizedPicturesByLocalSmtp()
	{
		int port;
		StringBuilder received = SmtpServer(out port);
		ExportPackage package = new ExportPackage(ExportType.Email);
		package.Files = new[] { Jpeg(Folder("mail"), "photo.jpg", 300, 200) };

		Walk(new ExportPage1_AddRemoveFiles(package),
			sheet => { },
			sheet =>
			{
				Named(sheet, "tbFrom").Text = "me@example.test";
				Named(sheet, "tbTo").Text = "you@example.test, two@example.test";
				Named(sheet, "tbSubject").Text = "Holiday";
				((RadioButton)Named(sheet, "rbSmtp")).PerformClick();
				Named(sheet, "tbHost").Text = "127.0.0.1";
				Named(sheet, "tbPort").Text = port.ToString();
				((CheckBox)Named(sheet, "chbOptimize")).Checked = true;
			},
			sheet => ((RadioButton)Named(sheet, "rbResize")).Checked = true);
		// Boxes that sending raises are answered, so the send cannot hang on one.
		Answering(() => MailService.FromServiceData(package.mailServiceData).Start(package.mailServiceData));

		string mail;
		lock (received) mail = received.ToString();
		// The second address in the To box must become its own recipient in the envelope.
		Assert.Contains("RCPT TO:<two@example.test>", mail);
		Assert.Contains("Subject: Holiday", mail);
		Assert.Contains("filename=photo.jpg", mail);
	}

	[Fact]
	public void HtmlExportWritesTheAlbumPagesAndFixedSizeThumbnails()
	{
		string dir = Folder("html");
		ExportPackage package = new ExportPackage(ExportType.Html);
		package.Files = new[] { Jpeg(dir, "a.jpg", 40, 20), Jpeg(dir, "b.jpg", 20, 40) };

		Walk(new ExportPage1_AddRemoveFiles(package),
			sheet => { },
			sheet =>
			{
				Named(sheet, "tbAlbumDir").Text = dir;
				Named(sheet, "tbName").Text = "Trip";
				((NumericUpDown)Named(sheet, "nudSize")).Value = 64;
				((CheckBox)Named(sheet, "chbFixed")).Checked = true;
			},
			sheet => { });
		Answering(() => new HtmlService().Start(package.htmlServiceData));

		string album = Path.Combine(dir, "Trip");
		string page = File.ReadAllText(Path.Combine(album, "album_page.htm"));
		// b.jpg is the second file, so its thumbnail is thumb_1.
		Assert.Contains("<a href=\"img/b.jpg\"", page);
		Assert.Contains("<img src=\"thumb/thumb_1.jpg\"", page);
		// The bytes are read first so that the thumbnail file is not left locked by the Image.
		using (Image thumb = Image.FromStream(new MemoryStream(File.ReadAllBytes(Path.Combine(album, "thumb", "thumb_1.jpg")))))
			Assert.Equal(new Size(64, 64), thumb.Size);
		Assert.True(File.Exists(Path.Combine(album, "img", "a.jpg")));
	}

	[Fact]
	public void WallpaperExportComposesTheStyleAndRecordsTheWallpaper()
	{
		ExportPackage package = new ExportPackage(ExportType.Wallpaper);
		package.Files = new[] { Jpeg(Folder("wallpaper"), "wide.jpg", 64, 16) };
		string name = "wiz" + Guid.NewGuid().ToString("N");

		Walk(new ExportPage1_AddRemoveFiles(package),
			sheet => { },
			sheet =>
			{
				Named(sheet, "pColor").BackColor = Color.Red;
				((ComboBox)Named(sheet, "cbStyle")).SelectedIndex = (int)WallpaperStyle.Fit;
				Named(sheet, "tbFilename").Text = name;
			});

		// The wallpaper the export set is read back from the current user's desktop settings.
		string path = (string)Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop").GetValue("Wallpaper");
		Assert.EndsWith(name + ".bmp", path);
		Size screen = Screen.PrimaryScreen.Bounds.Size;
		using (Bitmap wallpaper = new Bitmap(new MemoryStream(File.ReadAllBytes(path.Replace('\\', '/')))))
		{
			Assert.Equal(screen, wallpaper.Size);
			// the wide picture fits the width: bars of the colour above and below it
			Assert.Equal(Color.Red.ToArgb(), wallpaper.GetPixel(screen.Width / 2, 2).ToArgb());
			// The middle of the screen shows the blue picture, not the red background.
			Assert.True(wallpaper.GetPixel(screen.Width / 2, screen.Height / 2).B > 200);
		}
		File.Delete(path.Replace('\\', '/'));
	}
}
