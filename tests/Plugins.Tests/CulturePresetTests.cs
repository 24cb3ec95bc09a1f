using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using CommandInterface;
using Languages;
using Xunit;

// Issue 4: a plug-in's settings written (ToXML) under a comma-decimal culture load back, as the
// presets file's attributes are read, under another culture.
public class CulturePresetTests
{
	[Fact]
	public void FractionalRadiusSurvivesAChangeOfCulture()
	{
		GaussianBlur.GaussianBlur plugin = new GaussianBlur.GaussianBlur();
		GaussianBlur.GaussianBlurCommand cmd = (GaussianBlur.GaussianBlurCommand)plugin.CreateCommand(new Language());
		cmd.Radius = 2.5;
		CultureInfo old = Thread.CurrentThread.CurrentCulture;
		StringWriter text = new StringWriter();
		try
		{
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			XmlTextWriter writer = new XmlTextWriter(text);
			cmd.ToXML(writer);
			writer.Flush();
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			XmlTextReader reader = new XmlTextReader(new StringReader(text.ToString()));
			reader.MoveToContent();
			List<string> names = new List<string>(), values = new List<string>();
			for (bool more = reader.MoveToFirstAttribute(); more; more = reader.MoveToNextAttribute())
			{
				names.Add(reader.Name);
				values.Add(reader.Value);
			}
			GaussianBlur.GaussianBlurCommand loaded = (GaussianBlur.GaussianBlurCommand)plugin.CreateCommand(new Language());
			loaded.SetPreset(new Preset(names.ToArray(), values.ToArray()));
			Assert.Equal(2.5, loaded.Radius);
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = old;
		}
	}
}
