/*
 * A settings wizard page that hosts an AssociationsControl for file-type associations. It always
 * allows Next. Each time NextPage is read, it builds a new calibration page numbered one step
 * after this one. Reading Package saves the control's changes and returns null, and setting
 * Package does nothing.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Languages;
using ViewerControls;
using Microsoft.Win32;

namespace ImagingShop.Wizards.Settings
{
	public sealed class SettingsPage3_Associations : System.Windows.Forms.UserControl, IWizardPage
	{
		private System.ComponentModel.Container components = null;
	
		ushort						stepNumber;
		IWizardPage					previousPage;

		AssociationsControl associationsCtrl;
		
		public string Caption
		{
			get
			{
				return MainClass.Language.Translate("Set file associations", this.Name);
			}
		}
		
		public bool LastPage
		{
			get
			{
				return false;
			}
		}
		
		public bool AllowNext
		{
			get
			{
				return true;
			}
		}

		public ushort StepNumber
		{
			get
			{
				return this.stepNumber;
			}
			set
			{
				this.stepNumber = value;
			}
		}

		public IWizardPage PreviousPage
		{
			get
			{
				return this.previousPage;
			}
			set
			{
				this.previousPage = value;
			}
		}

		public IWizardPage NextPage
		{
			get
			{
				// A new page is built on every read, so nothing carries over from a page returned
				// earlier.
				IWizardPage page = new SettingsPage4_Calibration();
				page.StepNumber = (ushort)(this.stepNumber + 1);
				
				return page;
			}
		}
		
		public object Package
		{
			get
			{
				// The save is a side effect of reading Package, so any code that reads it triggers
				// the save.
				this.associationsCtrl.SaveChanges();
				
				return null;
			}
			set
			{
			}
		}
		
		public SettingsPage3_Associations()
		{	
			this.InitializeComponent();

			// Passes the executable in Windows icon-location form (path,index 0), the executable
			// path, Viewer.exe in the startup folder, the stored associations-app setting, and the
			// language.
			this.associationsCtrl = new AssociationsControl(Application.ExecutablePath + ",0", Application.ExecutablePath, Application.StartupPath + "\\Viewer.exe", MainClass.CommonSettings.AssociationsApp, MainClass.Language);
			this.associationsCtrl.Location = new Point(0, 0);
			this.associationsCtrl.Parent = this;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			// 
			// SettingsPage3_Associations
			// 
			this.Name = "SettingsPage3_Associations";
			this.Size = new System.Drawing.Size(312, 404);
		}		
	}
}
