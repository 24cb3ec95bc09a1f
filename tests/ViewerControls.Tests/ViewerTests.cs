/*
 * Drives the stand-alone viewer form as a user would. It opens a small folder, sends keys straight
 * to the form's private key handler and clicks buttons found by their text. Dialogs are answered
 * from a WinForms timer by a callback that records what it saw in seen, so each test can check the
 * order and content of the dialogs afterwards. Two tests point XDG_DATA_HOME or XDG_CONFIG_HOME at
 * the test folder and restore the old value in a finally block. Private state is read through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using ViewerControls;
using Xunit;

// The tests of this project change XDG_DATA_HOME or XDG_CONFIG_HOME for a moment: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The viewer's jobs, through the keys and toolbar buttons of ViewerForm as the stand-alone Viewer shows it.
public class ViewerTests
{
	/// <summary>
	/// A fresh folder for each test instance, so each test opens its own files.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "viewer-" + Guid.NewGuid().ToString("N"));
	readonly List<string> seen = new List<string>();
	ViewerForm viewer;

	/// <summary>A shown viewer on a.jpg (64 x 32) of a folder that also holds b.png, as `Viewer.exe a.jpg` opens it.</summary>
	ViewerForm Open()
	{
		Directory.CreateDirectory(dir);
		using (Bitmap bmp = new Bitmap(64, 32))
		{
			using (Graphics g = Graphics.FromImage(bmp))
				g.Clear(Color.Red);
			bmp.Save(Path.Combine(dir, "a.jpg"), ImageFormat.Jpeg);
			bmp.Save(Path.Combine(dir, "b.png"), ImageFormat.Png);
		}
		// The third argument is the program path that the association test expects in the Open
		// command.
		viewer = new ViewerForm(null, "viewer.ico,0", "/opt/viewer/Viewer.exe", null, true);
		viewer.Open(new[] { Path.Combine(dir, "a.jpg") });
		viewer.Show();
		// Lets the form handle its pending show and layout messages before the first key is sent.
		Application.DoEvents();
		return viewer;
	}

	void Press(Keys key)
	{
		// Calls the private key handler directly, with the form as sender, as if the key had been
		// pressed.
		typeof(ViewerForm).GetMethod("ControlOnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(viewer, new object[] { viewer, new KeyEventArgs(key) });
	}

	/// <summary>
	/// Searches the control tree depth first and returns the first match, or null when nothing
	/// matches.
	/// </summary>
	static Control Find(Control parent, Predicate<Control> match)
	{
		foreach (Control c in parent.Controls)
		{
			if (match(c)) return c;
			Control found = Find(c, match);
			if (found != null) return found;
		}
		return null;
	}

	/// <summary>
	/// Finds a button by its text with the &amp; mnemonic marks removed, so "&amp;Yes" matches
	/// "Yes", and clicks it.
	/// </summary>
	static void Click(Control parent, string text)
	{
		((IButtonControl)Find(parent, c => c is IButtonControl && c.Text.Replace("&", "") == text)).PerformClick();
	}

	/// <summary>Acts as the user on each dialog that comes up, once per dialog.</summary>
	System.Windows.Forms.Timer User(Action<Form> answer)
	{
		HashSet<Form> done = new HashSet<Form>();
		// Each 300 ms tick answers at most one newly visible form other than the viewer, and the
		// done set keeps any form from being answered twice. Ticks also arrive while a modal
		// dialog runs its own message loop, which is how dialogs opened inside Press get answered.
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
		timer.Tick += (s, e) =>
		{
			// Copies the open forms first, because answering can close a form and change
			// Application.OpenForms.
			foreach (Form f in new List<Form>(EnumerateForms()))
				if (f != viewer && f.Visible && done.Add(f))
				{
					answer(f);
					return;
				}
		};
		timer.Start();
		return timer;
	}

	static IEnumerable<Form> EnumerateForms()
	{
		foreach (Form f in Application.OpenForms)
			yield return f;
	}

	ImageBox Box
	{
		// Reads the viewer's private imageBox to check the zoom and the bitmap being shown.
		get { return (ImageBox)typeof(ViewerForm).GetField("imageBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer); }
	}

	[Fact]
	public void ViewerBrowsesZoomsTurnsAndDeletesThePicture()
	{
		Open();
		// Right moves to b.png, the second of two files, and Left goes back.
		Press(Keys.Right);
		Assert.EndsWith("b.png ( 2 / 2 )", viewer.Text);
		Press(Keys.Left);
		Assert.EndsWith("a.jpg ( 1 / 2 )", viewer.Text);

		// On open, the zoom fits the picture. + zooms in past that and leaves stretch mode,
		// NumPad1 shows the picture at 1:1, and - zooms out.
		double fit = Box.Zoom;
		Press(Keys.Add);
		Assert.True(Box.Zoom > fit && !Box.Stretched);
		Press(Keys.NumPad1);
		Assert.Equal(1.0, Box.Zoom);
		Press(Keys.Subtract);
		Assert.True(Box.Zoom < 1.0);

		// R asks first, then turns the file itself; Delete asks, then moves it to the trash.
		string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
		// Deleted files go to XDG_DATA_HOME/Trash, so that variable is pointed at the test folder.
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
		Directory.CreateDirectory(Path.Combine(dir, "Trash"));
		// Answers Yes to each confirmation and records its title.
		System.Windows.Forms.Timer user = User(f => { seen.Add(f.Text); Click(f, "Yes"); });
		try
		{
			Press(Keys.R);
			// Turning a 64x32 picture a quarter turn makes it 32x64, both in the view and in the
			// file on disk.
			Assert.Equal(new Size(32, 64), Box.Bitmap.Size);
			using (Image turned = SafeLoader.LoadImage(Path.Combine(dir, "a.jpg"), true))
				Assert.Equal(new Size(32, 64), turned.Size);
			Press(Keys.Delete);
		}
		finally
		{
			user.Stop();
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
		}
		// Two confirmations were shown, one for turning and one for deleting. a.jpg now lies under
		// Trash/files, and the list holds b.png alone.
		Assert.Equal(2, seen.Count);
		Assert.False(File.Exists(Path.Combine(dir, "a.jpg")));
		Assert.True(File.Exists(Path.Combine(dir, "Trash/files/a.jpg")));
		Assert.EndsWith("b.png ( 1 / 1 )", viewer.Text);
		viewer.Dispose();
	}

	[Fact]
	public void ViewerShowsSlideshowFullScreenImageInfoAndHelp()
	{
		Open();
		// The answer depends on the dialog type. The slideshow and full screen both use
		// FullscreenForm, told apart by whether the viewer owns it.
		System.Windows.Forms.Timer user = User(f =>
		{
			if (f is SlideshowDialog)
			{
				seen.Add("slideshow");
				((RadioButton)Find(f, c => c.Text == "Show each picture for (seconds):")).Checked = true;
				((SlideshowDialog)f).SingleSeconds = 0.5;
				// Started after this answer returns: the show runs its own loop.
				f.BeginInvoke((Action)(() => Click(f, "Start")));
			}
			else if (f is FullscreenForm)
			{
				Image slide = ((SlidePanel)Find(f, c => c is SlidePanel)).Image;
				seen.Add((f.Owner == viewer ? "full screen " : "slide ") + slide.Width + "x" + slide.Height);
				// Escape closes only the full-screen view; the slideshow's form is only recorded.
				if (f.Owner == viewer)
					Press(Keys.Escape);
			}
			else
			{
				ListView list = (ListView)Find(f, c => c is ListView);
				// Records the dialog title, the first row's two columns and the row count.
				seen.Add(f.Text + ": " + list.Items[0].Text + " " + list.Items[0].SubItems[1].Text + ", " + list.Items.Count + " rows");
				Click(f, f is HelpDialog ? "OK" : "Close");
			}
		});
		try
		{
			Press(Keys.S);
			Press(Keys.Return);
			Press(Keys.I);
			Press(Keys.F1);
		}
		finally
		{
			user.Stop();
		}
		Assert.Equal(new[] { "slideshow", "slide 64x32", "full screen 64x32",
			"Image information: File name a.jpg, 11 rows", "Help: Left, Up, Page Up, Backspace, wheel up Previous image, 15 rows" }, seen);
		// Escape also clears the viewer's reference to the full-screen form.
		Assert.Null(typeof(ViewerForm).GetField("fullscreenForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer));
		viewer.Dispose();
	}

	[Fact]
	public void ViewerSetsFileAssociationsAndOpensThePictureInImagingShop()
	{
		Open();
		// The stored ImagingShop path: a program that records its arguments.
		string imagingShop = Path.Combine(dir, "imagingshop"), record = Path.Combine(dir, "record.txt");
		// A shell script that writes its arguments to record.txt; chmod makes it runnable.
		File.WriteAllText(imagingShop, "#!/bin/sh\necho \"$*\" > '" + record + "'\n");
		Process.Start("chmod", "+x '" + imagingShop + "'").WaitForExit();
		string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		// XDG_CONFIG_HOME points into the test folder while associations are written, and is
		// restored in the finally block.
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
		bool check = true;
		System.Windows.Forms.Timer user = User(f =>
		{
			if (f is AssociationsDialog)
			{
				CheckedListBox types = (CheckedListBox)Find(f, c => c is CheckedListBox);
				// Ticks or clears the last listed file type, which the checks below expect to be
				// .xpm.
				types.SetItemChecked(types.Items.Count - 1, check);
				Click(f, "OK");
			}
			else
				Click(f, "Yes");
		});
		try
		{
			// Stores the script as the ImagingShop program path that the viewer calls.
			new AppInfo.AppInfo().SetApplicationPath(imagingShop, false);
			Click(viewer, "Set file associations...");
			using (RegistryKey xpm = Registry.ClassesRoot.OpenSubKey(".xpm"))
			{
				Assert.Equal("ImagingShop.xpm", xpm.GetValue(""));
				Assert.Equal("image/xpm", xpm.GetValue("Content Type"));
			}
			using (RegistryKey command = Registry.ClassesRoot.OpenSubKey(@"ImagingShop.xpm\shell\Open\Command"))
				Assert.Equal("\"/opt/viewer/Viewer.exe\" \"%1\"", command.GetValue(""));
			// The second round clears the type, which must remove the .xpm key.
			check = false;
			Click(viewer, "Set file associations...");
			Assert.Null(Registry.ClassesRoot.OpenSubKey(".xpm"));

			// "Keep this window open?" Yes: ImagingShop gets the shown picture, the viewer stays.
			Click(viewer, "ImagingShop");
		}
		finally
		{
			user.Stop();
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
		}
		// The script runs as its own process, so the test waits up to 100 x 100 ms = 10 s for its
		// record.
		for (int n = 0; n < 100 && !File.Exists(record); n++)
			Thread.Sleep(100);
		// The script received the full path of the picture being shown as its only argument.
		Assert.Equal(Path.Combine(dir, "a.jpg"), File.ReadAllText(record).Trim());
		// Answering Yes to keeping the window open leaves the viewer shown.
		Assert.True(viewer.Visible);
		viewer.Dispose();
	}
}
