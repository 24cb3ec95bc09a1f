using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ImagingShop.Controls;
using ImagingShop.Dialogs;
using ImagingShop.Forms;
using ImagingShop.Wizards;
using static Ui;
using Xunit;

// The start of ImagingShop as a user meets it: the program's Main run with its arguments, each start in a
// domain of its own (as in a process of its own), the validation dialog answered by its "Trial Run".
public class StartJobsTests
{
	/// <summary>One start of the program; the user answers its dialogs and notes what they showed.</summary>
	public sealed class Start : MarshalByRefObject
	{
		readonly List<string> seen = new List<string>();
		Form form;

		public void Run(string exe, string[] args)
		{
			HashSet<Form> done = new HashSet<Form>();
			System.Windows.Forms.Timer user = new System.Windows.Forms.Timer { Interval = 200 };
			user.Tick += delegate
			{
				foreach (Form f in new List<Form>(Forms()))
				{
					if (!f.Visible || !done.Add(f))
						continue;
					if (f is MainForm)
						form = f;
					else if (f is ValidationDialog)
					{
						IButtonControl trial = (IButtonControl)Find(f, c => c.Text == "Trial Run");
						if (((Control)trial).Enabled)
							f.BeginInvoke((Action)trial.PerformClick);
						else
						{
							seen.Add("Trial Run disabled");
							f.BeginInvoke((Action)((IButtonControl)Find(f, c => c.Text == "Cancel")).PerformClick);
						}
					}
					else if (f is WizardSheet)
					{
						seen.Add(f.Text);
						f.BeginInvoke((Action)((IButtonControl)Find(f, c => c.Text == "Cancel")).PerformClick);
					}
					else
						done.Remove(f);
				}
			};
			user.Start();
			try
			{
				AppDomain.CurrentDomain.ExecuteAssembly(exe, args);
			}
			catch (Exception e)
			{
				seen.Add(e.GetBaseException().Message);
			}
			user.Stop();
		}

		static IEnumerable<Form> Forms()
		{
			foreach (Form f in Application.OpenForms)
				yield return f;
		}

		public bool Shown { get { return form != null; } }

		public string[] Seen { get { lock (seen) return seen.ToArray(); } }

		/// <summary>The folder of the files tab and the names selected in it, from the main window's thread.</summary>
		public string Showing()
		{
			return (string)form.Invoke((Func<string>)delegate
			{
				Application.DoEvents();
				ImagingTabControl tabs = (ImagingTabControl)typeof(MainForm).GetField("tabControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				FilesTab files = (FilesTab)tabs.SelectedControl;
				string text = files.CurrentDirectory + ":";
				foreach (ImagingShop.Controls.Thumbnail thumb in files.ThumbnailControl.Thumbnails)
					if (thumb.Selected)
						text += " " + Path.GetFileName(thumb.Path);
				return text;
			});
		}

		public void Close()
		{
			form.BeginInvoke((MethodInvoker)form.Close);
		}

		public override object InitializeLifetimeService() { return null; }
	}

	/// <summary>Starts ImagingShop.exe with args in a domain of its own, on a thread of its own.</summary>
	static Start Launch(out Thread thread, params string[] args)
	{
		// The new domain loads the very files this one does (unshadowed: see tests/Directory.Build.props), as Mono's
		// domains share assemblies by name.
		string exe = typeof(MainForm).Assembly.Location;
		AppDomain domain = AppDomain.CreateDomain("ImagingShop " + Guid.NewGuid().ToString("N"), null, AppDomain.CurrentDomain.SetupInformation);
		Start start = (Start)domain.CreateInstanceFromAndUnwrap(typeof(Start).Assembly.Location, typeof(Start).FullName);
		thread = new Thread(() => start.Run(exe, args));
		thread.SetApartmentState(ApartmentState.STA);
		thread.IsBackground = true;
		thread.Start();
		return start;
	}

	static bool Until(Func<bool> done)
	{
		for (int n = 0; n < 600 && !done(); n++)
			Thread.Sleep(100);
		return done();
	}

	/// <summary>Runs body with the home, data and settings folders of the program in a new temporary folder; the current folder is restored after it.</summary>
	static void InHome(Action<string> body)
	{
		string home = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(home);
		string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME"), config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		string current = Environment.CurrentDirectory;
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
		try { body(home); }
		finally
		{
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
			Environment.CurrentDirectory = current;
		}
	}

	[Fact]
	public void TrialRunOpensTheMainWindowWhichTakesTheArgumentsOfLaterStarts()
	{
		InHome(home =>
		{
			string folder = Path.Combine(home, "pictures"), other = Path.Combine(home, "other");
			Directory.CreateDirectory(folder);
			Directory.CreateDirectory(other);
			foreach (string name in new[] { "a.png", "b.png" })
				using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(8, 8))
					bmp.Save(Path.Combine(folder, name));

			// The first start, with a file named from its folder: Trial Run, then the main window shows the file's
			// folder with the file selected.
			Thread first, second;
			Environment.CurrentDirectory = folder;
			Start main = Launch(out first, "b.png");
			Assert.True(Until(() => main.Shown), string.Join("|", main.Seen));
			Assert.Equal(folder + ": b.png", main.Showing());

			// A second start hands its arguments to the first and ends: -show <folder> (named from the current
			// folder), then -import.
			Start start = Launch(out second, "-show", "../other");
			Assert.True(Until(() => !second.IsAlive));
			Assert.False(start.Shown);
			Assert.Equal(other + ":", main.Showing());
			start = Launch(out second, "-import");
			Assert.True(Until(() => !second.IsAlive));
			// The first start showed the settings wizard (a first run); -import the import wizard.
			Assert.Equal(new[] { "Settings Wizard", "Import Wizard" }, main.Seen);

			main.Close();
			Assert.True(Until(() => !first.IsAlive));
		});
	}

	[Fact]
	public void AnExpiredTrialLeavesTrialRunDisabled()
	{
		InHome(home =>
		{
			// A trial of no days (the program's own /maketrial switch) has run out at once.
			Thread thread;
			Launch(out thread, "/maketrial", "0");
			Assert.True(Until(() => !thread.IsAlive));
			Thread.Sleep(1100); // the trial file keeps its times to the second
			Start start = Launch(out thread);
			Assert.True(Until(() => !thread.IsAlive));
			Assert.Equal(new[] { "Trial Run disabled" }, start.Seen);
			Assert.False(start.Shown);
		});
	}
}
