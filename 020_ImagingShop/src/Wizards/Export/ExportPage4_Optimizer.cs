/*
 * Final export wizard page, which sets optimisation options for the exported files. Setting
 * Package builds FileOptimizerData from the package's files and attaches it to the mail or HTML
 * service data according to the export type. It then creates the FileOptimizerControl that fills
 * the page. Package must be set before AllowNext or the Package getter is used, because
 * fileOptimizerCtrl stays null until then. The control's Updated events are passed on to the
 * wizard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ImagingShop.Controls;
using ImagingShop.Services;

namespace ImagingShop.Wizards.Export
{
	public sealed class ExportPage4_Optimizer : UserControl, IWizardPage, IWizardPageUpdate
	{
		#region Designer members

		private System.ComponentModel.Container components;

		#endregion

		#region IWizardPage Members

		public string Caption
		{
			get {return MainClass.Language.Translate("Set file optimization", Name);}
		}

		public bool LastPage
		{
			get {return true;}
		}

		public bool AllowNext
		{
			// Next stays disabled until the optimiser control reports valid settings.
			get {return fileOptimizerCtrl.IsValid;}
		}

		public ushort StepNumber
		{
			get {return stepNumber;}
			set { stepNumber = value;}
		}

		public IWizardPage PreviousPage
		{
			get {return previousPage;}
			set {previousPage = value;}
		}

		public IWizardPage NextPage
		{
			get {return null;}
		}

		public object Package
		{
			get
			{
				// Settings are saved first, so the returned package's optimiser data reflects the
				// user's edits.
				fileOptimizerCtrl.SaveSettings();
				return package;
			}
			set
			{
				package = value;
				ExportPackage p = (ExportPackage)value;
				FileOptimizerData data = new FileOptimizerData(p.Files, null, false);

				// Export types other than Email and Html get no reference to the optimiser data.
				switch (p.ExportType)
				{
					case ExportType.Email:
						p.mailServiceData.OptimizerData = data;
						break;
					case ExportType.Html:
						p.htmlServiceData.OptimizerData = data;
						break;
				}

				fileOptimizerCtrl = new FileOptimizerControl(data);

				fileOptimizerCtrl.Dock = DockStyle.Fill;
				fileOptimizerCtrl.Parent = this;
				fileOptimizerCtrl.Updated += new EventHandler(FileOptimizerControlOnUpdated);
			}
		}

		#endregion

		#region IWizardPageUpdate Members

		public event EventHandler Updated = null;

		#endregion

		#region Variables

		private UInt16 stepNumber = 1;
		private IWizardPage previousPage;
		private object package;
		private FileOptimizerControl fileOptimizerCtrl;

		#endregion

		#region CTOR

		public ExportPage4_Optimizer()
		{
			// form
			InitializeComponent();
		}

		/// <summary>
		/// Passes on the inner control as sender, not this page.
		/// </summary>
		private void FileOptimizerControlOnUpdated(Object obj, EventArgs ea)
		{
			if (Updated != null) Updated(obj, ea);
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
			// 
			// ExportPage4_Optimizer
			// 
			this.Name = "ExportPage4_Optimizer";
			this.Size = new System.Drawing.Size(400, 448);

		}
		#endregion

		#endregion
	}

	#region ExportPackage

	/// <summary>
	/// Carries the file list and the per-type service data between export pages. The export type is
	/// fixed when the package is constructed.
	/// </summary>
	public sealed class ExportPackage
	{
		private ExportType exportType;

		public String[] Files;
		public MailServiceData mailServiceData;
		public HtmlServiceData htmlServiceData;

		public ExportType ExportType
		{
			get {return exportType;}
		}

		public ExportPackage(ExportType exportType)
		{
			this.exportType = exportType;
		}
	}

	#endregion
}
