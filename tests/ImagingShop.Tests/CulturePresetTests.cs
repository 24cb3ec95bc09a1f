using System.Globalization;
using System.IO;
using System.Threading;
using CommandInterface;
using ImagingShop.Commands;
using Xunit;

// Issue 4: a script saved under a comma-decimal culture loads the same gamma under another.
public class CulturePresetTests
{
	[Fact]
	public void ScriptGammaSurvivesAChangeOfCulture()
	{
		AdjustGammaImageCommand gamma = new AdjustGammaImageCommand();
		gamma.Gamma = 1.5;
		ScriptCommand script = new ScriptCommand(new ICommand[] {gamma});
		string path = Path.Combine(Path.GetTempPath(), "CulturePresetTests.script.xml");
		CultureInfo old = Thread.CurrentThread.CurrentCulture;
		try
		{
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			script.Save(path);
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			ScriptCommand loaded = new ScriptCommand();
			loaded.Load(path);
			Assert.Equal(1.5, ((AdjustGammaImageCommand)loaded.Commands[0]).Gamma);
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = old;
			File.Delete(path);
		}
	}
}
