/*
 * A wizard page that acquires images through a WiaService and lists them as thumbnails. It reports
 * itself as the last page and has no next page. Each Acquire click raises DisableControls and asks
 * the service for an image path. When the path is not empty, the page builds a new thumbnail
 * collection from clones of the old thumbnails plus the new one, then assigns it. EnableControls
 * is raised in a finally block, and Updated follows after it. Reading Package writes the thumbnail
 * paths into the ImportPackage given to the constructor and sets Move to true.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using ImagingShop.Controls;
using ImagingShop.Services;
using Languages;
using WelmeRa.Controls;

namespace ImagingShop.Wizards.Import
{
	public sealed class ImportPage1_Wia : System.Windows.Forms.UserControl, IWizardPage, IWizardPageUpdate, IWizardPageDisable
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Panel pAcquire;
		private System.Windows.Forms.Panel pSelectSource;
		private System.Windows.Forms.Panel pThumbnails;
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// ew backs Updated, ex backs DisableControls, and ey backs EnableControls.
		/// </summary>
		event EventHandler				ew;
		event EventHandler				ex;
		event EventHandler				ey;
		
		ushort							stepNumber = 1;
		IWizardPage						previousPage;
		object							package;
		
		WiaService						wiaService;
		ThumbnailControl			thumbnailCtrl;
		
		public string Caption
		{
			get
			{
				return MainClass.Language.Translate("Acquire images using WIA", this.Name);
			}
		}
		
		public bool LastPage
		{
			get
			{
				return true;
			}
		}
		
		public bool AllowNext
		{
			get
			{
				// Finishing is allowed only once at least one image has been acquired.
				return (this.thumbnailCtrl.Thumbnails.Count != 0);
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
				return null;
			}
		}

		public object Package
		{
			get
			{
				// Expects package to hold an ImportPackage. Each read of the getter rewrites its
				// Files from the current thumbnails.
				ImportPackage pack = (ImportPackage)this.package;
				
				ThumbnailCollection thumbs = this.thumbnailCtrl.Thumbnails;
				System.Collections.ArrayList paths = new System.Collections.ArrayList();
				
				foreach (ImagingShop.Controls.Thumbnail thumb in thumbs)
					paths.Add(thumb.Path);
						
				pack.Files = (string[])paths.ToArray(typeof(string));
				pack.Move = true;

				return this.package;
			}
			set
			{
				this.package = value;
			}
		}
		public event EventHandler Updated
		{
			add
			{
				this.ew += value;
			}
			remove
			{
				this.ew -= value;
			}
		}

		public event EventHandler DisableControls
		{
			add
			{
				this.ex += value;
			}
			remove
			{
				this.ex -= value;
			}
		}
		
		public event EventHandler EnableControls
		{
			add
			{
				this.ey += value;
			}
			remove
			{
				this.ey -= value;
			}
		}

		public ImportPage1_Wia(ImportPackage importPackage)
		{	
			this.InitializeComponent();
			
			this.package = importPackage;
			
			this.wiaService = new WiaService(this);
			
			PushButton bAcquire = new PushButton("Acquire");
			bAcquire.Dock = System.Windows.Forms.DockStyle.Fill;
			bAcquire.Parent = this.pAcquire;

			PushButton bSelectSource = new PushButton("Select Source...");
			bSelectSource.Dock = System.Windows.Forms.DockStyle.Fill;
			bSelectSource.Parent = this.pSelectSource;
			
			this.thumbnailCtrl = new ThumbnailControl();
			this.thumbnailCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.thumbnailCtrl.Parent = this.pThumbnails;

			MainClass.Language.Translate(this, this.Name);
			
			bAcquire.Click += new EventHandler(this.ButtonAcquireOnClick);
			bSelectSource.Click += new EventHandler(this.ButtonSelectSourceOnClick);
		}
		
		private void ButtonAcquireOnClick(object obj, EventArgs ea)
		{
			// DisableControls is raised before acquisition begins, with the button as sender.
			if (ex != null)
				ex(obj, ea);

			try
			{
				string path = "";
				
				// Acquire returns the image path through ref. A true result with an empty path
				// adds nothing.
				if (this.wiaService.Acquire(ref path))
				{
					if (path != "")
					{
						//Create thumbnail

						ImageThumbnail thumb = new ImageThumbnail(path, true);
						
						// Rather than adding to the current collection, a new collection is filled
						// with clones of the old thumbnails plus the new one, and then assigned.
						ThumbnailCollection oldThumbs = this.thumbnailCtrl.Thumbnails;
						
						ThumbnailCollection thumbs = new ThumbnailCollection();
						
						foreach (ImagingShop.Controls.Thumbnail t in oldThumbs)
							thumbs.Add((ImagingShop.Controls.Thumbnail)t.Clone());
						
						thumbs.Add(thumb);
						
						this.thumbnailCtrl.Thumbnails = thumbs;
					}
				}
			}
			catch(Exception e)
			{
				// Errors are shown to the user, and the method carries on to raise Updated.
				MainClass.Msg.Show(this, e);
			}
			finally
			{
				// Being in finally, EnableControls is raised even when Acquire throws.
				if (ey != null)
					ey(obj, ea);
			}
			
			// Updated is raised after every click, whether or not an image was added.
			if (this.ew != null)
				this.ew(obj, ea);
		}
		
		private void ButtonSelectSourceOnClick(object obj, EventArgs ea)
		{
			this.wiaService.SelectDevice();
		}
	
		/// <summary>
		/// Finds the first scan_N.bmp, counting N up from 1, that does not yet exist in the temp
		/// folder. If scan_1 and scan_2 exist, it returns scan_3. Returns false, after showing the
		/// error, when the folder cannot be created.
		/// </summary>
		private bool GetUniquePath(ref string path)
		{
			//Path to temp folder
			
			string tempPath = MainClass.TempDirectory;
			
			//If temp folder not exists, create it
			
			try
			{
				if (!Directory.Exists(tempPath))
					Directory.CreateDirectory(tempPath);
			}
			catch (Exception e)
			{
				MainClass.Msg.Show(this, e);
				
				return false;
			}

     		int i = 0;
			string newPath = "";
      	
			do
			{
				// The name is joined to tempPath with no separator, so TempDirectory has to end
				// with one.
				newPath = tempPath + "scan_" + Convert.ToString(++i) + ".bmp";
			} while (File.Exists(newPath));

			path = newPath;
			return true;
		}

		/// <summary>
		/// Pads the number to three digits: 7 gives Scan_007, 42 gives Scan_042, and 1234 gives
		/// Scan_1234.
		/// </summary>
		private string GetNameFromIndex(int index)
		{
			if (index < 10)
				return "Scan_00" + index;
			
			if (index < 100)
				return "Scan_0" + index;
			
			return "Scan_" + index;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The WIA service is disposed together with the designer components.
				if (this.wiaService != null)
					this.wiaService.Dispose();
				
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pThumbnails = new System.Windows.Forms.Panel();
			this.pAcquire = new System.Windows.Forms.Panel();
			this.pSelectSource = new System.Windows.Forms.Panel();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.pThumbnails);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 40);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(384, 400);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Acquired images";
			// 
			// pThumbnails
			// 
			this.pThumbnails.Location = new System.Drawing.Point(16, 24);
			this.pThumbnails.Name = "pThumbnails";
			this.pThumbnails.Size = new System.Drawing.Size(352, 360);
			this.pThumbnails.TabIndex = 0;
			// 
			// pAcquire
			// 
			this.pAcquire.Location = new System.Drawing.Point(8, 8);
			this.pAcquire.Name = "pAcquire";
			this.pAcquire.Size = new System.Drawing.Size(74, 24);
			this.pAcquire.TabIndex = 3;
			// 
			// pSelectSource
			// 
			this.pSelectSource.Location = new System.Drawing.Point(88, 8);
			this.pSelectSource.Name = "pSelectSource";
			this.pSelectSource.Size = new System.Drawing.Size(104, 24);
			this.pSelectSource.TabIndex = 4;
			// 
			// ImportPage1_Wia
			// 
			this.Controls.Add(this.pSelectSource);
			this.Controls.Add(this.pAcquire);
			this.Controls.Add(this.groupBox1);
			this.Name = "ImportPage1_Wia";
			this.Size = new System.Drawing.Size(400, 448);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	
	}
}
