/*
 * Tests of the ViewerControls library: SafeLoader reading a PNG and a Targa file that GDI+ cannot
 * read, ViewerForm stepping through files, ImageBox zoom steps, and ShellFileDelete moving a file
 * to the trash. Files are written to a fresh temporary folder for each test. When the code under
 * test opens a modal message box, a timer from Answer clicks a named button in it while the call
 * waits.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ViewerControls;
using Xunit;

public class ViewerControlsTests
{
    static string NewDir()
    {
        // The GUID makes the folder unique for each call; it is not deleted afterwards.
        string dir = Path.Combine(Path.GetTempPath(), "vc-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // 32 x 16: red left half, blue right half.
    static Bitmap TwoHalves()
    {
        Bitmap bmp = new Bitmap(32, 16);
        using (Graphics g = Graphics.FromImage(bmp))
        {
            // Clearing to blue and then filling the left 16 columns with red gives red for x < 16
            // and blue from x = 16 onward.
            g.Clear(Color.Blue);
            g.FillRectangle(Brushes.Red, 0, 0, 16, 16);
        }
        return bmp;
    }

    [Fact]
    public void SafeLoaderLoadsPngAndFreeImageOnlyFormatAndNullForMissing()
    {
        string dir = NewDir();
        string png = Path.Combine(dir, "b.png");
        using (Bitmap bmp = TwoHalves())
            bmp.Save(png, ImageFormat.Png);
        using (Image img = SafeLoader.LoadImage(png, true))
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)img).GetPixel(2, 2).ToArgb());

        // Uncompressed 24 bpp Targa, 2 x 1, bottom-up: a green and a white pixel.
        string tga = Path.Combine(dir, "c.tga");
        byte[] header = new byte[18];
        header[2] = 2; header[12] = 2; header[14] = 1; header[16] = 24;
        byte[] pixels = { 0, 255, 0, 255, 255, 255 };
        File.WriteAllBytes(tga, Combine(header, pixels));
        // The file is detected as Targa and reported as not loadable by GDI+, so the load with
        // true must go through the other loader; with false, at the end, the result is null.
        Assert.Equal(AppInfo.SupportedImageFormat.TARGA, SafeLoader.GetImageFormat(tga));
        Assert.False(SafeLoader.IsLoadableByGdiPlus(SafeLoader.GetImageFormat(tga)));
        using (Bitmap img = (Bitmap)SafeLoader.LoadImage(tga, true))
        {
            Assert.Equal(new Size(2, 1), img.Size);
            // Color.Lime is full-intensity green (0,255,0); Color.Green would be darker.
            Assert.Equal(Color.Lime.ToArgb(), img.GetPixel(0, 0).ToArgb());
        }
        Assert.Null(SafeLoader.LoadImage(tga, false));

        // A missing file gives null instead of an exception.
        Assert.Null(SafeLoader.LoadImage(Path.Combine(dir, "missing.png"), true));
    }

    static byte[] Combine(byte[] a, byte[] b)
    {
        // Concatenates a followed by b into a new array.
        byte[] r = new byte[a.Length + b.Length];
        a.CopyTo(r, 0);
        b.CopyTo(r, a.Length);
        return r;
    }

    [Fact]
    public void ViewerFormGoesToNextFileAndWrapsOnlyAfterAsking()
    {
        string dir = NewDir();
        string a = Path.Combine(dir, "a.png"), b = Path.Combine(dir, "b.png");
        using (Bitmap bmp = TwoHalves())
        {
            bmp.Save(a, ImageFormat.Png);
            bmp.Save(b, ImageFormat.Png);
        }
        ViewerForm form = new ViewerForm(new[] { a, b }, "", "", null, true);
        // The private key handler is called through reflection, with the form as sender, so no
        // focus or real key press is needed.
        MethodInfo key = typeof(ViewerForm).GetMethod("ControlOnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
        Action<Keys> press = k => key.Invoke(form, new object[] { form, new KeyEventArgs(k) });

        // The title ends with the file name and its 1-based position out of the total.
        Assert.EndsWith("a.png ( 1 / 2 )", form.Text);
        press(Keys.Right);
        Assert.EndsWith("b.png ( 2 / 2 )", form.Text);

        // At the last file the viewer asks; "No" keeps it, "Yes" wraps to the first.
        string answer = "No";
        // The timer is started before the key press because the question at the last file is modal
        // and the press waits until the box is answered.
        Timer timer = Answer(() => answer);
        press(Keys.Right);
        // Tag = 1 shows that exactly one message box was answered.
        Assert.Equal(1, (int)timer.Tag);
        Assert.EndsWith("b.png ( 2 / 2 )", form.Text);
        answer = "Yes";
        press(Keys.Right);
        // The timer is stopped so that it cannot answer message boxes opened later.
        timer.Stop();
        Assert.Equal(2, (int)timer.Tag);
        Assert.EndsWith("a.png ( 1 / 2 )", form.Text);
        form.Dispose();
    }

    // Clicks the button named answer() of the next message box; Tag counts the boxes answered.
    static Timer Answer(Func<string> answer)
    {
        // Tag starts at 0 and counts the boxes answered.
        Timer timer = new Timer { Interval = 200, Tag = 0 };
        timer.Tick += (s, e) =>
        {
            // answer() is read again on every check, so changing the captured variable changes
            // which button is clicked next. Removing "&" lets a mnemonic caption such as "&Yes"
            // match "Yes", and the Modal test skips forms that are not dialogs.
            foreach (Form f in Application.OpenForms)
                foreach (Control c in f.Controls)
                    if (c is Button && c.Text.Replace("&", "") == answer() && f.Modal)
                    {
                        timer.Tag = (int)timer.Tag + 1;
                        ((Button)c).PerformClick();
                        // At most one button is clicked per tick.
                        return;
                    }
        };
        timer.Start();
        return timer;
    }

    [Fact]
    public void ImageBoxZoomsInStepsAndShowsOriginalSizeAtStepZero()
    {
        // When stretched, the 400 x 200 bitmap fits the 100 x 100 box at min(100/400, 100/200) =
        // 0.25.
        ImageBox box = new ImageBox { Size = new Size(100, 100), Stretched = true };
        box.Bitmap = new Bitmap(400, 200);
        Assert.Equal(0.25, box.Zoom, 3);
        StretchChangeReason reason = StretchChangeReason.Default;
        box.StretchChanged += (o, r) => reason = r;

        // Zooming in leaves stretch mode and reports Zoom as the reason, at a zoom between the
        // fitted 0.25 and 1.
        box.ZoomIn();
        Assert.False(box.Stretched);
        Assert.Equal(StretchChangeReason.Zoom, reason);
        Assert.True(box.Zoom > 0.25 && box.Zoom < 1);
        // Step 0 is the original size, a zoom of 1.0.
        box.ChangeZoom(0);
        Assert.Equal(1.0, box.Zoom);
        box.ZoomOut();
        Assert.True(box.Zoom < 1.0);
    }

    [Fact]
    public void ShellFileDeleteMovesToTrashAfterAsking()
    {
        string file = Path.Combine(NewDir(), "d.png");
        File.WriteAllText(file, "x");
        // the trash of the tests' own data folder (tests/Directory.Build.props)
        string trash = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "Trash");
        Directory.CreateDirectory(trash);
        // Answering "No" leaves the file where it is.
        Timer timer = Answer(() => "No");
        new ShellFileDelete(IntPtr.Zero, new[] { file }).DoOperation();
        Assert.True(File.Exists(file));
        timer.Stop();
        timer = Answer(() => "Yes");
        new ShellFileDelete(IntPtr.Zero, new[] { file }).DoOperation();
        timer.Stop();
        Assert.False(File.Exists(file));
        // After "Yes" the file is in files/, and its .trashinfo holds a Path= line with the
        // original location.
        Assert.True(File.Exists(Path.Combine(trash, "files/d.png")));
        Assert.Contains("Path=" + file, File.ReadAllText(Path.Combine(trash, "info/d.png.trashinfo")));
    }
}
