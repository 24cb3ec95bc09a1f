using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The tray agent: its menu starts the stored ImagingShop path or hands the web address to the desktop;
// Close and a second start with -kill end it.
public class AgentTests
{
	static readonly Type AgentType = typeof(Agent.MainClass).Assembly.GetType("Agent.Agent");

	static string NewDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "agent-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>A program named name in dir that appends its name and arguments to the file record.</summary>
	static string Recorder(string dir, string name, string record)
	{
		string path = Path.Combine(dir, name);
		File.WriteAllText(path, "#!/bin/sh\necho \"" + name + " $*\" >> '" + record + "'\n");
		Process.Start("chmod", "+x '" + path + "'").WaitForExit();
		return path;
	}

	static void Click(string text)
	{
		NotifyIcon icon = (NotifyIcon)AgentType.GetField("notifyIcon").GetValue(null);
		foreach (MenuItem item in icon.ContextMenu.MenuItems)
			if (item.Text == text)
				item.PerformClick();
	}

	[Fact]
	public void MenuStartsTheStoredPathAndHandsGoOnlineToTheDesktop()
	{
		string dir = NewDir(), record = Path.Combine(dir, "record.txt");
		string imagingShop = Recorder(dir, "imagingshop", record);
		Recorder(dir, "xdg-open", record);
		string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), path = Environment.GetEnvironmentVariable("PATH");
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
		Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
		try
		{
			new AppInfo.AppInfo().SetApplicationPath(imagingShop, false);
			Activator.CreateInstance(AgentType, true);
			Click("Run ImagingShop...");
			Click("Import Photos...");
			Click("Go Online...");
			for (int n = 0; n < 100 && (!File.Exists(record) || File.ReadAllLines(record).Length < 3); n++)
				Thread.Sleep(100);
		}
		finally
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
			Environment.SetEnvironmentVariable("PATH", path);
		}
		string[] lines = File.ReadAllLines(record);
		Array.Sort(lines);
		Assert.Equal(new[] { "imagingshop ", "imagingshop -import", "xdg-open http://www.vendor-site.example" }, lines);
	}

	[Fact]
	public void CloseAndASecondStartWithKillEndTheAgent()
	{
		// Close ends the agent's message loop.
		Activator.CreateInstance(AgentType, true);
		bool closed = true;
		System.Windows.Forms.Timer close = new System.Windows.Forms.Timer { Interval = 300 };
		close.Tick += (s, e) => { close.Stop(); Click("Close"); };
		System.Windows.Forms.Timer limit = new System.Windows.Forms.Timer { Interval = 20000 };
		limit.Tick += (s, e) => { limit.Stop(); closed = false; Application.ExitThread(); };
		close.Start();
		limit.Start();
		Application.Run();
		limit.Stop();
		Assert.True(closed);

		// Agent.exe -kill makes the running agent exit; both run with a home of their own.
		string home = NewDir();
		Func<string, Process> start = args =>
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(Agent.MainClass).Assembly.Location + "\" " + args) { UseShellExecute = false };
			info.EnvironmentVariables["HOME"] = home;
			info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, ".config");
			info.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(home, ".local/share");
			return Process.Start(info);
		};
		using (Process agent = start(""))
		{
			// A -kill sent before the agent listens finds no agent, so it is sent again until one ends it.
			for (int n = 0; n < 15 && !agent.HasExited; n++)
			{
				Thread.Sleep(1000);
				using (Process kill = start("-kill"))
					Assert.True(kill.WaitForExit(20000));
				agent.WaitForExit(2000);
			}
			bool ended = agent.HasExited;
			if (!ended)
				agent.Kill();
			Assert.True(ended);
		}
	}
}
