/*
 * First page of the settings wizard, offering two checkboxes for the splash screen and the wizard
 * itself. Its Package getter returns null and instead writes the checkbox states into
 * MainClass.CommonSettings. NextPage creates a new tray page on each call, numbered one step after
 * this one. The page has no previous page, and it ignores any package that is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using ImagingShop.Commands;
using ViewerControls;

namespace ImagingShop.Wizards.Settings
{
	public sealed class SettingsPage1_Welcome : UserControl, IWizardPage
	{
		#region Constants

		private const string FILE_DISABLESPLASH = "Wizard.Settings.DisableSplash.png";

		#endregion

		#region Designer members

		private Label label1;
		private Label label2;
		private Label label5;

		private CheckBox chbDisableSplash;
		private CheckBox chbRunWizard;

		private PictureBox pbDisableSplash;

		private System.ComponentModel.Container components;

		#endregion

		#region IWizardPage Members

		public string Caption
		{
			get {return MainClass.Language.Translate("Welcome to ImagingShop!", Name);}
		}

		public bool LastPage
		{
			get {return false;}
		}

		public bool AllowNext
		{
			get {return true;}
		}

		public ushort StepNumber
		{
			get {return stepNumber;}
			set { stepNumber = value;}
		}

		public IWizardPage PreviousPage
		{
			get {return null;}
			set { }
		}

		public IWizardPage NextPage
		{
			get
			{
				IWizardPage nextPage = new SettingsPage2_Tray();
				// For example, step 1 here makes the tray page step 2.
				nextPage.StepNumber = (UInt16)(stepNumber + 1);
				return nextPage;
			}
		}

		public object Package
		{
			get
			{
				// The values are stored when the wizard reads Package, not when the boxes change.
				// Splash display is the inverse of the disable box.
				MainClass.CommonSettings.ShowWizard = chbRunWizard.Checked;
				MainClass.CommonSettings.ShowSplash = !chbDisableSplash.Checked;
				return null;
			}
			set { }
		}

		#endregion

		private UInt16 stepNumber = 1;

		#region CTOR

		/// <summary>
		/// The run-wizard box always starts unchecked, whatever the stored setting, so reading
		/// Package turns ShowWizard off unless the user ticks it.
		/// </summary>
		public SettingsPage1_Welcome()
		{
			// form
			InitializeComponent();

			// remove "show wizard"
			chbRunWizard.Checked = false;

			// defaults
			chbDisableSplash.Checked = !MainClass.CommonSettings.ShowSplash;
			// The preview image is loaded from the Data folder under the application's startup
			// path.
			pbDisableSplash.Image = SafeLoader.LoadImage(Application.StartupPath + "\\Data\\" + FILE_DISABLESPLASH, false);

			// export
			MainClass.Language.Translate(this, Name);

			// listeners
			pbDisableSplash.Click += new EventHandler(PictureBoxSplashOnClick);
		}

		/// <summary>
		/// Clicking the preview picture toggles the checkbox, as a larger click target.
		/// </summary>
		private void PictureBoxSplashOnClick(Object obj, EventArgs ea)
		{
			chbDisableSplash.Checked = !chbDisableSplash.Checked;
		}

		#endregion

		#region Designer

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
				if (components != null)
					components.Dispose();
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.chbDisableSplash = new System.Windows.Forms.CheckBox();
			this.chbRunWizard = new System.Windows.Forms.CheckBox();
			this.pbDisableSplash = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label1.Location = new System.Drawing.Point(8, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(384, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "This wizard will guide you through some basic application settings.";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label2.Location = new System.Drawing.Point(8, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(384, 23);
			this.label2.TabIndex = 1;
			this.label2.Text = "You can leave these settings unchanged at default values.";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label5.Location = new System.Drawing.Point(8, 128);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(384, 23);
			this.label5.TabIndex = 4;
			this.label5.Text = "For more information about application settings, see Help.";
			this.label5.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// chbDisableSplash
			// 
			this.chbDisableSplash.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbDisableSplash.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.chbDisableSplash.Location = new System.Drawing.Point(48, 264);
			this.chbDisableSplash.Name = "chbDisableSplash";
			this.chbDisableSplash.Size = new System.Drawing.Size(304, 24);
			this.chbDisableSplash.TabIndex = 6;
			this.chbDisableSplash.Text = "disable splash screen";
			// 
			// chbRunWizard
			// 
			this.chbRunWizard.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbRunWizard.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.chbRunWizard.Location = new System.Drawing.Point(48, 216);
			this.chbRunWizard.Name = "chbRunWizard";
			this.chbRunWizard.Size = new System.Drawing.Size(304, 24);
			this.chbRunWizard.TabIndex = 7;
			this.chbRunWizard.Text = "run this wizard on the next application startup";
			// 
			// pbDisableSplash
			// 
			this.pbDisableSplash.Location = new System.Drawing.Point(48, 304);
			this.pbDisableSplash.Name = "pbDisableSplash";
			this.pbDisableSplash.Size = new System.Drawing.Size(300, 96);
			this.pbDisableSplash.TabIndex = 8;
			this.pbDisableSplash.TabStop = false;
			// 
			// SettingsPage1_Welcome
			// 
			this.Controls.Add(this.pbDisableSplash);
			this.Controls.Add(this.chbRunWizard);
			this.Controls.Add(this.chbDisableSplash);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "SettingsPage1_Welcome";
			this.Size = new System.Drawing.Size(400, 448);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion
	}
}
