using System;
using System.Reflection;
using System.Windows.Forms;
using ImagingShop;
using ImagingShop.Dialogs;
using ImagingShop.Wizards;
using ImagingShop.Wizards.Settings;
using static Ui;
using Xunit;

public class StartTests
{
	private static void Click(Form form, string text)
	{
		((IButtonControl)Find(form, c => c is IButtonControl && c.Text == text)).PerformClick();
		Application.DoEvents();
	}

	[Fact]
	public void SettingsWizardWalkedToFinishStoresTrayIconAndSplashChoice()
	{
		// The pages draw the program's Data pictures from beside the running executable (ProgramFolder puts them there).
		MainClass.CommonSettings.ShowSplash = true;
		MainClass.RegSettings.trayIcon = 0;

		using (WizardSheet sheet = new WizardSheet("Settings Wizard", new SettingsPage1_Welcome()))
		{
			sheet.Show();
			((CheckBox)Find(sheet, c => c.Name == "chbDisableSplash")).Checked = true;
			Click(sheet, "Next >");
			((RadioButton)Find(sheet, c => c.Name == "radioButton3")).Checked = true;
			Click(sheet, "Next >");
			Click(sheet, "Next >");
			Click(sheet, "Finish");

			Assert.Equal(DialogResult.OK, sheet.DialogResult);
		}
		Assert.False(MainClass.CommonSettings.ShowSplash);
		Assert.Equal(2, MainClass.RegSettings.trayIcon);
	}

	[Fact]
	public void StartOpensNoWindowWhenTheValidationIsCancelled()
	{
		// The validation dialog comes up modal; it is cancelled as a user would, from its own loop.
		Timer timer = new Timer();
		timer.Interval = 200;
		timer.Tick += delegate
		{
			foreach (Form form in Application.OpenForms)
			{
				if (form is ValidationDialog)
				{
					timer.Stop();
					Click(form, "Cancel");
					return;
				}
			}
		};
		timer.Start();

		// Other tests may have opened the catalogue; the start is judged by what it opens itself.
		FieldInfo mainForm = typeof(MainClass).GetField("mainForm", BindingFlags.NonPublic | BindingFlags.Static);
		FieldInfo dbService = typeof(MainClass).GetField("dbService", BindingFlags.NonPublic | BindingFlags.Static);
		object catalogue = dbService.GetValue(null);
		mainForm.SetValue(null, null);
		dbService.SetValue(null, null);

		MethodInfo main = typeof(MainClass).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
		main.Invoke(null, new object[] { new string[0] });
		timer.Dispose();

		Assert.Null(mainForm.GetValue(null));
		Assert.Null(dbService.GetValue(null));
		dbService.SetValue(null, catalogue);
	}
}
