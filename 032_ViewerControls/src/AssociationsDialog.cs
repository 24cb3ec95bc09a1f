/*
 * Hosts an AssociationsControl in a fixed dialog and writes its changes only when OK succeeds. The
 * control gets the ImagingShop path read from the global settings as well as exePath. Cancel
 * closes through its DialogResult alone, so nothing is written on that path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Languages;

namespace ViewerControls
{
	/// <summary>
	/// The viewer's file associations: the checked types open in the viewer (exePath).
	/// </summary>
	public sealed class AssociationsDialog : Form
	{
		private AssociationsControl associationsCtrl;
		private Language language;

		public AssociationsDialog(string iconPath, string exePath, Language language)
		{
			this.language = language;

			Name = "AssociationsDialog";
			Text = "Set file associations";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(312, 444);

			AppInfo.AppInfo appInfo = new AppInfo.AppInfo();
			// The ImagingShop path is looked up here rather than passed in, because the control
			// needs it alongside exePath.
			string imagingShopPath = appInfo.GetApplicationPath(appInfo.GetGlobalSettings());

			// Passing false picks the viewer side of the control's choice between the two
			// programs.
			associationsCtrl = new AssociationsControl(iconPath, imagingShopPath, exePath, false, language);
			associationsCtrl.Location = new Point(0, 0);
			associationsCtrl.Parent = this;

			Button bOK = new Button();
			bOK.Text = "OK";
			bOK.Bounds = new Rectangle(148, 412, 76, 24);
			bOK.Parent = this;
			// bOK has no DialogResult of its own, so Enter and clicks both go through
			// ButtonOKOnClick.
			bOK.Click += new EventHandler(ButtonOKOnClick);

			Button bCancel = new Button();
			bCancel.Text = "Cancel";
			bCancel.DialogResult = DialogResult.Cancel;
			bCancel.Bounds = new Rectangle(228, 412, 76, 24);
			bCancel.Parent = this;

			AcceptButton = bOK;
			CancelButton = bCancel;

			if (language != null)
				language.Translate(this, Name);
		}

		private void ButtonOKOnClick(object obj, EventArgs ea)
		{
			try
				{
				associationsCtrl.SaveChanges();
				}
			catch (Exception e)
				{
				// Any exception from SaveChanges is shown, and the method returns before
				// DialogResult is set, so the dialog stays open for another try or Cancel.
				MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
				}
			DialogResult = DialogResult.OK;
		}
	}
}
