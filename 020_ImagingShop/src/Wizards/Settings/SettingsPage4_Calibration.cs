/*
 * A wizard settings page that only shows a calibration picture, loaded from the Data folder under
 * the application's startup path when the page is built; it reports itself as the last page,
 * always allows finishing, has no next page and keeps no package.
 */
using System.Drawing;
using System.Windows.Forms;

using ImagingShop.Commands;
using ViewerControls;

namespace ImagingShop.Wizards.Settings 
{
	/// <summary>
	/// Calibrate your monitor
	/// </summary>
	public sealed class SettingsPage4_Calibration : System.Windows.Forms.UserControl, IWizardPage
	{
		// file name
		private const string FILE_CALIBRATION = "Wizard.Settings.Calibration.png";

		#region  Controls
		private PictureBox pbCalibration;
		#endregion

		private IWizardPage previousPage;
		/// <summary>
		/// Starts at 1 and changes only when the hosting wizard sets StepNumber.
		/// </summary>
		private ushort stepNumber = 1;

		private System.ComponentModel.Container components = null;
		
		#region  Properties, IWizardPage Members

		public string Caption 
		{
			// Translated on every read, using the control's Name as context, which
			// InitializeComponent sets to the class name.
			get { return MainClass.Language.Translate("Calibrate your monitor", Name); }
		}

		public bool LastPage 
		{
			get { return true; }
		}

		public bool AllowNext 
		{
			get { return true; }
		}

		public ushort StepNumber 
		{
			get { return stepNumber; }
			set { stepNumber = value; }
		}

		public IWizardPage PreviousPage 
		{
			get { return previousPage; }
			set { previousPage = value; }
		}

		public IWizardPage NextPage 
		{
			get { return null; }
		}

		public object Package 
		{
			get { return null; }
			// Assigned values are discarded, so reading Package always returns null.
			set {}
		}

		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		public SettingsPage4_Calibration() 
		{
			// Initiate SharpDevelop UI component.
			InitializeComponent();

			// Load picutre
			pbCalibration.Image = SafeLoader.LoadImage(Application.StartupPath + "\\Data\\" + FILE_CALIBRATION, false);
		}
        
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			if (disposing && (components != null)) 
				components.Dispose();

			base.Dispose(disposing);
		}

		#region  SharpDevelop UI components

		private void InitializeComponent() 
		{
			this.pbCalibration = new PictureBox();
			this.SuspendLayout();

			// pbCalibration
			this.pbCalibration.Location = new Point(8, 8);
			this.pbCalibration.Name = "pbCalibration";
			this.pbCalibration.Size = new Size(380, 420);
			this.pbCalibration.TabIndex = 0;
			this.pbCalibration.TabStop = false;

			// Controls
			this.Controls.Add(this.pbCalibration);
			// UserControl
			this.Name = "SettingsPage4_Calibration";
			this.Size = new Size(400, 440);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
