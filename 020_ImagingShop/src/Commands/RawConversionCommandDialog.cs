/*
 * Fills the controls from the stored settings when built, turns the controls into a
 * RawConversionCommand on demand, and stores the controls back only when the dialog closes with
 * OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WelmeRa.Controls;
using WelmeRa.Forms;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Asks for the settings of a RAW conversion; CreateCommand returns them after OK. The choice
	/// is kept in the settings for the next time.
	/// </summary>
	public sealed class RawConversionCommandDialog : Form
	{
		private CheckBox chbCameraWhiteBalance;
		private CheckBox chbAutoWhiteBalance;
		private CheckBox chbHalfSize;
		private Label label1;
		private ComboBox cbQuality;
		private Panel pBrightness;
		private Panel pOK;
		private Panel pCancel;
		private TrackBoxText tbtBrightness;

		public RawConversionCommandDialog()
		{
			InitializeComponent();

			new FenviriaForm(this, pOK, pCancel, null, null);

			tbtBrightness = new TrackBoxText("Brightness", 0.1, 4);
			tbtBrightness.Round = 1;
			tbtBrightness.Dock = DockStyle.Fill;
			tbtBrightness.Parent = pBrightness;

			// Item order matches Quality 0 to 3, so SelectedIndex maps straight onto the command.
			// The items must be added before SelectedIndex is set below, since setting index 3 on
			// an empty list throws.
			cbQuality.Items.AddRange(new object[] {"Bilinear", "VNG", "PPG", "AHD"});

			// Settings are keyed by the form's Name; the defaults match those of
			// RawConversionCommand (true, false, false, 3, 1.0).
			chbCameraWhiteBalance.Checked = (bool)MainClass.Settings.GetItemValue(Name, "CameraWhiteBalance", typeof(bool), true);
			chbAutoWhiteBalance.Checked = (bool)MainClass.Settings.GetItemValue(Name, "AutoWhiteBalance", typeof(bool), false);
			chbHalfSize.Checked = (bool)MainClass.Settings.GetItemValue(Name, "HalfSize", typeof(bool), false);
			cbQuality.SelectedIndex = (int)MainClass.Settings.GetItemValue(Name, "Quality", typeof(int), 3);
			tbtBrightness.Value = (double)MainClass.Settings.GetItemValue(Name, "Brightness", typeof(double), 1.0);

			MainClass.Language.Translate(this, Name);
		}

		/// <summary>
		/// A command with the settings shown in the dialog.
		/// </summary>
		public RawConversionCommand CreateCommand()
		{
			RawConversionCommand cmd = new RawConversionCommand();
			cmd.CameraWhiteBalance = chbCameraWhiteBalance.Checked;
			cmd.AutoWhiteBalance = chbAutoWhiteBalance.Checked;
			cmd.HalfSize = chbHalfSize.Checked;
			// The Quality setter clamps to 0..3, so an index of -1 with nothing selected becomes
			// 0.
			cmd.Quality = cbQuality.SelectedIndex;
			cmd.Brightness = tbtBrightness.Value;
			return cmd;
		}

		protected override void OnClosed(EventArgs ea)
		{
			// Closing with Cancel leaves the stored settings as they were.
			if (DialogResult == DialogResult.OK)
			{
				MainClass.Settings.SetItemValue(Name, "CameraWhiteBalance", chbCameraWhiteBalance.Checked);
				MainClass.Settings.SetItemValue(Name, "AutoWhiteBalance", chbAutoWhiteBalance.Checked);
				MainClass.Settings.SetItemValue(Name, "HalfSize", chbHalfSize.Checked);
				MainClass.Settings.SetItemValue(Name, "Quality", cbQuality.SelectedIndex);
				MainClass.Settings.SetItemValue(Name, "Brightness", tbtBrightness.Value);
			}
			base.OnClosed(ea);
		}

		private void InitializeComponent()
		{
			this.chbCameraWhiteBalance = new System.Windows.Forms.CheckBox();
			this.chbAutoWhiteBalance = new System.Windows.Forms.CheckBox();
			this.chbHalfSize = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbQuality = new System.Windows.Forms.ComboBox();
			this.pBrightness = new System.Windows.Forms.Panel();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// chbCameraWhiteBalance
			// 
			this.chbCameraWhiteBalance.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbCameraWhiteBalance.Location = new System.Drawing.Point(8, 8);
			this.chbCameraWhiteBalance.Name = "chbCameraWhiteBalance";
			this.chbCameraWhiteBalance.Size = new System.Drawing.Size(360, 24);
			this.chbCameraWhiteBalance.TabIndex = 0;
			this.chbCameraWhiteBalance.Text = "camera white balance";
			// 
			// chbAutoWhiteBalance
			// 
			this.chbAutoWhiteBalance.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbAutoWhiteBalance.Location = new System.Drawing.Point(8, 32);
			this.chbAutoWhiteBalance.Name = "chbAutoWhiteBalance";
			this.chbAutoWhiteBalance.Size = new System.Drawing.Size(360, 24);
			this.chbAutoWhiteBalance.TabIndex = 1;
			this.chbAutoWhiteBalance.Text = "automatic white balance";
			// 
			// chbHalfSize
			// 
			this.chbHalfSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbHalfSize.Location = new System.Drawing.Point(8, 56);
			this.chbHalfSize.Name = "chbHalfSize";
			this.chbHalfSize.Size = new System.Drawing.Size(360, 24);
			this.chbHalfSize.TabIndex = 2;
			this.chbHalfSize.Text = "half size";
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 88);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 23);
			this.label1.TabIndex = 3;
			this.label1.Text = "Interpolation:";
			// 
			// cbQuality
			// 
			this.cbQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbQuality.Location = new System.Drawing.Point(112, 88);
			this.cbQuality.Name = "cbQuality";
			this.cbQuality.Size = new System.Drawing.Size(256, 21);
			this.cbQuality.TabIndex = 4;
			// 
			// pBrightness
			// 
			this.pBrightness.Location = new System.Drawing.Point(8, 120);
			this.pBrightness.Name = "pBrightness";
			this.pBrightness.Size = new System.Drawing.Size(360, 20);
			this.pBrightness.TabIndex = 5;
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(216, 152);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 6;
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(296, 152);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 7;
			// 
			// RawConversionCommandDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(376, 184);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.pBrightness);
			this.Controls.Add(this.cbQuality);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chbHalfSize);
			this.Controls.Add(this.chbAutoWhiteBalance);
			this.Controls.Add(this.chbCameraWhiteBalance);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RawConversionCommandDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "RAW Conversion";
			this.ResumeLayout(false);
		}
	}
}
