using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommandInterface;
using ImagingShop;
using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Dialogs;
using ImagingShop.Forms;
using Pictures;
using ViewerControls;
using Xunit;

// Job faults found by use (auto crop, custom zoom, a closed preview dialog, the user guide).
public class JobFaultsTests
{
	static readonly string Root = Path.Combine(Path.GetTempPath(), "jft" + Guid.NewGuid().ToString("N"));

	static ImageTab Open(string name, Bitmap bitmap)
	{
		string path = Path.Combine(Root, name);
		Directory.CreateDirectory(Root);
		bitmap.Save(path, ImageFormat.Png);
		bitmap.Dispose();
		ImageTab tab = new ImageTab();
		Assert.True(tab.LoadImage(path));
		return tab;
	}

	[Theory]
	[InlineData(10), InlineData(-10)]
	public void AutoCropStraightensATiltedCard(int tilt)
	{
		// a 600 x 360 blue card with a red top band, turned by tilt degrees on a white page
		Bitmap page = new Bitmap(860, 660);
		using (Graphics g = Graphics.FromImage(page))
		{
			g.Clear(Color.White);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.TranslateTransform(430, 330);
			g.RotateTransform(tilt);
			g.FillRectangle(Brushes.RoyalBlue, -300, -180, 600, 360);
			g.FillRectangle(Brushes.Firebrick, -300, -180, 600, 60);
		}
		ImageTab tab = Open("card" + tilt + ".png", page);
		tab.DoImageCommand(new CropImageCommand(true));

		Bitmap b = tab.Picture.Bitmap;
		Assert.InRange(b.Width, 560, 640);
		Assert.InRange(b.Height, 330, 400);
		// the band stays on top and the corners are the card's, not the page's
		Assert.Equal(Color.Firebrick.ToArgb(), b.GetPixel(b.Width / 2, 20).ToArgb());
		Assert.Equal(Color.RoyalBlue.ToArgb(), b.GetPixel(b.Width / 2, b.Height - 20).ToArgb());
		Assert.True(b.GetPixel(8, 8).R < 200 && b.GetPixel(b.Width - 8, b.Height - 8).R < 200);
	}

	/// <summary>Runs action; the newest modal window gets answer(window) as its result, outside
	/// the timer's tick, so that a box it opens on closing gets its answer too.</summary>
	static void Answer(Func<Form, DialogResult> answer, MethodInvoker action)
	{
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 50;
		timer.Tick += delegate
		{
			Form top = null;
			foreach (Form form in Application.OpenForms)
				if (form.Modal)
					top = form;
			if (top == null)
				return;
			timer.Stop();
			top.BeginInvoke((MethodInvoker)delegate
			{
				timer.Start();
				top.DialogResult = answer(top);
			});
		};
		timer.Start();
		try { action(); }
		finally { timer.Dispose(); }
	}

	static TextBox TextBoxOf(Control parent)
	{
		foreach (Control c in parent.Controls)
			if (c is TextBox)
				return (TextBox)c;
		return null;
	}

	/// <summary>View > Zoom > Custom Zoom given text; returns the refusals (then it is cancelled).</summary>
	static int CustomZoom(ImageTab tab, string text, out string shown)
	{
		int refused = 0;
		string first = null;
		Answer(delegate(Form form)
		{
			if (!(form is TextDialog))
			{
				refused++;
				return DialogResult.OK;
			}
			first = first ?? TextBoxOf(form).Text;
			TextBoxOf(form).Text = text;
			return refused == 0 ? DialogResult.OK : DialogResult.Cancel;
		}, delegate { tab.ZoomCustom(null, EventArgs.Empty); });
		shown = first;
		return refused;
	}

	[Fact]
	public void CustomZoomTakesAPercentWithinTheImageBoxRange()
	{
		ImageTab tab = Open("zoom.png", new Bitmap(20, 10));
		ImageBox box = (ImageBox)typeof(ImageTab).GetField("imageBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tab);
		box.Size = new Size(400, 300);

		string shown;
		Assert.Equal(0, CustomZoom(tab, "200", out shown));
		Assert.Equal("100", shown);
		Assert.Equal(2.0, box.Zoom);
		// 0 % is below the box's smallest zoom
		Assert.Equal(1, CustomZoom(tab, "0", out shown));
		Assert.Equal(2.0, box.Zoom);
	}

	[Fact]
	public void FinishedAfterThePreviewDialogClosedDoesNotReachIt()
	{
		AdjustGammaImageCommand cmd = new AdjustGammaImageCommand();
		Picture picture = new Picture();
		picture.Bitmap = new Bitmap(4, 4);
		PreviewDialog dlg = new PreviewDialog(new Picture[] { picture }, new string[] { "x" }, new AdjustGammaImageCommandControl(cmd));
		dlg.Show();
		Job job = dlg.CurrentJob;
		dlg.Close();

		// the job ends after the window is gone and reports its end from its own thread
		Exception error = null;
		Thread thread = new Thread(delegate()
		{
			try { job.Start(new ImageProcessorData(cmd, new Bitmap[] { new Bitmap(4, 4) })); }
			catch (Exception e) { error = e; }
		});
		thread.Start();
		thread.Join();
		Application.DoEvents();
		Assert.Null(error);
	}

	[Fact]
	public void UserGuideOpensTheGuideOfTheLanguageElseTheNotAvailableDialog()
	{
		// the desktop: an xdg-open that writes down what it is handed
		string bin = Path.Combine(Root, "desktop");
		string log = Path.Combine(Root, "opened.txt");
		Directory.CreateDirectory(bin);
		File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + log + "'\n");
		System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
		string path = Environment.GetEnvironmentVariable("PATH");
		string language = MainClass.RegSettings.appLanguage;
		// a language of this run alone, whose guide goes beside the running executable (the test host)
		MainClass.RegSettings.appLanguage = "x-" + Guid.NewGuid().ToString("N");
		string guide = Path.Combine(Application.StartupPath, "Help", MainClass.LANGUAGE_PREFIX + MainClass.RegSettings.appLanguage + ".pdf");
		MenuItem userGuide = new MenuHelp(new bool[200]).MenuItem.MenuItems[0];
		try
		{
			Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
			int dialogs = 0;
			Answer(delegate(Form form)
			{
				if (form is HelpNotAvailableDialog)
					dialogs++;
				return DialogResult.Cancel;
			}, delegate { userGuide.PerformClick(); });
			Assert.Equal(1, dialogs);

			Directory.CreateDirectory(Path.GetDirectoryName(guide));
			File.WriteAllText(guide, "%PDF-1.4");
			userGuide.PerformClick();
			for (DateTime end = DateTime.Now.AddSeconds(10); DateTime.Now < end && !File.Exists(log); Thread.Sleep(50)) { }
			Thread.Sleep(200);
			Assert.Equal(new string[] { guide }, File.ReadAllLines(log));
		}
		finally
		{
			Environment.SetEnvironmentVariable("PATH", path);
			MainClass.RegSettings.appLanguage = language;
			File.Delete(guide);
		}
	}
}
