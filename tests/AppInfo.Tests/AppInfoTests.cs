/*
 * Checks three things: settings written through one AppInfo instance are read back by a fresh
 * instance, ValidateKey turns down malformed and wrong serials, and a new trial file passes its
 * expiration check. The two tests that write real per-user files run inside KeepingFile, so the
 * user's own files are moved aside first and put back afterwards.
 */
using System;
using System.IO;
using Xunit;

public class AppInfoTests
{
    // The settings of the user who runs the tests are put back afterwards.
    private static void KeepingFile(string path, Action action)
    {
        // A null here means no file existed, so the finally block deletes whatever the test
        // created instead of restoring anything.
        byte[] old = File.Exists(path) ? File.ReadAllBytes(path) : null;
        if (old != null) File.Delete(path);
        try { action(); }
        finally
        {
            if (old != null) File.WriteAllBytes(path, old);
            else if (File.Exists(path)) File.Delete(path);
        }
    }

    [Fact]
    public void LanguageAndTrayIconAreReadBackAsWritten()
    {
        AppInfo.AppInfo info = new AppInfo.AppInfo();
        // Backslashes are turned into slashes so that the combined path also works on Linux.
        string file = Path.Combine(info.GetApplicationDataPath(false).Replace('\\', '/'), "AppSettings.xml");
        KeepingFile(file, () =>
        {
            info.SetApplicationLanguage("/opt/lang/", "de-DE", false);
            info.SetTrayIcon(2, false);

            // A second instance reads the values, so they are not taken from the writer's own
            // fields.
            AppInfo.AppInfo other = new AppInfo.AppInfo();
            string dir = "", code = "";
            // Starts at -1 so that a value that was never read fails the assertion for 2.
            int icon = -1;
            other.GetApplicationLanguage(ref dir, ref code, false);
            other.GetTrayIcon(ref icon, false);
            Assert.Equal("/opt/lang/", dir);
            Assert.Equal("de-DE", code);
            Assert.Equal(2, icon);
            Assert.True(File.Exists(file));
        });
    }

    [Fact]
    public void ValidationRefusesMalformedAndWrongSerials()
    {
        AppInfo.ValidationService service = new AppInfo.ValidationService();
        Assert.False(service.ValidateKey(""));
        Assert.False(service.ValidateKey("ABC-123"));
        Assert.False(service.ValidateKey("ABCD-EFGH-IJKL-MNOP"));
    }

    [Fact]
    public void NewTrialPassesTheExpirationCheck()
    {
        string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ImagingShop", "Trial_132.dat");
        KeepingFile(file, () =>
        {
            AppInfo.TrialInfo trial = new AppInfo.TrialInfo();
            // The trial was created moments ago, so all 30 of its 30 days are still left.
            Assert.True(trial.CreateTrialDataFile(30));
            int daysLeft = 0;
            Assert.True(trial.CheckExpiration(30, ref daysLeft));
            Assert.Equal(30, daysLeft);
        });
    }
}
