/*
 * Writes a small German language pack to the temp folder, loads it and checks lookups. Known text
 * is translated only within its own group; text with no entry, or a group with no entries, comes
 * back unchanged.
 */
using System.IO;
using Languages;
using Xunit;

public class LanguageTests
{
    [Fact]
    public void LoadedPackTranslatesKnownTextAndKeepsUnknownText()
    {
        string file = Path.Combine(Path.GetTempPath(), "Test_de-DE.xml");
        File.WriteAllText(file,
            "<Language code=\"de-DE\" name=\"Deutsch\">" +
            "<Group name=\"Common\"><Eq from=\"Cancel\" to=\"Abbrechen\"/></Group>" +
            "<Group name=\"MainMenu\"><Eq from=\"Close\" to=\"Schließen\"/></Group>" +
            "</Language>");
        Language lang = new Language();
        lang.Load(file);

        // The code is read from the root element's code attribute.
        Assert.Equal("de-DE", lang.LangCode);
        Assert.Equal("Schließen", lang.Translate("Close", "MainMenu"));
        Assert.Equal("Import Photos...", lang.Translate("Import Photos...", "MainMenu"));
        // "Close" has a translation in MainMenu, but an unknown group returns the text as given.
        Assert.Equal("Close", lang.Translate("Close", "NoSuchGroup"));

        // a save that cannot write tells its caller
        Assert.ThrowsAny<IOException>(() => lang.Save(Path.Combine(file, "no-folder", "x.xml"), "Deutsch", "de-DE"));
    }
}
