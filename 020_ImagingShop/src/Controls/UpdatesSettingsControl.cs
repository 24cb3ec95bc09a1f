/*
 * Settings tab for the update check: a drop-down of how often to check, a label with the time of
 * the last check and a Check Now button. The drop-down index is the UpdatePeriod value. It is read
 * from CommonSettings when the tab is built and written back only by ApplyChanges, so
 * CancelChanges has nothing to undo. Check Now runs the check at once and stores the current time
 * as the last check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Controls;

using ImagingShop.Services;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Settings tab of the update check: how often the program looks for a new version at start,
	/// and a check now.
	/// </summary>
	public sealed class UpdatesSettingsControl : UserControl, IInfoProviderControl
	{
		private const int DEFAULT_WIDTH = 304;
		private const int DEFAULT_HEIGHT = 104;

		/// <summary>
		/// In the order of UpdatePeriod.
		/// </summary>
		private static readonly string[] PERIODS = { "Every start", "Every day", "Every week", "Every month", "Every year", "Never" };

		private ComboBox cbPeriod;
		private Label lLast;

		public string TabName
		{
			get { return MainClass.Language.Translate("Updates", this.Name); }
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
			get { return true; }
		}

		public UpdatesSettingsControl()
		{
			this.Name = "UpdatesSettingsControl";
			this.Size = new Size(DEFAULT_WIDTH, DEFAULT_HEIGHT);

			Label lPeriod = new Label();
			lPeriod.Name = "lPeriod";
			lPeriod.Text = "Check for updates:";
			lPeriod.Bounds = new Rectangle(8, 8, 288, 16);
			lPeriod.Parent = this;

			cbPeriod = new ComboBox();
			cbPeriod.DropDownStyle = ComboBoxStyle.DropDownList;
			cbPeriod.Bounds = new Rectangle(8, 26, 288, 21);
			// Items are added in PERIODS order, so item index n is UpdatePeriod n; reordering
			// either one breaks the casts in the constructor, ApplyChanges and SetDefaults.
			foreach(string period in PERIODS)
				cbPeriod.Items.Add(MainClass.Language.Translate(period, this.Name));
			cbPeriod.Parent = this;

			lLast = new Label();
			lLast.Bounds = new Rectangle(8, 52, 288, 16);
			lLast.Parent = this;

			Panel pCheck = new Panel();
			pCheck.Bounds = new Rectangle(176, 72, 120, 24);
			pCheck.Parent = this;
			PushButton bCheck = new PushButton("Check Now");
			bCheck.Dock = DockStyle.Fill;
			bCheck.Parent = pCheck;

			MainClass.Language.Translate(this, this.Name);
			cbPeriod.SelectedIndex = (int)MainClass.CommonSettings.UpdatePeriod;
			UpdateLast();

			bCheck.Click += new EventHandler(ButtonCheckOnClick);
		}

		private void UpdateLast()
		{
			DateTime last = MainClass.CommonSettings.LastUpdate;
			// DateTime.MinValue stands for no check yet and shows as a dash.
			lLast.Text = MainClass.Language.Translate("Last check:", this.Name) + " " + (last == DateTime.MinValue ? "-" : last.ToString());
		}

		private void ButtonCheckOnClick(object obj, EventArgs ea)
		{
			UpdateService updateService = new UpdateService();
			updateService.CheckDownloadUpdate(false);
			// The time is stored once CheckDownloadUpdate returns, and the label is then refreshed
			// from the stored value.
			MainClass.CommonSettings.LastUpdate = DateTime.Now;
			UpdateLast();
		}

		public bool Validate(ref string message)
		{
			return true;
		}

		public void ApplyChanges()
		{
			MainClass.CommonSettings.UpdatePeriod = (UpdatePeriod)cbPeriod.SelectedIndex;
		}

		public void CancelChanges()
		{
		}

		public void SetDefaults()
		{
			// Only the drop-down changes here; the setting itself is written when ApplyChanges
			// runs.
			cbPeriod.SelectedIndex = (int)UpdatePeriod.EveryWeek;
		}
	}
}
