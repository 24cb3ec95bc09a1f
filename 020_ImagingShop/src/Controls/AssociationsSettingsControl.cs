/*
 * Wraps one AssociationsControl as a fixed-size settings tab that does not stretch. The tab
 * reports the 312 by 404 size set here. Validate always passes, ApplyChanges asks the inner
 * control to save its changes, and CancelChanges and SetDefaults do nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ViewerControls;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Settings tab of the file associations (the same control as the settings wizard page).
	/// </summary>
	public sealed class AssociationsSettingsControl : UserControl, IInfoProviderControl
	{
		private const int DEFAULT_WIDTH = 312;
		private const int DEFAULT_HEIGHT = 404;

		private AssociationsControl associationsCtrl;

		public string TabName
		{
			get { return MainClass.Language.Translate("Associations", this.Name); }
		}

		public int DefaultWidth
		{
			get { return DEFAULT_WIDTH; }
		}

		public int DefaultHeight
		{
			get { return DEFAULT_HEIGHT; }
		}

		public bool StretchMe
		{
			get { return false; }
		}

		public AssociationsSettingsControl()
		{
			this.Name = "AssociationsSettingsControl";
			this.Size = new Size(DEFAULT_WIDTH, DEFAULT_HEIGHT);

			// The inner control gets the executable, the executable with ",0" (the path,index form
			// Windows uses for an icon), Viewer.exe in the startup folder, and AssociationsApp.
			// AssociationsApp is read only once here, when the control is built.
			associationsCtrl = new AssociationsControl(Application.ExecutablePath + ",0", Application.ExecutablePath, Application.StartupPath + "\\Viewer.exe", MainClass.CommonSettings.AssociationsApp, MainClass.Language);
			associationsCtrl.Location = new Point(0, 0);
			associationsCtrl.Parent = this;
		}

		public bool Validate(ref string message)
		{
			return true;
		}

		public void ApplyChanges()
		{
			associationsCtrl.SaveChanges();
		}

		public void CancelChanges()
		{
		}

		public void SetDefaults()
		{
		}
	}
}
