/*
 * Runs CommandInterface pieces the way the program uses them. A perspective correction turns a
 * drawn trapezoid into a filled rectangle. Presets saved under one culture load back under
 * another. Selection-tool settings survive a save and load through a file. A yes/no message box
 * returns Yes when a timer clicks its button.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CommandInterface;
using CommandInterface.Commands;
using CommandInterface.Tools;
using Languages;
using Xunit;

public class CommandInterfaceTests
{
    static readonly Language Lang = new Language();

    [Fact]
    public void PerspectiveJobTurnsTheQuadIntoARectangle()
    {
        // A white trapezoid on black; corrected by its own corners it must come out as the
        // 40x32 rectangle PerspectiveJob estimates for it.
        Point[] quad = { new Point(16, 16), new Point(48, 16), new Point(8, 48), new Point(56, 48) };
        // Declared as var because Run takes the bitmap by ref and may hand back a different one.
        var bmp = new Bitmap(64, 64);
        using (Graphics g = Graphics.FromImage(bmp))
        {
            g.Clear(Color.Black);
            // The outline goes around the shape: top-left, top-right, bottom-right, bottom-left,
            // which is quad order 0, 1, 3, 2.
            g.FillPolygon(Brushes.White, new[] { quad[0], quad[1], quad[3], quad[2] });
        }
        var cmd = new PerspectiveImageCommand(Lang, quad);
        cmd.CreateJob().Run(ref bmp, cmd, Rectangle.Empty);
        // The bounding box of the bright pixels. The starting values make the first hit set all
        // four bounds.
        int minX = int.MaxValue, maxX = -1, minY = int.MaxValue, maxY = -1, white = 0;
        for (int y = 0; y < bmp.Height; y++)
            for (int x = 0; x < bmp.Width; x++)
                if (bmp.GetPixel(x, y).R > 128)
                {
                    white++;
                    minX = Math.Min(minX, x); maxX = Math.Max(maxX, x);
                    minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
                }
        // The ranges allow a few pixels of resampling error around 40 and 32.
        Assert.InRange(maxX - minX + 1, 38, 43);
        Assert.InRange(maxY - minY + 1, 30, 35);
        // The box must be at least 95 % white. For 40x32 that means 1216 of 1280 pixels, so a
        // skewed or hollow shape fails.
        Assert.InRange(white, (maxX - minX + 1) * (maxY - minY + 1) * 95 / 100, int.MaxValue);
    }

    [Fact]
    public void PresetsSavedInOneCultureLoadBackInAnother()
    {
        // Deleted first so that LoadPresets can only see what this test saves.
        string presets = Path.Combine(Application.StartupPath, "Presets.xml");
        File.Delete(presets);
        CultureInfo before = Thread.CurrentThread.CurrentCulture;
        try
        {
            // Under de-DE, 12.5 formats as "12,5". Reading it back under the invariant culture
            // shows whether the stored number depends on the culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            var cmd = new RotateFlipImageCommand(Lang, false) { Angle = 12.5f, Crop = true };
            cmd.SavePresets();
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var loaded = new RotateFlipImageCommand(Lang, false);
            loaded.LoadPresets();
            Assert.Equal(12.5f, loaded.Angle);
            Assert.True(loaded.Crop);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = before;
            File.Delete(presets);
        }
    }

    [Fact]
    public void SelectionToolSettingsSavedAndLoadedBack()
    {
        string path = Path.GetTempFileName();
        var settings = new Settings();
        var tool = new RectangleSelectionTool(Lang, settings) { Opacity = 40, Blur = 3, Inverse = true };
        // SaveSettings writes into the Settings object, and Save then writes that object to the
        // file. The new tool is built from a Settings object read back from disk.
        tool.SaveSettings();
        settings.Save(path);
        var read = new Settings();
        read.Load(path);
        var restored = new RectangleSelectionTool(Lang, read);
        Assert.Equal(40, restored.Opacity);
        Assert.Equal(3, restored.Blur);
        Assert.True(restored.Inverse);
        File.Delete(path);
    }

    [Fact]
    public void YesNoQuestionOffersYes()
    {
        // Clicks the box's Yes button once it is shown (its first button when it has no Yes).
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        // Show blocks in a modal loop, which keeps processing timer messages. The tick therefore
        // runs while the box is open and searches the open forms for it.
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms)
            {
                Button first = null, yes = null;
                foreach (Control c in form.Controls)
                    if (c is Button)
                    {
                        first = first ?? (Button)c;
                        // The & is a mnemonic marker in button text and is removed before
                        // comparing.
                        if (c.Text.Replace("&", "") == "Yes") yes = (Button)c;
                    }
                if (first != null)
                {
                    // Stopped before the click so that a later tick cannot click a second box.
                    timer.Stop();
                    (yes ?? first).PerformClick();
                    return;
                }
            }
        };
        timer.Start();
        Assert.Equal(DialogResult.Yes, new Msg(Lang).Show(this, "Continue?", MsgType.YesNo));
    }
}
