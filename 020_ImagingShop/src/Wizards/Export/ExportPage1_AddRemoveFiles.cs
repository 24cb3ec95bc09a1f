/*
 * Shows the first export wizard step, where the user picks image files, by hosting an
 * AddRemoveFilesControl filled from the package's Files. The control's validity decides whether
 * Next is allowed, and its Updated event is passed on through this page's Updated event. Reading
 * Package copies the control's current file list back into the package. NextPage builds the next
 * step from the package's ExportType and numbers it one after this step.
 */
#region Usings

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ImagingShop.Controls;

#endregion

namespace ImagingShop.Wizards.Export
{
	/// <summary>
	/// Summary description for ExportPage1_AddRemoveFiles
	/// </summary>
	public sealed class ExportPage1_AddRemoveFiles : UserControl, IWizardPage, IWizardPageUpdate
	{
		#region Fields

		private System.ComponentModel.Container components = null;

		private ushort stepNumber = 1;
		private IWizardPage previousPage;

		private object package;
		private AddRemoveFilesControl addRemoveFilesCtrl;

		#endregion

		#region Events

		public event EventHandler Updated;

		#endregion

		#region Properties

		public string Caption
		{
			get
			{
				return MainClass.Language.Translate("Select image files to export", this.Name);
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
				return addRemoveFilesCtrl.IsValid;
			}
		}

		public ushort StepNumber
		{
			get
			{
				return stepNumber;
			}

			set
			{
				stepNumber = value;
			}
		}

		public IWizardPage PreviousPage
		{
			get
			{
				return previousPage;
			}

			set
			{
				previousPage = value;
			}
		}

		public IWizardPage NextPage
		{
			get
			{
				// The cast throws InvalidCastException if the package is not an ExportPackage, and
				// export types without a case give no next page.
				ExportPackage exportPackage = (ExportPackage) package;
				IWizardPage page = null;

				switch (exportPackage.ExportType)
				{
					case ExportType.Email:
						page = new ExportPage2_Mail();
						break;

					case ExportType.Html:
						page = new ExportPage3_Html();
						break;

					case ExportType.Wallpaper:
						// Of the three next pages, only the wallpaper page is given the package
						// here.
						page = new ExportPage2_Wallpaper((ExportPackage) package);
						break;
				}

				if (page == null)
				{
					return null;
				}

				page.StepNumber = (ushort) (stepNumber + 1);

				return page;
			}
		}

		public object Package
		{
			get
			{
				ExportPackage exportPackage = (ExportPackage) package;

				// The current selection is written into the package on every read, so callers
				// always see the latest list.
				exportPackage.Files = addRemoveFilesCtrl.Files;

				return exportPackage;
			}
			
			// A new package does not refresh the control, which keeps the files taken from the
			// constructor's package.
			set
			{
				package = value;
			}
		}

		#endregion

		#region Constructors and Destructor

		public ExportPage1_AddRemoveFiles(ExportPackage exportPackage)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			this.package = exportPackage;
			this.addRemoveFilesCtrl = new AddRemoveFilesControl(exportPackage.Files, false, false);
			this.addRemoveFilesCtrl.Dock = DockStyle.Fill;
			this.addRemoveFilesCtrl.Parent = this;
			this.addRemoveFilesCtrl.Updated += new EventHandler(AddRemoveFilesControlOnUpdated);
		}
		
		protected override void Dispose( bool disposing )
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
			// ExportPage1_AddRemoveFiles
			// 
			this.Name = "ExportPage1_AddRemoveFiles";
			this.Size = new System.Drawing.Size(400, 448);
		}

		#endregion

		#region Event Handlers

		private void AddRemoveFilesControlOnUpdated(object sender, EventArgs e)
		{
			// Forwards the event with the inner control as sender; the null check covers the case
			// of no subscribers.
			if (Updated != null)
			{
				Updated(sender, e);
			}
		}

		#endregion
	}
}
