/*
 * A single-step wizard page where the user picks files to import. A child file-list control fills
 * the page; its Updated event is passed on as this page's Updated event, and its validity decides
 * whether the wizard may go on. Reading Package copies the chosen files and the move setting into
 * the import package before handing it back.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32;
using CommandInterface;
using WelmeRa.Controls;
using Pictures;
using ViewerControls;

using ImagingShop.Controls;
using ImagingShop.Wizards;

#endregion

namespace ImagingShop.Wizards.Import
{
	public sealed class ImportPage1_Files : System.Windows.Forms.UserControl, IWizardPage, IWizardPageUpdate
	{
		#region Constants

		#endregion

		#region Variables

		private System.ComponentModel.Container components = null;
		private ushort stepNumber = 1;
		private AddRemoveFilesControl addRemoveFilesCtrl;
		
		private object package;
		public event EventHandler Updated;
		private IWizardPage previousPage;

		#endregion

		#region Properties

		public string Caption
		{
			get
			{
				// The page's control name serves as the translation context.
				return MainClass.Language.Translate("Select files to import", this.Name);
			}
		}
		public bool LastPage
		{
			get
			{
				// This is the final page, so NextPage is null.
				return true;
			}
		}
		public bool AllowNext
		{
			get 
			{
				// Finishing is allowed only while the file list reports itself valid.
				return addRemoveFilesCtrl.IsValid;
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
				return null;
			}
		}

		public object Package
		{
			get 
			{ 
				// The getter assumes the stored object is an ImportPackage, so a package of
				// another type set through the setter makes this cast throw.
				ImportPackage package = (ImportPackage)this.package;
				package.Files = this.addRemoveFilesCtrl.Files;
				package.Move = this.addRemoveFilesCtrl.MoveFiles;
				return package;
			}
			set 
			{ 
				this.package = value;
			}
		}

		#endregion

		#region Constructors/Destructor

		public ImportPage1_Files(ImportPackage importPackage)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.package = importPackage;

			// The list starts from the files already in the package.
			this.addRemoveFilesCtrl = new AddRemoveFilesControl(importPackage.Files, true, false);
			this.addRemoveFilesCtrl.Dock = DockStyle.Fill;
			// Setting Parent adds the control to this page, where Dock fills the whole area.
			this.addRemoveFilesCtrl.Parent = this;
			this.addRemoveFilesCtrl.Updated += new EventHandler(AddRemoveFilesControlOnUpdated);
		}

		#endregion

		#region Public methods

		#endregion

		#region Private methods

		private void AddRemoveFilesControlOnUpdated(object obj, EventArgs ea)
		{
			if (this.Updated != null)
			{
				// The original sender is passed on, not this page.
				this.Updated(obj, ea);
			}
		}

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only designer components are disposed here; the file control goes with the
				// page's child controls.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			// 
			// ImportPage1_Files
			// 
			this.Name = "ImportPage1_Files";
			this.Size = new System.Drawing.Size(400, 448);

		}

		#endregion
	}
}
