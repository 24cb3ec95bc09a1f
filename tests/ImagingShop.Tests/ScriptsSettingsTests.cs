/*
 * Exercises scripts, saved settings, the update check, feedback posting and start-up switches. It
 * reaches MainClass's private static fields and its RunParams method through reflection. Field
 * swaps a static field and returns the old value, which each test puts back in a finally block.
 * LocalServer stands in for the web endpoints and records the path and posted body of the last
 * request. Environment variables point the update and feedback URLs at that server and are cleared
 * afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AppInfo;
using ImagingShop;
using ImagingShop.Commands;
using ImagingShop.Forms;
using ImagingShop.Services;
using Microsoft.Win32;
using Xunit;

// Scripts, settings kept over a restart, the update check, feedback and the
// command-line switches, run through the program's own classes.
public class ScriptsSettingsTests
{
	static readonly string Root = Path.Combine(Path.GetTempPath(), "iss16" + Guid.NewGuid().ToString("N"));

	static object Field(string name, object value)
	{
		// Looks up a private static field of MainClass; callers keep the returned old value so
		// they can restore it.
		FieldInfo f = typeof(MainClass).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
		object old = f.GetValue(null);
		f.SetValue(null, value);
		return old;
	}

	/// <summary>MainClass's own start-up switch handling; returns its exit flag.</summary>
	static bool Run(params string[] args)
	{
		// RunParams's second argument is by-ref; Invoke writes its final value back into p, so
		// p[1] holds the exit flag.
		object[] p = { args, false };
		typeof(MainClass).GetMethod("RunParams", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, p);
		return (bool)p[1];
	}

	/// <summary>An HTTP server on 127.0.0.1 that answers every request with Text and keeps the last path and post.</summary>
	sealed class LocalServer : IDisposable
	{
		public readonly string Url;
		public string Text = "", Path, Posted;
		readonly HttpListener listener = new HttpListener();

		public LocalServer()
		{
			// Binding to port 0 lets the system pick a free port, which is then released for the
			// HttpListener to claim.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener.Prefixes.Add(Url);
			listener.Start();
			// A background thread does not keep the test process alive after the tests end.
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			// Closing the listener in Dispose makes GetContext throw, and the empty catch ends the
			// loop.
			try
			{
				while (true)
				{
					HttpListenerContext c = listener.GetContext();
					// Path and Posted hold only the last request; earlier ones are overwritten.
					Path = c.Request.Url.AbsolutePath;
					if (c.Request.HttpMethod == "POST")
						using (StreamReader r = new StreamReader(c.Request.InputStream))
							Posted = WebUtility.UrlDecode(r.ReadToEnd());
					byte[] b = Encoding.UTF8.GetBytes(Text);
					c.Response.OutputStream.Write(b, 0, b.Length);
					c.Response.Close();
				}
			}
			catch { }
		}

		public void Dispose() { listener.Close(); }
	}

	sealed class Provider : IFilterScriptProvider
	{
		public string[] ScriptCategories { get { return new string[0]; } }
		public WelmeRa.Components.IconMenuItem[] FilterMenuItems { get { return null; } }
		public Menu.MenuItemCollection ScriptMenuItems { get { return null; } }
		public bool StopRecording() { return true; }
	}

	[Fact]
	public void RecordedScriptIsSavedAndLoadsBackIntoTheRunScriptMenu()
	{
		ScriptLogForm log = new ScriptLogForm(new MenuItem("Script Log"), new Provider(), new ImageList());
		log.AddCommand(new NegativeImageCommand());
		log.AddCommand(new GreyscaleImageCommand());
		ScriptCommand script = log.Script;
		script.Name = "Neg";
		script.Category = "Tests";
		// The path may use '\' separators, so it is changed to '/' wherever the file system is
		// used.
		string file = MainClass.ApplicationInfo.GetApplicationDataPath(false) + MainClass.PATH_SCRIPTS + "Neg.xml";
		Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file.Replace('\\', '/')));
		script.Save(file);
		// a broken script beside it gets no item and is kept
		string broken = file.Replace('\\', '/').Replace("Neg.xml", "Broken.xml");
		// "<Script" is not well-formed XML, so it cannot load as a script.
		File.WriteAllText(broken, "<Script");

		// Building the menu reads the scripts folder. The first category item is "Tests", and its
		// first child carries the loaded ScriptCommand in Tag.
		MenuScript menu = new MenuScript(new bool[100], null);
		Assert.True(File.Exists(file.Replace('\\', '/')));
		Assert.True(File.Exists(broken));
		Assert.Equal("Tests", menu.ScriptMenuItems[0].Text);
		ScriptCommand loaded = (ScriptCommand)((WelmeRa.Components.IconMenuItem)menu.ScriptMenuItems[0].MenuItems[0]).Tag;
		Assert.Equal("Neg", loaded.Name);
		Assert.Equal(2, loaded.Commands.Length);
		Assert.IsType<NegativeImageCommand>(loaded.Commands[0]);
		Assert.IsType<GreyscaleImageCommand>(loaded.Commands[1]);
	}

	[Fact]
	public void SettingsAndToolBarLayoutAreKeptOverARestart()
	{
		Directory.CreateDirectory(Root);
		string file = System.IO.Path.Combine(Root, "Settings.xml");
		bool[] layout = { false, true, false, true, true };
		MainClass.CommonSettings.UpdatePeriod = UpdatePeriod.Never;
		MainClass.CommonSettings.ShowSplash = false;
		MainClass.CommonSettings.Save();
		MainClass.Settings.SetItemValue("MainForm", "MenuItems", layout);
		MainClass.Settings.SetItemValue("MainForm", "ToolBarLarge", true);
		MainClass.Settings.Save(file);

		// the next start reads them into fresh objects
		CommandInterface.Settings settings = new CommandInterface.Settings();
		// The swap comes after both saves, so the values written come from the old objects and the
		// reads start from fresh ones.
		object oldSettings = Field("settings", settings), oldCommon = Field("commonSettings", new CommonSettings());
		try
		{
			settings.Load(file);
			MainClass.CommonSettings.Load();
			Assert.Equal(UpdatePeriod.Never, MainClass.CommonSettings.UpdatePeriod);
			Assert.False(MainClass.CommonSettings.ShowSplash);
			Assert.False(MainClass.CommonSettings.FirstRun);
			Assert.Equal(layout, (bool[])settings.GetItemValue("MainForm", "MenuItems", typeof(bool[]), new bool[0]));
			Assert.True((bool)settings.GetItemValue("MainForm", "ToolBarLarge", typeof(bool), false));
		}
		finally
		{
			Field("settings", oldSettings);
			Field("commonSettings", oldCommon);
		}
	}

	/// <summary>
	/// Five by-ref parameters (string, DateTime, string, string, DateTime) pick the CheckUpdate
	/// overload to call.
	/// </summary>
	static readonly Type[] CheckUpdateTypes = { typeof(string).MakeByRefType(), typeof(DateTime).MakeByRefType(), typeof(string).MakeByRefType(), typeof(string).MakeByRefType(), typeof(DateTime).MakeByRefType() };

	static string CheckUpdate(string served, object[] p)
	{
		using (LocalServer server = new LocalServer())
		{
			server.Text = served;
			Environment.SetEnvironmentVariable("IMAGINGSHOP_UPDATE_URL", server.Url + "update/");
			try
			{
				MethodInfo m = typeof(UpdateService).GetMethod("CheckUpdate", BindingFlags.NonPublic | BindingFlags.Instance, null, CheckUpdateTypes, null);
				// The invoked method fills p in place with the served version, date, notes and the
				// program's own version.
				string result = m.Invoke(new UpdateService(), p).ToString();
				// Every check must request the English-US file below the redirected base URL.
				Assert.Equal("/update/update_en-us.txt", server.Path);
				return result;
			}
			finally { Environment.SetEnvironmentVariable("IMAGINGSHOP_UPDATE_URL", null); }
		}
	}

	[Fact]
	public void UpdateCheckReadsTheServedFileAndComparesVersions()
	{
		object[] p = { null, DateTime.MinValue, null, null, DateTime.MinValue };
		// The served lines are version, year, month, day, then the notes. So p[0] is "1.40", p[1]
		// is 15 March 2008, p[2] is the remaining text, and p[3] is the program's "1.32".
		Assert.Equal("Available", CheckUpdate("1.40\n2008\n3\n15\nNew filters.\n", p));
		Assert.Equal("1.40", p[0]);
		Assert.Equal(new DateTime(2008, 3, 15), p[1]);
		Assert.Equal("New filters.\n", p[2]);
		Assert.Equal("1.32", p[3]);

		// the same version and date as the program's: nothing new; a later date alone is news
		Assert.Equal("NotAvailable", CheckUpdate("1.32\n2007\n5\n28\n", new object[5]));
		Assert.Equal("Available", CheckUpdate("1.32\n2007\n6\n1\n", new object[5]));
		Assert.Equal("Error", CheckUpdate("garbage", new object[5]));
	}

	[Fact]
	public void CommandLineSwitchesDoTheirWork()
	{
		// /addextension <lang> <text>: the language, the AutoPlay handler and the file types
		Assert.True(Run("/addextension", "en-US", "Show_pictures"));
		string dir = "", lang = "";
		MainClass.ApplicationInfo.GetApplicationLanguage(ref dir, ref lang, false);
		Assert.Equal("en-US", lang);
		using (RegistryKey k = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\Handlers\ImagingShopPicturesOnArrival"))
			Assert.Equal("Show pictures", k.GetValue("Action"));
		using (RegistryKey k = Registry.ClassesRoot.OpenSubKey(@"ImagingShop.AutoPlay\shell\Show\Command"))
			Assert.Contains("\"-show\" \"%1\"", (string)k.GetValue(""));

		// /removeextension: the associations and the temp folder go
		string temp = System.IO.Path.Combine(Root, "temp") + "/";
		Directory.CreateDirectory(temp);
		File.WriteAllText(temp + "x.png", "x");
		// Pointing tempDirectory at this run's folder lets /removeextension delete that folder and
		// nothing else.
		object oldTemp = Field("tempDirectory", temp);
		// the catalogue that the other tests of this run use is kept: "Delete photo database?" No
		System.Windows.Forms.Timer no = new System.Windows.Forms.Timer { Interval = 200 };
		// Clicks a button labelled No (with '&' removed) on a modal form, then returns after the
		// first click.
		no.Tick += delegate
		{
			foreach (Form form in Application.OpenForms)
				foreach (Control c in form.Controls)
					if (form.Modal && c is Button && c.Text.Replace("&", "") == "No")
					{
						((Button)c).PerformClick();
						return;
					}
		};
		no.Start();
		try { Assert.True(Run("/removeextension")); }
		finally { Field("tempDirectory", oldTemp); no.Dispose(); }
		Assert.Null(Registry.ClassesRoot.OpenSubKey(@"ImagingShop.AutoPlay"));
		Assert.Null(Registry.ClassesRoot.OpenSubKey("ImagingShop.jpg"));
		Assert.False(Directory.Exists(temp));

		// /maketrial [days]: a trial of that length, where none has begun yet (it leaves one that has begun
		// alone; a start of the program by another test begins the 30-day trial in this run's data folder)
		string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
		// A fresh XDG_DATA_HOME means no trial has begun there, so /maketrial 10 can set the
		// length.
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
		int left = 0;
		try
		{
			Assert.True(Run("/maketrial", "10"));
			// Passing 30 still leaves 10 days, so the stored length wins over the argument.
			Assert.True(new TrialInfo().CheckExpiration(30, ref left));
		}
		finally { Environment.SetEnvironmentVariable("XDG_DATA_HOME", data); }
		Assert.Equal(10, left);

		// /safe does not exit; the program starts without plug-ins
		try
		{
			// /safe returns false, so start-up goes on; the safeMode field is reset afterwards.
			Assert.False(Run("/safe", "a.jpg"));
			Assert.True(MainClass.SafeMode);
		}
		finally { Field("safeMode", false); }

		// /globalsettings true|false: the flag is stored for every user
		Assert.True(Run("/globalsettings", "true"));
		Assert.True(MainClass.ApplicationInfo.GetGlobalSettings());
		Assert.True(Run("/globalsettings", "false"));
		Assert.False(MainClass.GlobalSettings);
		Assert.False(MainClass.ApplicationInfo.GetGlobalSettings());
	}

	[Fact]
	public void AppFeedbackSwitchPostsTheMessageToTheFeedbackSetting()
	{
		using (LocalServer server = new LocalServer())
		{
			Environment.SetEnvironmentVariable("IMAGINGSHOP_FEEDBACK_URL", server.Url + "feedback");
			// Underscores come through as spaces and '|' as a CRLF line break in the posted
			// message.
			try { Assert.False(Run("/appfeedback", "It_crashed|at_start")); }
			finally { Environment.SetEnvironmentVariable("IMAGINGSHOP_FEEDBACK_URL", null); }
			Assert.Equal("/feedback", server.Path);
			Assert.Contains("message=It crashed\r\nat start", server.Posted);
		}
	}
}
