/*
 * A wizard page that collects the output settings for an HTML album. These are the album folder
 * and name, the image and thumbnail subfolders, the thumbnail quality and size, upscaling, a fixed
 * size with a background color, and the link and optimize options. The constructor restores these
 * from the saved settings with defaults, attaches path validators and wires the control events.
 * Most of those events raise Updated, so the wizard re-reads AllowNext, LastPage and NextPage.
 * Reading Package saves the current values back to the settings and stores a new HtmlServiceData
 * in the ExportPackage that was set earlier.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Controls;
using WelmeRa.Components;
using ViewerControls;

namespace ImagingShop.Wizards.Export
{
	public sealed class ExportPage3_Html : UserControl, IWizardPage, IWizardPageUpdate
	{
		#region field variables
		const string FILE_THUMBSTRIPE		= "ThumbStripe.png";
		const string HTML_SUBDIR			= @"\HTML Albums";
		#region controls
		private GroupBox groupBox1;
		private Label label1;
		private GroupBox groupBox3;
		private Panel panel2;
		private TextBox tbThumbnailsSubdir;
		private TextBox tbImagesSubdir;
		private Label lThumbnailsSubdir;
		private Label lImagesSubdir;
		private Button bChange;
		private TextBox tbAlbumDir;
		private CheckBox chbOptimizeImages;
		private Label label2;
		private CheckBox chbUpscale;
		private CheckBox chbFixed;
		private Panel panel5;
		private Label label3;
		private CheckBox chbLink;
		private Panel panel1;
		private Panel pBackground;
		private NumericUpDown nudSize;
		private Label label4;
		private TextBox tbName;
		private System.ComponentModel.Container components = null;
		#endregion
		#region variables

		private ushort stepNumber = 1;
		private EventHandler updatedHandler;
		private IWizardPage previousPage = null;
		private object package;
		private TrackBoxText tbtQuality;
		private PictureBox preview;
		private ImageList thumbImageList	= new ImageList();
		private int lastThumbQuality		= -1;
		
		private TextBoxValidator textBoxValidator;
		#endregion
		#endregion

		#region properties
		public string Caption
		{
			get { return MainClass.Language.Translate("Set up output", this.Name); }
		}
		public bool LastPage 
		{
			// Checking link disables the optimize box, so the wizard ends here whatever that box
			// shows.
			get { return !chbOptimizeImages.Enabled || !chbOptimizeImages.Checked; }
		}
		public bool AllowNext
		{
			get 
			{ 
				// The name and both subfolder names must pass the shared path validator, and the
				// album folder must not exist yet; an exception while checking the folder also
				// refuses Next.
				if (!textBoxValidator.Validate(tbName)) return false;
				try
				{
					if (System.IO.Directory.Exists(HtmlDir)) return false;
				} 
				catch 
				{
					return false;
				}
				if (!textBoxValidator.Validate(tbImagesSubdir) ||
					!textBoxValidator.Validate(tbThumbnailsSubdir))
					return false;
				return true;
			}
		}
		public ushort StepNumber
		{
			set { stepNumber = value; }
			get { return stepNumber; }
		}
		public IWizardPage PreviousPage
		{
			set { previousPage = value; }
			get { return previousPage; }
		}
		public IWizardPage NextPage
		{
			get 
			{
				IWizardPage next = null;
				if (!LastPage)
				{
					// A new optimizer page is built on each read, numbered one step after this
					// page.
					next = new ExportPage4_Optimizer();
					next.StepNumber = (ushort)(stepNumber + 1);
				}
				return next;
			}
		}
		public object Package
		{
			// Reading has side effects: every read saves the settings and replaces
			// htmlServiceData. The value set before must be an ExportPackage, or the cast throws.
			get 
			{ 
				MainClass.Settings.SetItemValue(this.Name, "HtmlDir", tbAlbumDir.Text);
				MainClass.Settings.SetItemValue(this.Name, "ImagesSubdir", tbImagesSubdir.Text);
				MainClass.Settings.SetItemValue(this.Name, "ThumbnailsSubdir", tbThumbnailsSubdir.Text);
				MainClass.Settings.SetItemValue(this.Name, "ThumbnailQuality", (int)tbtQuality.Value);
				MainClass.Settings.SetItemValue(this.Name, "ThumbnailSize", (int)nudSize.Value);
				MainClass.Settings.SetItemValue(this.Name, "ThumbnailUpscale", chbUpscale.Checked);
				MainClass.Settings.SetItemValue(this.Name, "ThumbnailFixed", chbFixed.Checked);
				MainClass.Settings.SetItemValue(this.Name, "ThumbnailBackground", pBackground.BackColor);
				ExportPackage p = (ExportPackage)package;
				Services.HtmlServiceData d = p.htmlServiceData = new Services.HtmlServiceData(p.Files);
				d.HtmlDir = HtmlDir;
				d.ImagesSubdir = tbImagesSubdir.Text;
				d.ThumbnailsSubdir = tbThumbnailsSubdir.Text;
				d.ThumbnailsQuality = (long)tbtQuality.Value;
				d.ThumbnailSize = (int)nudSize.Value;
				d.ThumbnailUpscale = chbUpscale.Checked;
				d.ThumbnailFixed = chbFixed.Checked;
				d.ThumbnailBackground = pBackground.BackColor;
				d.Link = chbLink.Checked;
				return package; 
			}
			set { package = value; }
		}
		public event EventHandler Updated
		{
			add{updatedHandler+=value;}
			remove{updatedHandler-=value;}
		}
		private string HtmlDir
		{
			// Joins the folder and the name with a backslash: "...\HTML Albums" and "Trip" give
			// "...\HTML Albums\Trip".
			get { return tbAlbumDir.Text + "\\" + tbName.Text; }
		}
		#endregion

		#region constructor / dispose
		public ExportPage3_Html()
		{
			InitializeComponent();
			SafeLoader safeLoader = new SafeLoader();
			// The loaded image list feeds the quality preview; when this yields null, the quality
			// handler is never attached.
			thumbImageList = safeLoader.LoadImageList(Application.StartupPath + "\\Data\\" + FILE_THUMBSTRIPE, 128);
			safeLoader = null;
			string defDir		= Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + HTML_SUBDIR;
			string htmlDir		= (string)MainClass.Settings.GetItemValue(this.Name, "HtmlDir", typeof(string), defDir);
			string imagesSub	= (string)MainClass.Settings.GetItemValue(this.Name, "ImagesSubdir", typeof(string), "img");
			string thumbsSub	= (string)MainClass.Settings.GetItemValue(this.Name, "ThumbnailsSubdir", typeof(string), "thumb");
			// The defaults are quality 85 and 200 pixels, which lies inside the 64 to 256 range of
			// nudSize.
			int thumbQuality	= (int)MainClass.Settings.GetItemValue(this.Name, "ThumbnailQuality", typeof(int), 85);
			int thumbSize		= (int)MainClass.Settings.GetItemValue(this.Name, "ThumbnailSize", typeof(int), 200);
			bool upscale		= (bool)MainClass.Settings.GetItemValue(this.Name, "ThumbnailUpscale", typeof(bool), false);
			bool sizeFixed		= (bool)MainClass.Settings.GetItemValue(this.Name, "ThumbnailFixed", typeof(bool), false);
			Color background	= (Color)MainClass.Settings.GetItemValue(this.Name, "ThumbnailBackground", typeof(Color), Color.Black);
			textBoxValidator = new TextBoxValidator();
			string notValid = MainClass.Language.Translate("Insert valid directory name", this.Name);
			string invalid = MainClass.Language.Translate("Invalid directory name", this.Name);
			// One validator instance checks all three name boxes.
			PathValidator pathValidator = new PathValidator(notValid, invalid, false, true);
			textBoxValidator.SetValidator(tbName, pathValidator);
			textBoxValidator.SetValidator(tbImagesSubdir, pathValidator);
			textBoxValidator.SetValidator(tbThumbnailsSubdir, pathValidator);
			// Quality runs from 0 to 99 with no decimals, and TrackBoxTextOnValueChanged maps it
			// onto 20 preview pictures.
			tbtQuality = new TrackBoxText("Quality", 0, 99);
			tbtQuality.Dock = DockStyle.Fill;
			tbtQuality.Parent = panel1;
			tbtQuality.Round = 0;
			tbtQuality.Value = thumbQuality;
			preview = new PictureBox();
			preview.Dock = DockStyle.Fill;
			preview.Parent = panel2;
			preview.SizeMode = PictureBoxSizeMode.CenterImage;
			nudSize.Value = thumbSize;
			tbAlbumDir.Text = htmlDir;
			tbImagesSubdir.Text = imagesSub;
			tbThumbnailsSubdir.Text = thumbsSub;
			chbUpscale.Checked = upscale;
			chbFixed.Checked = sizeFixed;
			pBackground.BackColor = background;
			MainClass.Language.Translate(this, this.Name);
			EventHandler handler = new EventHandler(UpdateView);
			tbName.TextChanged += handler;
			tbImagesSubdir.TextChanged += handler;
			tbThumbnailsSubdir.TextChanged += handler;
			chbFixed.Click += handler;
			bChange.Click += new EventHandler(ButtonChangeOnClick);
			if (thumbImageList != null)
			{
				tbtQuality.ValueChanged += new EventHandler(TrackBoxTextOnValueChanged);
				// Called once by hand so the preview matches the restored quality before any
				// change.
				TrackBoxTextOnValueChanged(this, EventArgs.Empty);
			}
			pBackground.Click += new EventHandler(PanelBackgroundOnClick);
			chbOptimizeImages.Click += new EventHandler(CheckBoxOptimizeOnClick);
			chbLink.Click += new EventHandler(CheckBoxLinkOnClick);
			// Sets the enabled state of the background panel to match the restored fixed-size
			// setting.
			UpdateView(null, EventArgs.Empty);
		}

		private void UpdateView(object obj, EventArgs ea)
		{
			// The background color picker can be used only while fixed size is checked.
			panel5.Enabled = chbFixed.Checked;
			if (updatedHandler != null) updatedHandler(obj, ea);
		}

		private void ButtonChangeOnClick(object obj, System.EventArgs ea)
		{
			// The dialog starts at the current folder; Updated fires only when the user confirms a
			// choice.
			FolderBrowserDialog od = new FolderBrowserDialog();
			od.SelectedPath = tbAlbumDir.Text;
			od.ShowNewFolderButton = true;
			if(od.ShowDialog() == DialogResult.OK)
			{
				tbAlbumDir.Text = od.SelectedPath;
				if (updatedHandler != null) updatedHandler(obj, ea);
			}
			od.Dispose();
		}
		private void TrackBoxTextOnValueChanged(object obj, EventArgs ea)
		{
			// Integer division sorts quality into buckets 0 to 19, and the list is read in
			// reverse: 85 gives 17 and picture 2, 99 gives picture 0, and 0 gives picture 19. The
			// list needs at least 20 pictures. lastThumbQuality starts at -1 so the first call
			// always sets a picture, and later calls change it only when the bucket changes.
			int thumbQuality = (int)tbtQuality.Value/5;
			if (lastThumbQuality != thumbQuality)
			{
				lastThumbQuality = thumbQuality;
				preview.Image = thumbImageList.Images[19-thumbQuality];
			}
		}
		private void PanelBackgroundOnClick(object obj, System.EventArgs ea)
		{
			ColorDialog cd		= new ColorDialog();
			cd.AllowFullOpen	= true;
			cd.AnyColor			= true;
			cd.Color			= pBackground.BackColor;
			cd.FullOpen			= true;
			if (cd.ShowDialog() == DialogResult.OK)
				pBackground.BackColor = cd.Color;
			cd.Dispose();
		}
		private void CheckBoxOptimizeOnClick(object obj, System.EventArgs ea)
		{
			// The wizard re-reads LastPage, since this box decides whether the optimizer page
			// follows.
			if (updatedHandler != null) updatedHandler(obj, ea);
		}
		private void CheckBoxLinkOnClick(object o, EventArgs ea)
		{
			// With link checked, optimizing is turned off and this becomes the last page.
			chbOptimizeImages.Enabled = !chbLink.Checked;
			if (updatedHandler != null) updatedHandler(o, ea);
		}

		protected override void Dispose(bool disposing)
		{
			// Only the designer container is disposed here; the track box and the preview are
			// child controls and are released by the base disposal.
			if (disposing)
				if (components != null) 
					components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Builds the designer layout. The constructor overwrites the placeholder texts, and the
		/// album folder box is read-only, so it changes only through the Change button.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tbThumbnailsSubdir = new System.Windows.Forms.TextBox();
			this.tbImagesSubdir = new System.Windows.Forms.TextBox();
			this.lThumbnailsSubdir = new System.Windows.Forms.Label();
			this.lImagesSubdir = new System.Windows.Forms.Label();
			this.bChange = new System.Windows.Forms.Button();
			this.tbAlbumDir = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.nudSize = new System.Windows.Forms.NumericUpDown();
			this.chbFixed = new System.Windows.Forms.CheckBox();
			this.panel5 = new System.Windows.Forms.Panel();
			this.pBackground = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.chbUpscale = new System.Windows.Forms.CheckBox();
			this.chbOptimizeImages = new System.Windows.Forms.CheckBox();
			this.chbLink = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.tbName = new System.Windows.Forms.TextBox();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudSize)).BeginInit();
			this.panel5.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.tbName);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.tbThumbnailsSubdir);
			this.groupBox1.Controls.Add(this.tbImagesSubdir);
			this.groupBox1.Controls.Add(this.lThumbnailsSubdir);
			this.groupBox1.Controls.Add(this.lImagesSubdir);
			this.groupBox1.Controls.Add(this.bChange);
			this.groupBox1.Controls.Add(this.tbAlbumDir);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(384, 152);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Directories";
			// 
			// tbThumbnailsSubdir
			// 
			this.tbThumbnailsSubdir.Location = new System.Drawing.Point(160, 120);
			this.tbThumbnailsSubdir.Name = "tbThumbnailsSubdir";
			this.tbThumbnailsSubdir.Size = new System.Drawing.Size(200, 20);
			this.tbThumbnailsSubdir.TabIndex = 6;
			this.tbThumbnailsSubdir.Text = "tbThumbnailsSubdir";
			// 
			// tbImagesSubdir
			// 
			this.tbImagesSubdir.Location = new System.Drawing.Point(160, 96);
			this.tbImagesSubdir.Name = "tbImagesSubdir";
			this.tbImagesSubdir.Size = new System.Drawing.Size(200, 20);
			this.tbImagesSubdir.TabIndex = 5;
			this.tbImagesSubdir.Text = "tbImagesSubdir";
			// 
			// lThumbnailsSubdir
			// 
			this.lThumbnailsSubdir.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lThumbnailsSubdir.Location = new System.Drawing.Point(8, 120);
			this.lThumbnailsSubdir.Name = "lThumbnailsSubdir";
			this.lThumbnailsSubdir.Size = new System.Drawing.Size(152, 23);
			this.lThumbnailsSubdir.TabIndex = 4;
			this.lThumbnailsSubdir.Text = "Thumbnails subdirectory:";
			// 
			// lImagesSubdir
			// 
			this.lImagesSubdir.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lImagesSubdir.Location = new System.Drawing.Point(8, 96);
			this.lImagesSubdir.Name = "lImagesSubdir";
			this.lImagesSubdir.Size = new System.Drawing.Size(152, 23);
			this.lImagesSubdir.TabIndex = 3;
			this.lImagesSubdir.Text = "Images subdirectory:";
			// 
			// bChange
			// 
			this.bChange.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bChange.Location = new System.Drawing.Point(288, 56);
			this.bChange.Name = "bChange";
			this.bChange.Size = new System.Drawing.Size(80, 23);
			this.bChange.TabIndex = 2;
			this.bChange.Text = "Change..";
			// 
			// tbAlbumDir
			// 
			this.tbAlbumDir.Location = new System.Drawing.Point(120, 56);
			this.tbAlbumDir.Name = "tbAlbumDir";
			this.tbAlbumDir.ReadOnly = true;
			this.tbAlbumDir.Size = new System.Drawing.Size(160, 20);
			this.tbAlbumDir.TabIndex = 1;
			this.tbAlbumDir.Text = "tbAlbumDir";
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(16, 56);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Album directory:";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.nudSize);
			this.groupBox3.Controls.Add(this.chbFixed);
			this.groupBox3.Controls.Add(this.panel5);
			this.groupBox3.Controls.Add(this.label2);
			this.groupBox3.Controls.Add(this.panel2);
			this.groupBox3.Controls.Add(this.panel1);
			this.groupBox3.Controls.Add(this.chbUpscale);
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox3.Location = new System.Drawing.Point(8, 168);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(384, 216);
			this.groupBox3.TabIndex = 2;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Thumbnail quality";
			// 
			// nudSize
			// 
			this.nudSize.Location = new System.Drawing.Point(200, 96);
			this.nudSize.Maximum = new System.Decimal(new int[] {
																	256,
																	0,
																	0,
																	0});
			this.nudSize.Minimum = new System.Decimal(new int[] {
																	64,
																	0,
																	0,
																	0});
			this.nudSize.Name = "nudSize";
			this.nudSize.Size = new System.Drawing.Size(48, 20);
			this.nudSize.TabIndex = 9;
			this.nudSize.Value = new System.Decimal(new int[] {
																  64,
																  0,
																  0,
																  0});
			// 
			// chbFixed
			// 
			this.chbFixed.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbFixed.Location = new System.Drawing.Point(200, 160);
			this.chbFixed.Name = "chbFixed";
			this.chbFixed.Size = new System.Drawing.Size(176, 24);
			this.chbFixed.TabIndex = 8;
			this.chbFixed.Text = "fixed size";
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.pBackground);
			this.panel5.Controls.Add(this.label3);
			this.panel5.Location = new System.Drawing.Point(216, 184);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(136, 24);
			this.panel5.TabIndex = 7;
			// 
			// pBackground
			// 
			this.pBackground.Location = new System.Drawing.Point(88, 0);
			this.pBackground.Name = "pBackground";
			this.pBackground.Size = new System.Drawing.Size(48, 24);
			this.pBackground.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(0, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 23);
			this.label3.TabIndex = 0;
			this.label3.Text = "Background:";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(200, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(176, 23);
			this.label2.TabIndex = 5;
			this.label2.Text = "Size (64-256 pixels):";
			// 
			// panel2
			// 
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Location = new System.Drawing.Point(56, 72);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(132, 132);
			this.panel2.TabIndex = 4;
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(44, 32);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(320, 20);
			this.panel1.TabIndex = 3;
			// 
			// chbUpscale
			// 
			this.chbUpscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbUpscale.Location = new System.Drawing.Point(200, 128);
			this.chbUpscale.Name = "chbUpscale";
			this.chbUpscale.Size = new System.Drawing.Size(176, 24);
			this.chbUpscale.TabIndex = 1;
			this.chbUpscale.Text = "upscale";
			// 
			// chbOptimizeImages
			// 
			this.chbOptimizeImages.Checked = true;
			this.chbOptimizeImages.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chbOptimizeImages.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbOptimizeImages.Location = new System.Drawing.Point(8, 400);
			this.chbOptimizeImages.Name = "chbOptimizeImages";
			this.chbOptimizeImages.Size = new System.Drawing.Size(200, 24);
			this.chbOptimizeImages.TabIndex = 5;
			this.chbOptimizeImages.Text = "optimize images";
			// 
			// chbLink
			// 
			this.chbLink.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbLink.Location = new System.Drawing.Point(208, 400);
			this.chbLink.Name = "chbLink";
			this.chbLink.Size = new System.Drawing.Size(184, 24);
			this.chbLink.TabIndex = 6;
			this.chbLink.Text = "absolute paths (just links)";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 23);
			this.label4.TabIndex = 7;
			this.label4.Text = "Album name:";
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(120, 24);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(232, 20);
			this.tbName.TabIndex = 8;
			this.tbName.Text = "";
			// 
			// ExportPage3_Html
			// 
			this.Controls.Add(this.chbLink);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.chbOptimizeImages);
			this.Name = "ExportPage3_Html";
			this.Size = new System.Drawing.Size(400, 432);
			this.groupBox1.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudSize)).EndInit();
			this.panel5.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
