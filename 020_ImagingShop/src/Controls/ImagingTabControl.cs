/*
 * Hosts one permanent files tab and any number of closable image tabs, and forwards menu commands
 * from the main form to a tab: some always go to the files tab, some only act while it or an image
 * tab is selected, and the rest go to whichever tab is selected through the shared tab interface.
 * AddTab wires each new tab's job, history, progress and tool events into this control, which
 * passes them on to the main form through its own events. Long work such as import, export and
 * multi-image commands is handed to the progress provider as jobs, and their Finished handlers
 * clear temp files or turn result bitmaps into new image tabs. Renew can be paused with
 * SuspendRenew and resumed with EnableRenew.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using CommandInterface;
using CommandInterface.Tools;

using Pictures;

using WelmeRa.Components;

using ViewerControls;

using ImagingShop.Commands;
using ImagingShop.Dialogs;
using ImagingShop.Forms;
using ImagingShop.Services;
using ImagingShop.Wizards;
using ImagingShop.Wizards.Import;
using ImagingShop.Wizards.Export;

using AppInfo;

namespace ImagingShop.Controls {
	public sealed class ImagingTabControl : WelmeRa.Controls.ClosableTabControl, IStatusInfoProvider, IMenuFileCmds, IMenuEditCmds, IMenuViewCmds, IMenuImageCmds, IMenuFilterCmds, IMenuScriptCmds {
		public const string FILE_TABSTRIPE = "TabStripe.png";
		/// <summary>
		/// Asked by OpenImage when a raw file is chosen; a Yes answer raises WantBatch with
		/// BatchType.Raw instead of opening a tab.
		/// </summary>
		private const string MSG_CANNOT_OPEN_RAW = "Cannot open images in RAW format directly. Do conversion?";

		/// <summary>
		/// Base names for the temporary picture DoExport saves from an image tab; each is
		/// translated first, so TempService receives the translated name, and RemovePicture later
		/// uses that same translated name.
		/// </summary>
		private const string FILE_TEMP_EMAIL = "EMail_temporary";
		private const string FILE_TEMP_HTML = "HTML_temporary";
		private const string FILE_TEMP_WALLPAPER = "Wallpaper_temporary";

		/// <summary>
		/// Replaced in the open dialog's filter by its translation; it has to match the first
		/// filter label exactly or Replace changes nothing.
		/// </summary>
		private const string STR_ALL_IMAGES = "All images";

		/// <summary>
		/// Backing delegates for the custom events below; each is raised only after a null check,
		/// so with no subscriber nothing happens.
		/// </summary>
		private ShowProgressEventHandler showProgress;
		private EventHandler updateView;
		
		private ShowHideToolOptionsDelegate showHideToolOptions;
		private CommandFinishedDelegate commandFinished;
		private WantBatchDelegate wantBatch;

		/// <summary>
		/// Raised with true when a tab's tool changes and with false when a tab asks to show or
		/// hide its tool options.
		/// </summary>
		public delegate void ShowHideToolOptionsDelegate(bool showOnly);
		public delegate void CommandFinishedDelegate(ImageCommand cmdImage);
		public delegate void WantBatchDelegate(BatchType batchType);

		/// <summary>
		/// Receives every job started here: jobs that tabs request through TabOnDoJob, plus import,
		/// export and multi-image jobs.
		/// </summary>
		private ProgressProvider progressProvider;

		/// <summary>
		/// Tab-header menu holding only Close; OnMouseDown shows it for right-clicks on any tab
		/// header except the first.
		/// </summary>
		private ContextMenu cm;
		/// <summary>
		/// Added first and with canClose false. Several commands go straight to it whichever tab is
		/// selected.
		/// </summary>
		private FilesTab filesTab;

		/// <summary>
		/// While true, Renew returns without refreshing the files tab; OnSelectedIndexChanged calls
		/// FilesTab.Renew directly and does not look at this flag.
		/// </summary>
		private bool renewSuspended;
		
		/// <summary>
		/// True only while the files tab is selected; file-only commands below return early when it
		/// is false.
		/// </summary>
		public bool FilesTabActive {
			get { return (this.SelectedControl.Equals(this.filesTab)); }
		}

		/// <summary>
		/// Null when nothing is selected, otherwise the selected tab's own performer, so undo
		/// history is kept per tab.
		/// </summary>
		public UndoRedoPerformer UndoRedoPerformer {
			get {
				Control selectedControl = this.SelectedControl;
				return (selectedControl == null ? null : ((IMainControlTab) selectedControl).UndoRedoPerformer);
			}
		}

		public bool CanRepeatAction {
			get {
				Control selectedControl = this.SelectedControl;
				return (selectedControl == null ? false : ((IMainControlTab) selectedControl).CanRepeatAction);
			}
		}

		public bool ImageVisible {
			get { return (this.SelectedControl is ImageTab); }
		}

		/// <summary>
		/// Null unless an image tab is selected, since only ImageTab exposes a current tool.
		/// </summary>
		public ITool CurrentTool {
			get {
				Control selectedControl = this.SelectedControl;
				return (selectedControl != null && selectedControl is ImageTab ? ((ImageTab) selectedControl).CurrentTool : null);
			}
		}

		public IShowThumbnailsFilesControl ShowThumbnailsFilesControl {
			get { return (this.filesTab.ShowThumbnailsFilesControl); }
		}

		public bool QuickPreviewVisible {
			get { return (this.filesTab.QuickPreviewVisible); }
		}

		public bool QuickNotesVisible {
			get { return (this.filesTab.QuickNotesVisible); }
		}

		public ThumbnailControl ThumbnailControl {
			get { return (this.filesTab.ThumbnailControl); }
		}
		
		/// <summary>
		/// Add and remove are marked Synchronized, so changing subscribers locks on this instance;
		/// raising the event does not take that lock.
		/// </summary>
		public event ShowProgressEventHandler ShowProgress {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { showProgress += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { showProgress -= value; }
		}
		
		public event EventHandler UpdateView {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { updateView += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { updateView -= value; }
		}
		
		public event ShowHideToolOptionsDelegate ShowHideToolOptions {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { showHideToolOptions += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { showHideToolOptions -= value; }
		}
		
		public event CommandFinishedDelegate CommandFinished {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { commandFinished += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { commandFinished -= value; }
		}
		
		public event WantBatchDelegate WantBatch {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { wantBatch += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { wantBatch -= value; }
		}

		/// <summary>
		/// The files tab is created and added before any image tab can exist, which puts it at
		/// index 0; OnMouseDown relies on that index.
		/// </summary>
		public ImagingTabControl(Form mainForm, ProgressProvider progressProvider) : base(mainForm) {
			this.progressProvider = progressProvider;
			
			this.Name = "ImagingTabControl";

			IconMenuItem[] mia = new IconMenuItem[] {
				new IconMenuItem("Close", -1, "", new EventHandler(this.MenuClose))
			};

			this.cm = new TContextMenu(mia, MainClass.Language, this.Name, !MainClass.SafeMode);

			//add freezable tab file
			this.filesTab = new FilesTab();
			// canClose false keeps the files tab from being closed through the base control;
			// AddTab also selects it and hooks its job and history events.
			this.AddTab(this.filesTab, false);
			// Images opened from the thumbnails go through OpenImage(string) and its raw check;
			// other files go to OpenFile and the platform's default program.
			this.filesTab.OpenImage += new ThumbnailControl.OpenFileDelegate(this.OpenImage);
			this.filesTab.OpenFile += new ThumbnailControl.OpenFileDelegate(this.OpenFile);
		}

		public void SuspendRenew() {
			this.renewSuspended = true;
		}

		public void EnableRenew() {
			this.renewSuspended = false;
		}

		public void Initialize() {
			this.filesTab.Initialize();
		}

		/// <summary>
		/// Refreshes only the files tab; image tabs are not touched.
		/// </summary>
		public void Renew() {
			if(this.renewSuspended) {
				return;
			}
			
			this.filesTab.Renew();
		}

		/// <summary>
		/// Every tab in ControlTabs is cast to IMainControlTab; AddTab only admits controls that
		/// implement it.
		/// </summary>
		public void Translate() {
			ArrayList tabs = this.ControlTabs;

			foreach(IMainControlTab mainCtrlTab in tabs) {
				mainCtrlTab.Translate();
			}
		}

		/// <summary>
		/// paths needs at least one entry: the folder of the first path becomes the files tab's
		/// current directory before the images are opened.
		/// </summary>
		public void OpenImages(string[] paths) {
			//we need this, because the user opens images from windows
			//always we should have a selectedControl
			//so select the files tab
			this.SelectedControl = this.filesTab;
			this.filesTab.CurrentDirectory = Path.GetDirectoryName(paths[0]);
			this.filesTab.OpenImages(paths);
		}

		public void OpenImage() {
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = ("All images|*.bmp;*.dib;*.rle;*.cut;*.dds;*.emf;*.g3;*.gif;*.hdr;*.ico;*.iff;*.lbm;*.jng;*.jpg;*.jpeg;*.jfif;*.jpe;*.koa;*.mng;*.pbm;*.pcd;*.pcx;*.pgm;*.png;*.ppm;*.psd;*.ras;*.sgi;*.tga;*.targa;*.tif;*.tiff;*.wap;*.wbmp;*.wbm;*.wmf;*.xbm;*.xpm|Windows Bitmap (*.bmp)|*.bmp;*.dib;*.rle|Dr. Halo (*.cut)|*.cut|DirectX Surface (*.dds)|*.dds|Enhanced Metafile (*.emf)|*.emf|Raw fax format CCITT G.3 (*.g3)|*.g3|Graphics Interchange Format (*.gif)|*.gif|High Dynamic Range (*.hdr)|*.hdr|Windows Icon (*.ico)|*.ico|IFF Interleaved Bitmap (*.iff)|*.iff;*.lbm|JPEG Network Graphics (*.jng)|*.jng|JPEG - JFIF Compliant (*.jpg)|*.jpg;*.jpeg;*.jfif;*.jpe|C64 Koala Graphics (*.koa)|*.koa|Multiple Network Graphics (*.mng)|*.mng|Portable Bitmap (*.pbm)|*.pbm|Kodak PhotoCD (*.pcd)|*.pcd|Zsoft Paintbrush (*.pcx)|*.pcx|Portable Greymap (*.pgm)|*.pgm|Portable Network Graphics (*.png)|*.png|Portable Pixelmap (*.ppm)|*.ppm|Adobe Photoshop (*.psd)|*.psd|Sun Raster Image (*.ras)|*.ras|Silicon Graphics SGI image format (*.sgi)|*.sgi|Truevision Targa (*.tga)|*.tga;*.targa|Tagged Image File Format (*.tif)|*.tif;*.tiff|Wireless Bitmap (*.wap)|*.wap;*.wbmp;*.wbm|Windows Metafile (*.wmf)|*.wmf|X11 Bitmap Format (*.xbm)|*.xbm|X11 Pixmap Format (*.xpm)|*.xpm|All files (*.*)|*.*").Replace(STR_ALL_IMAGES, MainClass.Language.Translate(STR_ALL_IMAGES, this.Name));
			openFileDialog.FilterIndex = 0;
			openFileDialog.Multiselect = false;
			// Single selection; the chosen path goes through the same raw check as images opened
			// from the thumbnails.
			if(openFileDialog.ShowDialog() == DialogResult.OK) {
				this.OpenImage(openFileDialog.FileName);
			}
			openFileDialog.Dispose();
		}

		/// <summary>
		/// Save and SaveAs do nothing unless an image tab is selected.
		/// </summary>
		public void Save() {
			Control ctrl = this.SelectedControl;

			if(!(ctrl is ImageTab)) {
				return;
			}

			((ImageTab) ctrl).SaveImage(true);
		}

		public void SaveAs() {
			Control ctrl = this.SelectedControl;

			if(!(ctrl is ImageTab)) {
				return;
			}

			((ImageTab) ctrl).SaveImageAs();
		}

		public void RunSlideshow() {
			if(!this.FilesTabActive) {
				return;
			}
			
			this.filesTab.RunSlideshow();
		}

		public void AttachEditAlbum() {
			if(!this.FilesTabActive) {
				return;
			}
			
			this.filesTab.AttachEditAlbum();
		}

		public void DetachAlbum() {
			if(!this.FilesTabActive) {
				return;
			}
			
			this.filesTab.DetachAlbum();
		}

		/// <summary>
		/// A null tab means the selected tab, and the files tab is refused in that case. A modified
		/// tab first runs SaveImageAsk; when that returns false the tab stays open and false is
		/// returned.
		/// </summary>
		public bool CloseTab(ImageTab tab) {
			if(tab == null && FilesTabActive) {
				return false;
			}

			ImageTab tabToClose = tab == null ? (ImageTab) this.SelectedControl : tab;

			bool ok = true;

			if(tabToClose.Modified) {
				ok = tabToClose.SaveImageAsk();
			}

			if(ok) {
				// Calls base.RemoveTab directly, so the private RemoveTab's CanClose check does
				// not apply here.
				base.RemoveTab(tabToClose, true);
			}

			return ok;
		}

		/// <summary>
		/// Collects image tabs first, then closes them one by one. The first tab whose save prompt
		/// returns false stops the loop and returns false, leaving that tab and the later ones open
		/// while earlier ones are already closed.
		/// </summary>
		public bool CloseAllTabs() {
			ArrayList tabs = this.ControlTabs;
			ArrayList imageTabs = new ArrayList();

			foreach(Control ctrl in tabs) {
				if(ctrl is ImageTab) {
					imageTabs.Add(ctrl);
				}
			}

			foreach(ImageTab tab in imageTabs) {
				if(!CloseTab(tab)) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Delete, CreateDirectory, CopyMove, Cut and Paste always go to the files tab, even while
		/// an image tab is selected.
		/// </summary>
		public void DoDelete() {
			this.filesTab.Delete();
		}

		/// <summary>
		/// Runs only from the files tab. The wizard fills importPackage; on OK each chosen path
		/// becomes a FileItem and one copy-or-move job is handed to the progress provider.
		/// </summary>
		public void DoImport(ImportType importType) {
			if(!this.FilesTabActive) {
				return;
			}
			
			ImportPackage importPackage = new ImportPackage();
			UserControl page1 = null;

			switch (importType) {
				case ImportType.Files: {
						page1 = new ImportPage1_Files(importPackage);
						break;
					}
				case ImportType.Wia: {
						page1 = new ImportPage1_Wia(importPackage);
						break;
					}
			}

			WizardSheet sheet = new WizardSheet("Import Wizard", page1);

			if(sheet.ShowDialog() == DialogResult.OK) {
				ArrayList list = new ArrayList();

				foreach(string file in importPackage.Files) {
					list.Add(new FileItem(file, false));
				}

				FileItem[] sourceFiles = (FileItem[]) list.ToArray(typeof(FileItem));

				// Source and target directory are both the files tab's current folder;
				// importPackage.Move chooses a move instead of a copy.
				FileCommand cmd = new FileCommand(this.filesTab, FileCommandType.CopyMove, this.filesTab.CurrentDirectory, sourceFiles, this.filesTab.CurrentDirectory, importPackage.Move, false);

				CopyService s = new CopyService(this.FindForm());
				// Handlers run in subscription order: the files tab's own finish handling first,
				// then ImportOnFinished clears the temp folder.
				s.Finished += new ShowProgressEventHandler(this.filesTab.JobOnFinished);
				// The temp folder (the scanned pictures) is cleared when the copy job has ended.
				s.Finished += new ShowProgressEventHandler(this.ImportOnFinished);
				this.progressProvider.DoJob(s, cmd);
			}

			sheet.Dispose();
		}

		private void ImportOnFinished(object obj, ShowProgressEventArgs spea) {
			// The job may finish on another thread; Invoke runs this handler again on the UI
			// thread and waits for it, and only that call clears the temp folder.
			if(this.InvokeRequired) {
				this.Invoke(new ShowProgressEventHandler(this.ImportOnFinished), new object[] {obj, spea});
				return;
			}
			new TempService().ClearTemp(false);
		}

		/// <summary>
		/// Takes the files to export from the files tab, or from a selected image tab by saving its
		/// picture as a temp file; any other selection exports nothing. After the wizard only Email
		/// and Html start a job, using the data the wizard collected.
		/// </summary>
		public void DoExport(ExportType exportType) {
			ExportPackage exportPackage = new ExportPackage(exportType);
			TempService tempService = null;
			string tempName = null;

			Control ctrl = this.SelectedControl;
			
			if(this.FilesTabActive) {
				// A null result ends the export at the check below without showing the wizard.
				exportPackage.Files = this.filesTab.GetImageItems(false, true);
			} else if(ctrl is ImageTab) {
				switch (exportType) {
					case ExportType.Email: {
							tempName = FILE_TEMP_EMAIL;
							break;
						}
					case ExportType.Html: {
							tempName = FILE_TEMP_HTML;
							break;
						}
					case ExportType.Wallpaper: {
							tempName = FILE_TEMP_WALLPAPER;
							break;
						}
					default: {
							tempName = "temp";
							break;
						}
				}
				tempName = MainClass.Language.Translate(tempName, this.Name);

				tempService = new TempService();
				string path = "";
				// On success path is filled through ref with the saved file's location, which
				// becomes the only file to export.
				if(!tempService.SavePicture(tempName, ((ImageTab) ctrl).Picture, ref path)) {
					//error already shown
					return;
				}
				exportPackage.Files = new string[] { path };
			} else {
				return;
			}

			if(exportPackage.Files == null) {
				return;
			}

			UserControl page1 = new ExportPage1_AddRemoveFiles(exportPackage);
			WizardSheet sheet = new WizardSheet("Export Wizard", page1);
			object jobParam = null;
			Job job = null;
			// Cancelling the wizard leaves job null, so only the temp cleanup below runs.
			if(sheet.ShowDialog() == DialogResult.OK) {
				switch (exportType) {
					case ExportType.Wallpaper: {
							break;
						}
					case ExportType.Email: {
							jobParam = exportPackage.mailServiceData;
							job = MailService.FromServiceData(exportPackage.mailServiceData);
							break;
						}
					case ExportType.Html: {
							jobParam = exportPackage.htmlServiceData;
							job = new HtmlService();
							break;
						}
				}
			}
			sheet.Dispose();

			// ExportJobOnFinished clears the temp folder and resets progress when the job ends.
			if(job != null) {
				job.Finished += new ShowProgressEventHandler(this.ExportJobOnFinished);
				this.progressProvider.DoJob(job, jobParam);
			}

			// The temp picture is removed here only when no job was started. Otherwise
			// ExportJobOnFinished clears the temp folder when the job ends.
			if(tempService != null && job == null) {
				tempService.RemovePicture(tempName);
				tempService = null;
			}
		}

		/// <summary>
		/// Forwarders like this one cast SelectedControl to IMainControlTab, so they act on
		/// whichever tab is selected, the files tab included.
		/// </summary>
		public void DoBatch(IFilterScriptProvider filterScriptProvider, BatchType batchType) {
			((IMainControlTab) this.SelectedControl).DoBatch(filterScriptProvider, batchType);
		}

		public void DoOptimization() {
			((IMainControlTab) this.SelectedControl).DoOptimization();
		}

		public void DoPrint() {
			((IMainControlTab) this.SelectedControl).DoPrint();
		}

		/// <summary>
		/// File-only toggles are ignored while an image tab is selected.
		/// </summary>
		public void ToggleQuickPreview() {
			if(!this.FilesTabActive) {
				return;
			}
			
			this.filesTab.ToggleQuickPreview();
		}

		public void ToggleQuickNotes() {
			if(!this.FilesTabActive) {
				return;
			}
			
			this.filesTab.ToggleQuickNotes();
		}

		public void CreateDirectory() {
			this.filesTab.CreateDirectory();
		}

		public void CopyMove(bool move) {
			this.filesTab.CopyMove(move);
		}

		public void ShowProperties() {
			if(!this.FilesTabActive) {
				return;
			}
			
			this.filesTab.ShowProperties();
		}

		public void ShowImageInfo() {
			((IMainControlTab) this.SelectedControl).ShowImageInfo();
		}

		public void Rename() {
			((IMainControlTab) this.SelectedControl).Rename();
		}

		public void Undo() {
			((IMainControlTab) this.SelectedControl).Undo();
		}

		public void Cut() {
			this.filesTab.Cut();
		}

		public void Copy() {
			((IMainControlTab) this.SelectedControl).Copy();
		}

		public void Paste() {
			this.filesTab.Paste();
		}

		/// <summary>
		/// An image tab handles Select All itself; otherwise the request goes to the files tab.
		/// </summary>
		public void SelectAll() {
			if(this.SelectedControl is ImageTab) {
				((ImageTab) this.SelectedControl).SelectAll();
				return;
			}
			this.filesTab.SelectAll();
		}

		/// <summary>
		/// Only a Bitmap on the clipboard creates a tab, named with the translated Clipboard prefix
		/// plus the lowest free number; any other clipboard content does nothing. On an exception a
		/// tab already added is removed again before the error is shown.
		/// </summary>
		public void PasteNewImage() {
			ImageTab newTab = null;
			try {
				IDataObject data = Clipboard.GetDataObject();
				Picture picture = null;

				if(data.GetDataPresent(typeof(Bitmap))) {
					picture = new Picture();
					picture.Bitmap = (Bitmap) data.GetData(typeof(Bitmap));

					newTab = new ImageTab();
					newTab.SetPicture(picture, this.GetUniqueImageTabText(MainClass.Language.Translate("Clipboard", Name)));

					this.AddTab(newTab, true);

					MainClass.Msg.Show(this, "An image has been pasted from clipboard.", MsgType.Information, this.Name);
				}
			} catch(Exception ex) {
				// The exception may come before the tab was added, hence the Contains check.
				if(newTab != null && this.ControlTabs.Contains(newTab)) {
					base.RemoveTab(newTab, true);
				}

				MainClass.Msg.Show(this, ex);
			}
		}

		public void Find(IImagingMainForm imagingMainForm) {
			this.filesTab.Find(imagingMainForm);
		}

		public void Sort(TagKey key, bool descending, bool numeric) {
			this.filesTab.Sort(key, descending, numeric);
		}

		public void ViewPrevious() {
			((IMainControlTab) this.SelectedControl).ViewPrevious();
		}

		public void ViewNext() {
			((IMainControlTab) this.SelectedControl).ViewNext();
		}

		public void ViewFirst() {
			((IMainControlTab) this.SelectedControl).ViewFirst();
		}

		public void ViewLast() {
			((IMainControlTab) this.SelectedControl).ViewLast();
		}

		public void SaveState() {
			foreach(IMainControlTab mainCtrlTab in this.ControlTabs) {
				mainCtrlTab.SaveState();
			}
		}

		/// <summary>
		/// Selects the files tab first so the folder change shows there; errors from the setter are
		/// shown rather than thrown.
		/// </summary>
		public void SetCurrentDirectory(string path) {
			try {
				this.SelectedControl = this.filesTab;
				this.filesTab.CurrentDirectory = path;
			} catch(Exception ex) {
				MainClass.Msg.Show(this, ex);
			}
		}

		/// <summary>
		/// Raw files never open in a tab. Only when WantBatch has a listener is the user asked to
		/// convert; with no listener the call returns silently.
		/// </summary>
		public void OpenImage(string path) {
			//check for raw
			if(RawService.IsRaw(path)) {
				if(this.wantBatch != null && MainClass.Msg.Show(this, MSG_CANNOT_OPEN_RAW, MsgType.Question, this.Name) == DialogResult.Yes) {
					this.wantBatch(BatchType.Raw);
				}
				return;
			}

			// The tab is added and selected before LoadImage runs.
			ImageTab tabCtrl = new ImageTab();
			this.AddTab(tabCtrl, true);
			tabCtrl.LoadImage(path);
		}

		/// <summary>
		/// Opens the path with the program the platform associates with it; exceptions from
		/// Process.Start are shown in the message box.
		/// </summary>
		public void OpenFile(string path) {
			try {
				ProcessStartInfo info = new ProcessStartInfo(path);
				// A Unix desktop hands a document to its program through xdg-open (Mono's shell
				// execute only runs executables there).
				if(Path.DirectorySeparatorChar == '/')
					info = new ProcessStartInfo("xdg-open", "\"" + path + "\"");
				// ErrorDialog and its parent handle only take effect when UseShellExecute is true,
				// which is set below.
				info.ErrorDialog = true;
				info.ErrorDialogParentHandle = this.FindForm().Handle;
				info.UseShellExecute = true;
				Process.Start(info);
			} catch(Exception ex) {
				MainClass.Msg.Show(this, ex);
			}
		}

		public void RepeatLastAction() {
			((IMainControlTab) this.SelectedControl).RepeatLastAction();
		}

		/// <summary>
		/// Three routes: multi-input commands ask which image tabs to combine, multi-output
		/// commands use the selected tab's picture, and any other command goes to the selected tab.
		/// Both multi routes run an ImageProcessor job whose results ImageProcessorOnFinished turns
		/// into new tabs.
		/// </summary>
		public void DoImageCommand(ImageCommand cmdImage) {
			Control ctrl = this.SelectedControl;

			// Multi-image handling needs an image tab selected; from the files tab these commands
			// fall through to the last branch.
			if(cmdImage is ImageCommandMultiInput && ctrl is ImageTab) {
				ImageCommandMultiInput multiInput = (ImageCommandMultiInput) cmdImage;
				ArrayList tabs = this.ControlTabs;
				ArrayList imageTabs = new ArrayList();

				foreach(Control tabCtrl in tabs) {
					if(tabCtrl is ImageTab) {
						imageTabs.Add(tabCtrl);
					}
				}

				// Gets the command's MinInputImages and MaxInputImages limits and every open image
				// tab to choose from.
				ImageTabSelectionDialog dlg = new ImageTabSelectionDialog(multiInput.MinInputImages, multiInput.MaxInputImages, (ImageTab[]) imageTabs.ToArray(typeof(ImageTab)));
				if(dlg.ShowDialog() == DialogResult.OK) {
					//Do the command on selected tab pages
					ImageTab[] selection = dlg.SelectedTabs;
					Picture[] pictures = new Picture[selection.Length];
					string[] names = new string[selection.Length];

					for(int i = 0; i < selection.Length; i++) {
						pictures[i] = selection[i].Picture;
						names[i] = selection[i].Caption;
					}

					ImageCommandEditor editor = new ImageCommandEditor();
					if(editor.EditCommand(cmdImage, pictures, names, Rectangle.Empty, null)) {
						Bitmap[] bitmaps = new Bitmap[pictures.Length];
						for(int i = 0; i < pictures.Length; i++) {
							// The job works on cloned bitmaps, so the tab pictures used for
							// preview are not changed by it.
							bitmaps[i] = (Bitmap) pictures[i].Bitmap.Clone();
						}

						//we do not clone the picture,
						//because we use the actual pictures of the tabs for preview
						//thus, if the user presses undo in the preview dialog,
						//it will _not_ cancel the operation!
						//and for this reason we have to build the image from a clone.

						multiInput.SelectedControls = selection;

						// SelectedControls, set just above, keeps the source tabs on the command
						// so ImageProcessorOnFinished can offer to close them.
						ImageProcessorData jobData = new ImageProcessorData(cmdImage, bitmaps);
						ImageProcessor p = new ImageProcessor();
						p.Finished += new ShowProgressEventHandler(this.ImageProcessorOnFinished);
						this.progressProvider.DoJob(p, jobData);
					}
					editor = null;
				}
				dlg.Dispose();
			} else if(cmdImage is ImageCommandMultiOutput && ctrl is ImageTab) {
				ImageTab oldtab = (ImageTab) ctrl;

				Picture[] pictures = new Picture[] { oldtab.Picture };
				// Names here come from the tab's Name, whereas the multi-input branch uses
				// Caption.
				string[] names = new string[] { oldtab.Name };

				ImageCommandEditor editor = new ImageCommandEditor();
				if(editor.EditCommand(cmdImage, pictures, names, Rectangle.Empty, null)) {
					Bitmap[] bitmaps = new Bitmap[] { (Bitmap) pictures[0].Bitmap.Clone() };

					// Array.Clone copies the array only; the PropertyItem objects in it are shared
					// with the source picture.
					PropertyItem[] propertyItems = pictures[0].PropertyItems == null ? null : (PropertyItem[]) pictures[0].PropertyItems.Clone();
					SizeF resolution = pictures[0].Resolution;
					object tag = pictures[0].Tag;
					//we do no clone here

					ImageProcessorData jobData = new ImageProcessorData(cmdImage, bitmaps, propertyItems, tag, resolution);
					ImageProcessor p = new ImageProcessor();
					p.Finished += new ShowProgressEventHandler(this.ImageProcessorOnFinished);
					this.progressProvider.DoJob(p, jobData);
				}
				editor = null;
			} else {
				((IMainControlTab) ctrl).DoImageCommand(cmdImage);
			}
		}

		public void DoLosslessRotationCommand(LosslessRotationCommand cmdLosslessRotation) {
			((IMainControlTab) this.SelectedControl).DoLosslessRotationCommand(cmdLosslessRotation);
		}

		/// <summary>
		/// The guard above makes sure the selected control is the files tab before the cast.
		/// </summary>
		public void ExifSetFileDateTime() {
			if(!this.FilesTabActive) {
				return;
			}
			
			((FilesTab) this.SelectedControl).ExifSetFileDateTime();
		}

		public void AllFilters() {
			((IMainControlTab) this.SelectedControl).AllFilters();
		}

		public void DoScriptCommand(ScriptCommand cmdScript) {
			((IMainControlTab) this.SelectedControl).DoScriptCommand(cmdScript);
		}

		public void DoImageInfoCommand(ImageInfoCommandType type) {
			((IMainControlTab) this.SelectedControl).DoImageInfoCommand(type);
		}

		/// <summary>
		/// Clones the selected image tab into a new closable tab; nothing happens while the files
		/// tab is selected.
		/// </summary>
		public void DoClone() {
			if(FilesTabActive) {
				return;
			}

			this.AddTab((ImageTab) ((ICloneable) this.SelectedControl).Clone(), true);
		}

		public void EditCommand(CommandInterface.ImageCommand cmdImage) {
			((IMainControlTab) this.SelectedControl).EditCommand(cmdImage);
		}

		/// <summary>
		/// The zoom and size handlers do nothing unless an image tab is selected.
		/// </summary>
		public void ZoomIn(object obj, System.EventArgs ea) {
			Control ctrl = this.SelectedControl;

			if(ctrl is ImageTab) {
				((ImageTab) ctrl).ZoomIn(obj, ea);
			}
		}

		public void ZoomOut(object obj, System.EventArgs ea) {
			Control ctrl = this.SelectedControl;

			if(ctrl is ImageTab) {
				((ImageTab) ctrl).ZoomOut(obj, ea);
			}
		}

		public void StretchImage(object obj, System.EventArgs ea) {
			Control ctrl = this.SelectedControl;

			if(ctrl is ImageTab) {
				((ImageTab) ctrl).StretchImage(obj, ea);
			}
		}

		public void OriginalSize(object obj, System.EventArgs ea) {
			Control ctrl = this.SelectedControl;

			if(ctrl is ImageTab) {
				((ImageTab) ctrl).OriginalSize(obj, ea);
			}
		}

		public void ZoomCustom(object obj, System.EventArgs ea) {
			Control ctrl = this.SelectedControl;

			if(ctrl is ImageTab) {
				((ImageTab) ctrl).ZoomCustom(obj, ea);
			}
		}

		/// <summary>
		/// Raises ShowProgress for the main form; the finish handlers below pass an empty
		/// ShowProgressEventArgs after a job.
		/// </summary>
		public void PerformShowProgress(object obj, CommandInterface.ShowProgressEventArgs spea) {
			if(this.showProgress != null) {
				this.showProgress(obj, spea);
			}
		}

		/// <summary>
		/// Controls that do not implement IMainControlTab are ignored. Every tab gets its job,
		/// history and progress events hooked; image tabs also get close, tool and command events.
		/// The tab is then added and always becomes the selected one.
		/// </summary>
		private void AddTab(Control control, bool canClose) {
			if(control == null || !(control is IMainControlTab)) {
				return;
			}

			IMainControlTab mainCtrlTab = (IMainControlTab) control;

			mainCtrlTab.DoJob += new ProgressProvider.DoJobDelegate(this.TabOnDoJob);
			mainCtrlTab.UndoRedoPerformer.HistoryChanged += new HistoryChangedDelegate(this.ControlOnHistoryChanged);

			if(mainCtrlTab is IStatusInfoProvider) {
				((IStatusInfoProvider) mainCtrlTab).ShowProgress += new CommandInterface.ShowProgressEventHandler(this.MainControlTabOnShowProgress);
			}

			if(mainCtrlTab is ImageTab) {
				ImageTab imgCtrl = (ImageTab) mainCtrlTab;
				imgCtrl.WantClose += new System.EventHandler(this.ImageTabOnWantClose);
				imgCtrl.ToolChanged += new System.EventHandler(this.ImageTabOnToolChanged);
				imgCtrl.ShowHideToolOptions += new System.EventHandler(this.ImageTabOnShowHideToolOptions);
				imgCtrl.CommandFinished += new ImagingTabControl.CommandFinishedDelegate(this.ImageTabOnCommandFinished);
			}

			//add to control
			base.AddTab(control, canClose);
			this.SelectedControl = control;
		}

		/// <summary>
		/// Used when a tab asks to close itself: it honours CanClose and, unlike CloseTab, does not
		/// ask to save changes.
		/// </summary>
		private void RemoveTab(IMainControlTab mainCtrlTab) {
			if(!mainCtrlTab.CanClose) {
				return;
			}

			base.RemoveTab((Control) mainCtrlTab, true);
		}

		/// <summary>
		/// Acts on the selected tab, not on whichever header was right-clicked.
		/// </summary>
		private void MenuClose(object obj, EventArgs ea) {
			Control ctrl = this.SelectedControl;

			if(ctrl is ImageTab) {
				this.CloseTab((ImageTab) ctrl);
			}
		}

		private void TabOnDoJob(CommandInterface.Job job, object inputData) {
			this.progressProvider.DoJob(job, inputData);
		}

		private void MainControlTabOnShowProgress(object obj, CommandInterface.ShowProgressEventArgs spea) {
			if(this.showProgress != null) {
				this.showProgress(obj, spea);
			}
		}

		/// <summary>
		/// Any change to any tab's undo history raises UpdateView.
		/// </summary>
		private void ControlOnHistoryChanged(UndoRedoPerformer undoRedoPerformer) {
			this.PerformUpdateView();
		}

		private void ImageTabOnWantClose(object obj, System.EventArgs ea) {
			if(obj == null || !(obj is ImageTab)) {
				return;
			}

			this.RemoveTab((ImageTab) obj);
		}

		/// <summary>
		/// Passes true as showOnly, while an explicit request from the tab passes false.
		/// </summary>
		private void ImageTabOnToolChanged(object obj, System.EventArgs ea) {
			this.PerformUpdateView();
			if(this.showHideToolOptions != null) {
				this.showHideToolOptions(true);
			}
		}

		private void ImageTabOnShowHideToolOptions(object obj, System.EventArgs ea) {
			if(this.showHideToolOptions != null) {
				this.showHideToolOptions(false);
			}
		}

		private void ImageTabOnCommandFinished(CommandInterface.ImageCommand cmdImage) {
			if(this.commandFinished != null) {
				this.commandFinished(cmdImage);
			}
			this.PerformUpdateView();
		}

		/// <summary>
		/// Clears the whole temp folder, not only the exported picture, then sends an empty
		/// progress update.
		/// </summary>
		private void ExportJobOnFinished(object obj, CommandInterface.ShowProgressEventArgs spea) {
			TempService tempService = new TempService();
			tempService.ClearTemp(false);
			tempService = null;

			this.PerformShowProgress(this, new ShowProgressEventArgs());
		}

		/// <summary>
		/// BeginInvoke queues this handler on the UI thread and returns at once. The empty progress
		/// update is sent before the result is turned into tabs.
		/// </summary>
		private void ImageProcessorOnFinished(object obj, CommandInterface.ShowProgressEventArgs spea) {
			if(this.InvokeRequired) {
				ShowProgressEventHandler h = new ShowProgressEventHandler(this.ImageProcessorOnFinished);
				this.BeginInvoke(h, new object[] { obj, spea });
				return;
			}

			this.PerformShowProgress(this, new ShowProgressEventArgs());

			if(spea != null && spea.Data != null && spea.Data is ImageProcessorData) {
				ImageProcessorData data = (ImageProcessorData) spea.Data;
				// Multi-input result: only the first bitmap becomes a new tab named with the
				// translated Output prefix plus a free number, taking property items and
				// resolution when they are present.
				if(data.Cmd is ImageCommandMultiInput) {
					//expect to get an image from multiple input (merge, blend)
					//and show it on a new tab page
					if(data.Bitmaps != null && data.Bitmaps.Length > 0 && data.Bitmaps[0] != null) {
						Picture picture = new Picture();
						picture.Bitmap = data.Bitmaps[0];
						if(data.PropertyItems != null) {
							picture.PropertyItems = data.PropertyItems;
						}
						if(!data.Resolution.IsEmpty) {
							picture.Resolution = data.Resolution;
						}
						ImageTab tabCtrl = new ImageTab();
						tabCtrl.SetPicture(picture, this.GetUniqueImageTabText(MainClass.Language.Translate("Output", Name)));

						Control[] sourceTabs = ((ImageCommandMultiInput) data.Cmd).SelectedControls;

						//1) Ask to close the source tabs
						if(sourceTabs != null && sourceTabs.Length > 0) {
							((ImageCommandMultiInput) data.Cmd).SelectedControls = null;

							// Source tabs are marked unmodified first, so CloseTab closes them
							// without a save prompt.
							if(MainClass.Msg.Show(this, "Close source tab pages?", MsgType.Question, this.Name) == DialogResult.Yes) {
								foreach(Control ctrl in sourceTabs) {
									ImageTab tab = (ImageTab) ctrl;
									tab.Modified = false;
									CloseTab(tab);
								}
							}
						}

						//2) Add the new tab
						AddTab(tabCtrl, true);
					}
				} else if(data.Cmd is ImageCommandMultiOutput) {
					//expect to get multiple outputs .. split something
					//and show them on new tab page
					if(data.Bitmaps != null && data.Bitmaps.Length > 0) {
						// Multi-output result: each non-null bitmap becomes its own tab; when the
						// command supports custom names and has one for index i, it is appended
						// after a dash.
						bool supportsCustomNames = ((ImageCommandMultiOutput) data.Cmd).SupportsCustomNames;
						string[] customNames = ((ImageCommandMultiOutput) data.Cmd).CustomNames;
						for(int i = 0; i < data.Bitmaps.Length; i++) {
							if(data.Bitmaps[i] != null) {
								Picture picture = new Picture();
								picture.Bitmap = data.Bitmaps[i];
								ImageTab tabCtrl = new ImageTab();
								string name = this.GetUniqueImageTabText(MainClass.Language.Translate("Output", Name));
								if(supportsCustomNames && i < customNames.Length) {
									name += " - " + customNames[i];
								}
								tabCtrl.SetPicture(picture, name);
								AddTab(tabCtrl, true);
							}
						}
					}
				}
			}

			// Collects, waits for finalizers, then collects again, so objects released by those
			// finalizers are reclaimed in the same call.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}

		private void PerformUpdateView() {
			if(this.updateView != null) {
				this.updateView(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Counts up from 1 until prefix plus number matches no image tab caption, with no
		/// separator: with Output1 and Output2 open, "Output" gives Output3; with only Output2 open
		/// it gives Output1.
		/// </summary>
		private string GetUniqueImageTabText(string prefix) {
			int num = 0;
			string name = null;
			bool exists = false;

			do {
				num++;
				name = prefix + num.ToString();
				exists = false;
				ArrayList tabs = this.ControlTabs;
				foreach(Control ctrl in tabs) {
					if(ctrl is ImageTab && ((ImageTab) ctrl).Caption == name) {
						exists = true;
						break;
					}
				}
			} while(exists);

			return name;
		}

		/// <summary>
		/// A tab's close button goes through CloseTab, so the save prompt applies; non-image tabs
		/// are ignored.
		/// </summary>
		protected override void OnCloseControl(Control ctrl) {
			if(ctrl is ImageTab) {
				this.CloseTab((ImageTab) ctrl);
			}
		}

		/// <summary>
		/// Starts at index 1, so a right-click on the files tab falls through to the base handler;
		/// on an image tab header the menu is shown and base.OnMouseDown is skipped. The hit test
		/// counts the left and top edges as inside and the right and bottom edges as outside.
		/// </summary>
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs mea) {
			Rectangle[] tabRects = GetTabRects();

			if(mea.Button == MouseButtons.Right) {
				for(int i = 1; i < tabRects.Length; i++) {
					Rectangle rect = tabRects[i];
					if(mea.X >= rect.X && mea.Y >= rect.Y && mea.X < rect.Right && mea.Y < rect.Bottom) {
						this.cm.Show(this, new Point(mea.X, mea.Y));
						return;
					}
				}
			}

			base.OnMouseDown(mea);
		}

		/// <summary>
		/// Switching to the files tab refreshes it directly, even while Renew is suspended; every
		/// switch raises UpdateView.
		/// </summary>
		protected override void OnSelectedIndexChanged(EventArgs ea) {
			base.OnSelectedIndexChanged(ea);

			Control ctrl = this.SelectedControl;
			if(ctrl is FilesTab) {
				((FilesTab) ctrl).Renew();
			}

			this.PerformUpdateView();
		}

		/// <summary>
		/// Keys the base control leaves unhandled go to the selected tab's KeyDown_.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs kea) {
			base.OnKeyDown(kea);

			if(!kea.Handled) {
				Control ctrl = this.SelectedControl;

				if(ctrl != null) {
					((IMainControlTab) ctrl).KeyDown_(kea);
				}
			}
		}
	}
}
