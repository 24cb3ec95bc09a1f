using System.IO;
using System.Windows.Forms;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("ProgramFolder", "ImagingShop.Tests")]

/// <summary>
/// The test framework of this assembly: before any of its tests runs, it puts the program's Data folder (bin/Data)
/// beside the running executable, the test host, where the program reads it (Application.StartupPath).
/// </summary>
public class ProgramFolder : XunitTestFramework
{
	public ProgramFolder(IMessageSink messageSink) : base(messageSink)
	{
		string data = Path.Combine(Application.StartupPath, "Data");
		Directory.CreateDirectory(data);
		foreach (string file in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(typeof(ProgramFolder).Assembly.Location), "../../../bin/Data")))
			File.Copy(file, Path.Combine(data, Path.GetFileName(file)), true);
	}
}
