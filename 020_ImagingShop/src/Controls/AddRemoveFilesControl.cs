/*
 * Dialog page for building a list of image files, previewing the selected one, and choosing
 * whether the files are copied or moved. The constructor fills the list from the given paths,
 * restores the copy/move choice from settings and wires the buttons. Selection changes run
 * UpdateView, which loads a thumbnail for raw files or a full bitmap copy for other images. Adding
 * or removing files raises Updated, and IsValid holds only while the list is non-empty.
 * SaveSettings stores the copy choice under the control's Name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using ImagingShop.Dialogs;
using ImagingShop.Services;

namespace ImagingShop.Controls
{
	public sealed class AddRemoveFilesControl : UserControl, IDialogControl
	{
		private const int DEFAULT_WIDTH = 400;
		private const int DEFAULT_HEIGHT = 448;

		#region Constructor, Destructor

		/// <summary>
		/// The raw flag is kept so that files added later through the dialog are listed the same
		/// way as the initial ones.
		/// </summary>
		public AddRemoveFilesControl(string[] inputFiles, bool showCopyMove, bool raw) {
			// Must run first: the panels used as parents below, and the radio buttons, are created
			// there.
			InitializeComponent();
			this.raw = raw;

			// Loads the settings.
			bool copy = (bool) MainClass.Settings.GetItemValue(Name, "Copy",
				typeof(bool), true);

			// Creates panels.
			#region Create Panels

			fileListBox = new FileListBox();
			fileListBox.Dock = DockStyle.Fill;
			fileListBox.Parent = pFiles;

			slidePanel = new ViewerControls.SlidePanel(false, MainClass.Language);
			slidePanel.Dock = DockStyle.Fill;
			slidePanel.Parent = pPreview;

			// Controls from WelmeRa
			WelmeRa.Controls.PushButton bShowPreview = 
				new WelmeRa.Controls.PushButton("Show Preview");
			bShowPreview.Dock = DockStyle.Fill;
			bShowPreview.Parent = pShowPreview;

			WelmeRa.Controls.PushButton bAdd = 
				new WelmeRa.Controls.PushButton("Add Files...");
			bAdd.Dock = DockStyle.Fill;
			bAdd.Parent = pAddFiles;

			WelmeRa.Controls.PushButton bRemove = 
				new WelmeRa.Controls.PushButton("Remove Files");
			bRemove.Dock = DockStyle.Fill;
			bRemove.Parent = pRemove;
			
			#endregion

			// Fills the file list box
			fileListBox.AddItems(inputFiles, raw);

			// Exactly one radio button ends up checked, so MoveFiles is simply the inverse of the
			// saved copy setting.
			if (copy)
				rbCopy.Checked = true;
			else
				rbMove.Checked = true;
			// When hidden, the group still holds a choice, so MoveFiles and SaveSettings keep
			// working.
			gbCopyMove.Visible = showCopyMove;

			// Loads the texts.
			MainClass.Language.Translate(this, Name);

			// Add DoubleClick-eventhandler.
			EventHandler pOnDoubleClick = new EventHandler(OnPreview);
			// Double-clicking the thumbnail and clicking the preview button share one handler.
			slidePanel.DoubleClick += pOnDoubleClick;
			bShowPreview.Click += pOnDoubleClick;

			// Add other eventhandlers.
			bAdd.Click += new EventHandler(ButtonAddFilesOnClick);
			bRemove.Click += new EventHandler(ButtonRemoveOnClick);
			// UpdateView is also called once right after this, so the preview matches the initial
			// selection, or is cleared when nothing is selected.
			fileListBox.SelectedIndexChanged += new EventHandler(UpdateView);

			// Updates the view right now.
			UpdateView(this, EventArgs.Empty);
		}

		#endregion

		#region Methods

		public void SaveSettings() {
			MainClass.Settings.SetItemValue(Name, "Copy", rbCopy.Checked);
		}

		#endregion

		#region Actions

		/// <summary>
		/// Shows the current thumbnail image in a second panel on a fullscreen form. A click on
		/// that panel closes the form.
		/// </summary>
		private void OnPreview(Object obj, EventArgs ea) {
			ViewerControls.FullscreenForm fullscreenForm = 
				new ViewerControls.FullscreenForm(true);

			// Copy the view.
			ViewerControls.SlidePanel slidePanel = 
				new ViewerControls.SlidePanel(false, MainClass.Language);
			slidePanel.Dock = DockStyle.Fill;
			slidePanel.Parent = fullscreenForm;
			slidePanel.SetSlide(this.slidePanel.Image);
			slidePanel.Click += new EventHandler(fullscreenForm.CloseClick);

			// Shows it.
			fullscreenForm.ShowDialog();
			// ShowDialog blocks until the form closes, so disposing here happens only after the
			// preview is gone.
			fullscreenForm.Dispose();
		}

		private void ButtonAddFilesOnClick(Object obj, EventArgs ea) {
			OpenFileDialog fDialog = new OpenFileDialog();
			fDialog.AddExtension = true;
			fDialog.Filter = "All images|*.bmp;*.dib;*.rle;*.cut;*.dds;*.emf;*.g3;*.gif;*.hdr;*.ico;*.iff;*.lbm;*.jng;*.jpg;*.jpeg;*.jfif;*.jpe;*.koa;*.mng;*.pbm;*.pcd;*.pcx;*.pgm;*.png;*.ppm;*.psd;*.ras;*.sgi;*.tga;*.targa;*.tif;*.tiff;*.wap;*.wbmp;*.wbm;*.wmf;*.xbm;*.xpm|Windows Bitmap (*.bmp)|*.bmp;*.dib;*.rle|Dr. Halo (*.cut)|*.cut|DirectX Surface (*.dds)|*.dds|Enhanced Metafile (*.emf)|*.emf|Raw fax format CCITT G.3 (*.g3)|*.g3|Graphics Interchange Format (*.gif)|*.gif|High Dynamic Range (*.hdr)|*.hdr|Windows Icon (*.ico)|*.ico|IFF Interleaved Bitmap (*.iff)|*.iff;*.lbm|JPEG Network Graphics (*.jng)|*.jng|JPEG - JFIF Compliant (*.jpg)|*.jpg;*.jpeg;*.jfif;*.jpe|C64 Koala Graphics (*.koa)|*.koa|Multiple Network Graphics (*.mng)|*.mng|Portable Bitmap (*.pbm)|*.pbm|Kodak PhotoCD (*.pcd)|*.pcd|Zsoft Paintbrush (*.pcx)|*.pcx|Portable Greymap (*.pgm)|*.pgm|Portable Network Graphics (*.png)|*.png|Portable Pixelmap (*.ppm)|*.ppm|Adobe Photoshop (*.psd)|*.psd|Sun Raster Image (*.ras)|*.ras|Silicon Graphics SGI image format (*.sgi)|*.sgi|Truevision Targa (*.tga)|*.tga;*.targa|Tagged Image File Format (*.tif)|*.tif;*.tiff|Wireless Bitmap (*.wap)|*.wap;*.wbmp;*.wbm|Windows Metafile (*.wmf)|*.wmf|X11 Bitmap Format (*.xbm)|*.xbm|X11 Pixmap Format (*.xpm)|*.xpm|All files (*.*)|*.*";
			fDialog.FilterIndex = 0;
			fDialog.Multiselect = true;

			// Errors from the dialog or from adding items are reported through MainClass.Msg, and
			// the dialog is disposed on every path.
			try {
				if (fDialog.ShowDialog() == DialogResult.OK) {
					fileListBox.AddItems(fDialog.FileNames, raw);
				}
			} catch (Exception ex) {
				MainClass.Msg.Show(this, ex);
			} finally {
				fDialog.Dispose();
			}
			// Raised even when the dialog was cancelled, so listeners recheck state after every
			// click.
			PerformUpdated();
		}

		private void ButtonRemoveOnClick(Object obj, EventArgs ea) {
			fileListBox.RemoveItems();
			// Removing items changes the selection, so the preview is refreshed before Updated is
			// raised.
			this.UpdateView(obj, ea);
			PerformUpdated();
		}

		private void UpdateView(Object obj, EventArgs ea) {
			// With nothing selected, the preview is cleared but tbPath keeps the last shown path.
			if (fileListBox.SelectedItems.Count == 0) {
				slidePanel.SetSlide(null);
				return;
			}

			try {
				// The path is equal to the onscreen string.
				string path = ((FileListBoxItem)
					fileListBox.Items[fileListBox.SelectedIndex]).Path;
				Image img = null;

				// Values for loading the thumbnail.
				if (RawService.IsRaw(path)) {
					// Raw files are not decoded fully here; the thumbnail service fills img at
					// 128x96.
					ThumbnailService.LoadThumbnail(ref img, path, new Size(128, 96));
				} else if (ImageFileService.IsImage(path)) {
					// Image.FromStream needs its stream open for the image's lifetime. Copying
					// into a new Bitmap detaches the preview from the file, so the stream can be
					// closed and the file is not held open.
					using (FileStream fs = new FileStream(path, 
							   FileMode.Open, FileAccess.Read, FileShare.Read)) {
						using (Image tmp = Image.FromStream(fs, false)) {
							img = new Bitmap(tmp);
						}
						fs.Close();
					}
				}

				// A path that is neither raw nor a known image leaves img null: the path is still
				// shown and the preview is emptied.
				tbPath.Text = path;
				slidePanel.SetSlide(img);
			} catch {
				slidePanel.SetSlide(null);
			}
		}

		#endregion

		#region Interface

		public string Caption {
			get {
				return MainClass.Language.Translate("Add or Remove Files", Name);
			}
		}

		public int DefaultWidth {
			get {
				return DEFAULT_WIDTH;
			}
		}

		public int DefaultHeight {
			get {
				return DEFAULT_HEIGHT;
			}
		}

		public bool AllowResize {
			get {
				return false;
			}
		}

		public Icon Icon {
			get {
				return null;
			}
		}

		/// <summary>
		/// Depends only on the item count, not on whether the files exist or can be loaded.
		/// </summary>
		public bool IsValid {
			get {
				return fileListBox.Items.Count != 0;
			}
		}

		#endregion

		#region Properties

		public string[] Files {
			get {
				return fileListBox.Files;
			}
		}

		public bool MoveFiles {
			get {
				return rbMove.Checked;
			}
		}

		#endregion

		#region Events

		public event EventHandler Updated;

		/// <summary>
		/// The null check avoids invoking the event when no handler has subscribed.
		/// </summary>
		private void PerformUpdated() {
			if (Updated != null)
				Updated(this, EventArgs.Empty);
		}

		#endregion

		/// <summary>
		/// Set once in the constructor and passed to every AddItems call.
		/// </summary>
		private bool raw;
		private FileListBox fileListBox;
		private ViewerControls.SlidePanel slidePanel;

		private Label label1;
		private Label label2;
		private Panel pPreview;
		private Panel pFiles;
		private Panel pShowPreview;
		private Panel pAddFiles;
		private Panel pRemove;
		private TextBox tbPath;
		private RadioButton rbMove;
		private RadioButton rbCopy;
		private GroupBox gbCopyMove;

		/// Required designer variable.
		private System.ComponentModel.Container components = null;
				
		/// Clean up any resources being used.
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component-Designer generated code

		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		private void InitializeComponent() {
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tbPath = new System.Windows.Forms.TextBox();
			this.pPreview = new System.Windows.Forms.Panel();
			this.pFiles = new System.Windows.Forms.Panel();
			this.pShowPreview = new System.Windows.Forms.Panel();
			this.pAddFiles = new System.Windows.Forms.Panel();
			this.pRemove = new System.Windows.Forms.Panel();
			this.gbCopyMove = new System.Windows.Forms.GroupBox();
			this.rbMove = new System.Windows.Forms.RadioButton();
			this.rbCopy = new System.Windows.Forms.RadioButton();
			this.gbCopyMove.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(400, 23);
			this.label1.TabIndex = 3;
			this.label1.Text = "Files:";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(8, 424);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 23);
			this.label2.TabIndex = 6;
			this.label2.Text = "Path:";
			// 
			// tbPath
			// 
			this.tbPath.Location = new System.Drawing.Point(56, 424);
			this.tbPath.Name = "tbPath";
			this.tbPath.ReadOnly = true;
			this.tbPath.Size = new System.Drawing.Size(336, 20);
			this.tbPath.TabIndex = 7;
			this.tbPath.Text = "";
			// 
			// pPreview
			// 
			this.pPreview.Location = new System.Drawing.Point(256, 24);
			this.pPreview.Name = "pPreview";
			this.pPreview.Size = new System.Drawing.Size(144, 128);
			this.pPreview.TabIndex = 9;
			// 
			// pFiles
			// 
			this.pFiles.Location = new System.Drawing.Point(0, 24);
			this.pFiles.Name = "pFiles";
			this.pFiles.Size = new System.Drawing.Size(248, 392);
			this.pFiles.TabIndex = 13;
			// 
			// pShowPreview
			// 
			this.pShowPreview.Location = new System.Drawing.Point(256, 160);
			this.pShowPreview.Name = "pShowPreview";
			this.pShowPreview.Size = new System.Drawing.Size(144, 24);
			this.pShowPreview.TabIndex = 15;
			// 
			// pAddFiles
			// 
			this.pAddFiles.Location = new System.Drawing.Point(256, 192);
			this.pAddFiles.Name = "pAddFiles";
			this.pAddFiles.Size = new System.Drawing.Size(144, 24);
			this.pAddFiles.TabIndex = 16;
			// 
			// pRemove
			// 
			this.pRemove.Location = new System.Drawing.Point(256, 224);
			this.pRemove.Name = "pRemove";
			this.pRemove.Size = new System.Drawing.Size(144, 24);
			this.pRemove.TabIndex = 17;
			// 
			// gbCopyMove
			// 
			this.gbCopyMove.Controls.Add(this.rbMove);
			this.gbCopyMove.Controls.Add(this.rbCopy);
			this.gbCopyMove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbCopyMove.Location = new System.Drawing.Point(256, 256);
			this.gbCopyMove.Name = "gbCopyMove";
			this.gbCopyMove.Size = new System.Drawing.Size(144, 80);
			this.gbCopyMove.TabIndex = 18;
			this.gbCopyMove.TabStop = false;
			// 
			// rbMove
			// 
			this.rbMove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbMove.Location = new System.Drawing.Point(16, 48);
			this.rbMove.Name = "rbMove";
			this.rbMove.Size = new System.Drawing.Size(120, 24);
			this.rbMove.TabIndex = 1;
			this.rbMove.Text = "move files";
			// 
			// rbCopy
			// 
			this.rbCopy.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbCopy.Location = new System.Drawing.Point(16, 24);
			this.rbCopy.Name = "rbCopy";
			this.rbCopy.Size = new System.Drawing.Size(120, 24);
			this.rbCopy.TabIndex = 0;
			this.rbCopy.Text = "copy files";
			// 
			// AddRemoveFilesControl
			// 
			this.Controls.Add(this.gbCopyMove);
			this.Controls.Add(this.pRemove);
			this.Controls.Add(this.pShowPreview);
			this.Controls.Add(this.pFiles);
			this.Controls.Add(this.pPreview);
			this.Controls.Add(this.tbPath);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pAddFiles);
			this.Name = "AddRemoveFilesControl";
			this.Size = new System.Drawing.Size(400, 448);
			this.gbCopyMove.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
