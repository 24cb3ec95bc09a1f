/*
 * Builds a file-browsing tab: a left panel holding a directory tree above a collapsible
 * quick-preview pane, a draggable splitter, and a thumbnail browser filling the rest. Events from
 * the two child views are funnelled into handlers here, which turn user actions into commands
 * raised through CommandPerformed, whose first subscriber is the undo/redo performer. Commands
 * handed back to DoCommand or UndoCommand change directory or start long work through the DoJob
 * event, and finished jobs return through JobOnFinished, which shows result dialogs and renews
 * both views. The current directory and view flags are read from settings in the constructor,
 * pushed into the views by Initialize, and written back by SaveState.
 */
namespace ImagingShop.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using AppInfo;
	using Pictures;
	using ViewerControls;
	using WelmeRa.Controls;
	using WelmeRa.Components;
	using CommandInterface;
	using CommandInterface.Commands;
	using ImagingShop.Commands;
	using ImagingShop.Dialogs;
	using ImagingShop.Forms;
	using ImagingShop.Services;

	#region Public Class FilesTab

	/// <summary>
	/// Combination of BrowserControl and DirectoryControl.
	/// </summary>
	public sealed class FilesTab : Control, IMainControlTab, IUndoRedoPerformer, ICommandPerformer, IStatusInfoProvider
	{
		#region Private Instance Fields

		/// <summary>
		/// Backing delegates for the five events declared below; the add and remove accessors
		/// combine into and remove from them, and the Perform... and BrowserControlOn... helpers
		/// invoke them only when they are non-null.
		/// </summary>
		private CommandPerformedDelegate    mCommandPerformed;
		private ThumbnailControl.OpenFileDelegate    mOpenImage;
		private ThumbnailControl.OpenFileDelegate    mOpenFile;
		private ProgressProvider.DoJobDelegate   mDoJob;
		private ShowProgressEventHandler  mShowProgress;

		/// <summary>
		/// dirCtrl and quickPreviewCtrl live in the left panel built in the constructor;
		/// browserCtrl takes whatever width the left panel and hSplitter leave.
		/// </summary>
		private DirectoryControl       dirCtrl;
		private QuickPreviewControl    quickPreviewCtrl;
		private BrowserControl        browserCtrl;
		private CollapsibleSplitter    hSplitter;
		private CollapsibleSplitter    vSplitter;

		/// <summary>
		/// Its Do method is subscribed to CommandPerformed in the constructor, so every command
		/// raised through PerformCommand reaches it.
		/// </summary>
		private UndoRedoPerformer undoRedoPerformer = new UndoRedoPerformer();
		/// <summary>
		/// Holds the items from the last Cut or Copy until Paste uses them; JobOnFinished empties
		/// it once a pasted cut has been copied.
		/// </summary>
		private FileClipboard     clipboard = new FileClipboard();
		/// <summary>
		/// View flags read from settings in the constructor, changed by
		/// ControlOnShowDirectoriesCaptionsFiles and saved by SaveState; the first two are passed
		/// on every browserCtrl.SetCurrentDirectory call.
		/// </summary>
		private bool                 showDirectories;
		private bool         showCaptions;
		private bool        showAllFiles;
		/// <summary>
		/// Directory shown by both views. The CurrentDirectory setter never writes it directly;
		/// only the constructor, DoCommand and UndoCommand assign it.
		/// </summary>
		private string                 currentDirectory;

		#endregion Private Instance Fields
		#region Public Constants

		private const string            MSG_ONLY_DESIRED_ITEMS = "Select only items of desired type.";
		private const string            TEXT_FILES           = "Files";
		/// <summary>
		/// Used both as the left panel's starting width and as the horizontal splitter's x
		/// position, so the two line up.
		/// </summary>
		private const int                DEFAULT_SPLITTER_OFFSET = 248;
		private const bool       DEFAULT_SHOW_DIRECTORIES            = true;
		private const bool       DEFAULT_SHOW_CAPTIONS            = true;
		private const bool       DEFAULT_SHOW_ALL_FILES              = false;
		private const bool        DEFAULT_HIDE_PREVIEW                = true;
		/// <summary>
		/// A folder name goes between these two halves, and each half is translated on its own.
		/// </summary>
		private const string      MSG_ALBUM_NOT_LOADED_1 = "Album of directory '";
		private const string      MSG_ALBUM_NOT_LOADED_2 = "' has not been loaded.";
		private const string      MSG_NOT_LOSSLESS_TRANSFORM = "This transform is not lossless on JPEG files. Continue?";
		private const string FILE_ICON_SLIDESHOW      = "Dialog.Slideshow.ico";

		#endregion Public Constants
		#region Public Instance Properties

		/// <summary>Returns true if the tab can close.</summary>
		public bool CanClose
		{
			get { return false; }
		}


		/// <summary>Returns true if repeating of last action is allowed.</summary>
		public bool CanRepeatAction
		{
			get { return false; }
		}


		/// <summary>Gets the IUndoRedoPerformer.</summary>
		public UndoRedoPerformer UndoRedoPerformer
		{
			get { return undoRedoPerformer; }
		}


		/// <summary>Gets or sets the current directory.</summary>
		public string CurrentDirectory
		{
			get { return currentDirectory; }
			set
			{
				// Asking for the directory already shown does nothing; any other value becomes a
				// ChangeDirectory command raised with toUndo true, so the change can be reversed.
				if(currentDirectory.Equals(value))
					return;

				// The command carries both the old and the new path: DoCommand moves to the new
				// one and UndoCommand returns to the old one.
				FileCommand cmd = new FileCommand(this, FileCommandType.ChangeDirectory, currentDirectory, value);
				PerformCommand(cmd, true);
			}
		}


		/// <summary>
		/// Gets the thumbnail control.
		/// </summary>
		public ThumbnailControl ThumbnailControl
		{
			get { return browserCtrl.ThumbnailControl; }
		}


		public IShowThumbnailsFilesControl ShowThumbnailsFilesControl
		{
			get { return browserCtrl; }
		}


		/// <summary>Gets the visibility of the quick preview control.</summary>
		public bool QuickPreviewVisible
		{
			get 
			{
				// The vertical splitter hides the preview pane when collapsed, so its state is the
				// preview's visibility.
				return !vSplitter.IsCollapsed;
			}
		}


		/// <summary>Gets the visibility of the quick notes control.</summary>
		public bool QuickNotesVisible
		{
			get 
			{
				return browserCtrl.QuickNotesVisible;
			}
		}

		#endregion Public Instance Properties

		#region Public Delegates

		/// <summary>
		/// Signatures for events of the child controls; the matching handlers are wired up in the
		/// constructor.
		/// </summary>
		public delegate void CopyMoveDelegate(string[] source, string destination, bool move);
		public delegate void DirectoryChangedDelegate(object obj, string path);
		public delegate bool RenameFileDelegate(object obj, string path, string newName, bool directory);
		public delegate bool ShowDirectoriesDelegate();
		public delegate void ShowDirectoriesCaptionsFilesDelegate(object obj, bool showDirs, bool showCaptions, bool showFiles);

		#endregion Public Delegates
		#region Public Event Handling

		public event CommandPerformedDelegate CommandPerformed
		{
			// Synchronized makes each accessor lock on the instance while it rebuilds the delegate
			// chain, so concurrent subscriptions do not lose one another.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mCommandPerformed = (CommandPerformedDelegate)Delegate.Combine(mCommandPerformed, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mCommandPerformed = (CommandPerformedDelegate)Delegate.Remove(mCommandPerformed, value); }
		}

		public event ThumbnailControl.OpenFileDelegate OpenImage
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mOpenImage = (ThumbnailControl.OpenFileDelegate)Delegate.Combine(mOpenImage, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mOpenImage = (ThumbnailControl.OpenFileDelegate)Delegate.Remove(mOpenImage, value); }
		}

		public event ThumbnailControl.OpenFileDelegate OpenFile
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mOpenFile = (ThumbnailControl.OpenFileDelegate)Delegate.Combine(mOpenFile, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mOpenFile = (ThumbnailControl.OpenFileDelegate)Delegate.Remove(mOpenFile, value); }
		}

		public event ProgressProvider.DoJobDelegate DoJob
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mDoJob = (ProgressProvider.DoJobDelegate)Delegate.Combine(mDoJob, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mDoJob = (ProgressProvider.DoJobDelegate)Delegate.Remove(mDoJob, value); }
		}

		public event CommandInterface.ShowProgressEventHandler ShowProgress
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mShowProgress = (CommandInterface.ShowProgressEventHandler)Delegate.Combine(mShowProgress, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mShowProgress = (CommandInterface.ShowProgressEventHandler)Delegate.Remove(mShowProgress, value); }
		}






		#endregion Public Event Handling

		#region Public Constructors

		public FilesTab() : base()
		{
			Name = "FilesTab";

			SafeLoader loader = new SafeLoader();
			loader.LoadImageList(Application.StartupPath + "\\Data\\TabStripe.png", 16);
			loader = null;

			/////////////////
			// Splitter
			Panel splitter = new Panel();
			// The panel is later docked left, so only its width of DEFAULT_SPLITTER_OFFSET matters
			// for the layout.
			splitter.Size = new Size(DEFAULT_SPLITTER_OFFSET, DEFAULT_SPLITTER_OFFSET);
			splitter.Dock = DockStyle.Fill;

			// Directory control - left top
			dirCtrl = new DirectoryControl();
			dirCtrl.Dock = DockStyle.Fill;
			dirCtrl.Parent = splitter;
			// Initialize sets this back to false just before it gives the tree its directory.
			dirCtrl.Updating = true;

			quickPreviewCtrl = new QuickPreviewControl();
			quickPreviewCtrl.Size = new Size(DEFAULT_SPLITTER_OFFSET, 186);

			// WinForms docks the last-added child first, so the preview added after this splitter
			// takes the bottom edge, the splitter sits just above it, and the tree fills what is
			// left.
			vSplitter = new CollapsibleSplitter();
			vSplitter.UseAnimations = false;
			vSplitter.Dock = DockStyle.Bottom;
			vSplitter.ControlToHide = quickPreviewCtrl;
			vSplitter.Location = new System.Drawing.Point(124, 50);
			vSplitter.Parent = splitter;
			vSplitter.VisualStyle = VisualStyles.Office;

			quickPreviewCtrl.Dock = DockStyle.Bottom;
			quickPreviewCtrl.Parent = splitter;

		

			// Browser control - right
			browserCtrl = new BrowserControl();
			// Added before the splitter and the left panel, so it is docked last and fills the
			// space they leave.
			browserCtrl.Dock = DockStyle.Fill;
			browserCtrl.Parent = this;

			// Horizontal splitter between directory control and the rest
			hSplitter = new CollapsibleSplitter();
			hSplitter.UseAnimations = false;
			hSplitter.Dock = DockStyle.Left;
			hSplitter.ControlToHide = splitter;
			hSplitter.Location = new System.Drawing.Point(DEFAULT_SPLITTER_OFFSET, 100);
			hSplitter.Parent = this;
			hSplitter.VisualStyle = VisualStyles.Office;

			// Docked and added last, so it claims the left edge first, with hSplitter to its right
			// and browserCtrl filling the rest.
			splitter.Dock = DockStyle.Left;
			splitter.Parent = this;

			// Missing settings fall back to defaults. The start directory defaults to C:\ (the home
			// folder where there are no drive letters), and it is not checked here to see whether it exists.
			currentDirectory = (string)MainClass.Settings.GetItemValue(Name, "CurrentDirectory", typeof(string), Path.DirectorySeparatorChar == '\\' ? "C:\\" : Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			// Each view flag falls back to its DEFAULT_ constant when settings hold no value.
			showDirectories = (bool)MainClass.Settings.GetItemValue(Name, "ShowDirectories", typeof(bool), DEFAULT_SHOW_DIRECTORIES);
			showCaptions = (bool)MainClass.Settings.GetItemValue(Name, "ShowCaptions", typeof(bool), DEFAULT_SHOW_CAPTIONS);
			showAllFiles   = (bool)MainClass.Settings.GetItemValue(Name, "ShowAllFiles", typeof(bool), DEFAULT_SHOW_ALL_FILES);

			// Propagation of defaults;
			browserCtrl.ShowCaptions = showCaptions;
			bool hidePreview = (bool)MainClass.Settings.GetItemValue(Name, "HidePreview", typeof(bool), DEFAULT_HIDE_PREVIEW);
			// HidePreview is stored by SaveState as the collapsed state, and with the default of
			// true the preview starts hidden. This toggle runs before SplitterToggled is wired, so
			// it does not clear the preview.
			if(hidePreview)
				vSplitter.ToggleSplitter();


			// Initial localization
			Translate();


			/////////////////
			// links to events in the browser control
			this.mCommandPerformed += new CommandPerformedDelegate(undoRedoPerformer.Do);
			this.browserCtrl.ShowDirectoriesCaptionsFiles += new ShowDirectoriesCaptionsFilesDelegate(ControlOnShowDirectoriesCaptionsFiles);
			// Both views route navigation to one handler, which assigns CurrentDirectory, so a
			// change from either side becomes an undoable ChangeDirectory command.
			this.browserCtrl.DirectoryChanged += new DirectoryChangedDelegate(ControlOnDirectoryChanged);
			this.browserCtrl.CopyMove += new CopyMoveDelegate(ControlOnCopyMove);
			this.browserCtrl.CopyFiles += new EventHandler(ControlOnCopyFiles);
			this.browserCtrl.MoveFiles += new EventHandler(ControlOnMoveFiles);
			this.browserCtrl.ShowProperties += new EventHandler(ControlOnShowProperties);
			this.browserCtrl.RenameFile += new RenameFileDelegate(ControlOnRenameFile);
			this.browserCtrl.OpenImage += new ThumbnailControl.OpenFileDelegate(BrowserControlOnOpenImage);
			this.browserCtrl.OpenFile += new ThumbnailControl.OpenFileDelegate(BrowserControlOnOpenFile);
			this.browserCtrl.WantDelete += new EventHandler(ControlOnWantDelete);
			this.browserCtrl.ShowProgress += new ShowProgressEventHandler(PerformShowProgress);
			this.browserCtrl.SelectionChanged += new EventHandler(BrowserControlOnSelectionChanged);
			this.browserCtrl.DoJob += new ProgressProvider.DoJobDelegate(PerformDoJob);
			// end of links to events in the browser control

			this.dirCtrl.StopUpdating += new EventHandler(DirectoryControlOnStopUpdating);
			this.dirCtrl.DirectoryChanged += new DirectoryChangedDelegate(ControlOnDirectoryChanged);
			this.dirCtrl.CreateDirectory += new EventHandler(DirectoryControlOnCreateDirectory);
			this.dirCtrl.CopyMove += new CopyMoveDelegate(ControlOnCopyMove);
			this.dirCtrl.CopyFiles += new EventHandler(ControlOnCopyFiles);
			this.dirCtrl.MoveFiles += new EventHandler(ControlOnMoveFiles);
			this.dirCtrl.RenameFile += new RenameFileDelegate(ControlOnRenameFile);
			this.dirCtrl.AttachEditAlbum += new EventHandler(DirectoryControlOnAttachEditAlbum);
			this.dirCtrl.ShowProperties += new EventHandler(ControlOnShowProperties);
			this.dirCtrl.AfterRefresh += new EventHandler(DirectoryControlOnAfterRefresh);
			this.dirCtrl.WantDelete += new EventHandler(ControlOnWantDelete);

			// Any toggle after construction clears the preview; the next selection change refills
			// it if the pane is open.
			this.vSplitter.SplitterToggled += new EventHandler(VSplitterOnSplitterToggled);
		}






		#endregion Public Constructors

		#region Public Instance Methods

		/// <summary>
		/// Localize yourself.
		/// </summary>
		public void Translate()
		{
			// The tab text and both child views are translated with this control's Name as the
			// context.
			this.Text = MainClass.Language.Translate(TEXT_FILES, Name);
			dirCtrl.Translate();
			browserCtrl.Translate();
		}


		/// <summary>
		/// Initialize yourself.
		/// </summary>
		public void Initialize()
		{
			// Must be called once after construction: the tree was created with Updating on, and
			// neither view shows a directory until this runs.
			dirCtrl.Updating = false;
			dirCtrl.SetCurrentDirectory(currentDirectory);
			browserCtrl.SetCurrentDirectory(currentDirectory, showDirectories, showAllFiles);
		}


		/// <summary>
		/// Selects specified images.
		/// </summary>
		/// <param name="paths"></param>
		public void OpenImages(string[] paths)
		{
			// Reduces each path to its lower-cased file name, overwriting the caller's array, and
			// sorts it so each thumbnail can be found by binary search. Example: "C:\a\B.jpg" and
			// "C:\a\c.jpg" become "b.jpg" and "c.jpg".
			int i=0;
			for(i=0; i<paths.Length; i++)
				paths[i] = Path.GetFileName(paths[i]).ToLower();
			Array.Sort(paths);

			ThumbnailCollection thumbnails = browserCtrl.ThumbnailControl.Thumbnails;
			
			Thumbnail firstThumb = null;
			// Every thumbnail's selection is overwritten: matching names become selected and all
			// others are cleared. Only file names are compared, so a thumbnail "D:\x\b.JPG" would
			// also match "b.jpg".
			foreach(Thumbnail thumb in thumbnails)
			{
				int pos = Array.BinarySearch(paths, Path.GetFileName(thumb.Path).ToLower());
				thumb.Selected = pos >= 0 && pos < thumbnails.Count;
				if(thumb.Selected && firstThumb == null)
					firstThumb = thumb;
			}
			// Scrolls to the first selected thumbnail in collection order, which may differ from
			// the sorted order of the requested names.
			browserCtrl.ThumbnailControl.ScrollToThumbnail(firstThumb);
		}


		public void RunSlideshow()
		{
			// Only non-raw images; a selection containing other kinds of items has already been
			// reported and yields null.
			string[] paths = GetImageItems(false, false);
			if(paths == null || paths.Length == 0)
				return;

			// The slideshow dialog takes its slides as an ArrayList.
			ArrayList list = new ArrayList();
			foreach(string path in paths)
				list.Add(path);

			// load settings
			int minutes = (int)MainClass.Settings.GetItemValue(Name, "SlideshowMinutes", typeof(int), 2);
			int seconds = (int)MainClass.Settings.GetItemValue(Name, "SlideshowSeconds", typeof(int), 0);
			bool timing = (bool)MainClass.Settings.GetItemValue(Name, "SlideshowTiming", typeof(bool), false);
			bool loop = (bool)MainClass.Settings.GetItemValue(Name, "SlideshowLoop", typeof(bool), false);
			byte order = (byte)MainClass.Settings.GetItemValue(Name, "SlideshowOrder", typeof(byte), (byte)0);
			double singleSeconds = (double)MainClass.Settings.GetItemValue(Name, "SlideshowSingleSeconds", typeof(double), 2.5);
			
			// run dialog
			SafeLoader safeLoader = new SafeLoader();
			Icon icon = safeLoader.LoadIcon(Application.StartupPath + "\\Data\\" + FILE_ICON_SLIDESHOW);
			safeLoader = null;
			SlideshowDialog dlg = new SlideshowDialog(icon, list, MainClass.Language);
			dlg.Minutes = minutes;
			dlg.Seconds = seconds;
			dlg.Timing = timing;
			dlg.Loop = loop;
			dlg.Order = order;
			dlg.SingleSeconds = singleSeconds;
			dlg.ShowDialog();

			// save settings
			MainClass.Settings.SetItemValue(Name, "SlideshowMinutes", dlg.Minutes);
			MainClass.Settings.SetItemValue(Name, "SlideshowSeconds", dlg.Seconds);
			MainClass.Settings.SetItemValue(Name, "SlideshowTiming", dlg.Timing);
			MainClass.Settings.SetItemValue(Name, "SlideshowLoop", dlg.Loop);
			MainClass.Settings.SetItemValue(Name, "SlideshowOrder", dlg.Order);
			MainClass.Settings.SetItemValue(Name, "SlideshowSingleSeconds", dlg.SingleSeconds);
		}


		public void ShowImageInfo()
		{
			ThumbnailCollection thumbs = browserCtrl.SelectedThumbnails;
			// Works only when the thumbnail view has focus and the first selected item is an
			// image; later selected items are ignored.
			if(!browserCtrl.ThumbnailControlFocused || thumbs == null || thumbs.Count == 0 || !(thumbs[0] is ImageThumbnail))
				return;

			string path = thumbs[0].Path;

			Picture pic = null;
			try
			{
				PictureIOService pictureIOService = new PictureIOService();
				string message = "";
				// A failed load becomes an exception so that one catch block reports both kinds of
				// failure and disposes any partly loaded picture.
				if(!pictureIOService.LoadPictureSafe(path, ref pic, ref message))
					throw new Exception(message);
				pictureIOService = null;
			}
			catch(Exception ex)
			{
				if(pic != null)
					pic.Dispose();
				MainClass.Msg.Show(this, ex);
				return;
			}

			SafeLoader safeLoader = new SafeLoader();
			Icon icon = safeLoader.LoadIcon(Application.StartupPath + "\\Data\\Dialog.Properties.ico");
			safeLoader = null;

			// Two tabs, general image info and EXIF data, both built from the one loaded picture;
			// the dialog opens on the first.
			IInfoProviderControl[] controls = new IInfoProviderControl[2] { new ImageInfoControl(pic, path), new ExifInfoControl(pic) };

			// The title is translated with the first tab control's Name as its context.
			TabInfoDialog dlg = new TabInfoDialog(icon, MainClass.Language.Translate("Image Info", ((Control)controls[0]).Name), controls, 0, false, false, false);
			dlg.ShowDialog();
			dlg.Dispose();
			// The picture is disposed only after the dialog that shows it has been closed.
			pic.Dispose();
		}


		public void ViewPrevious()
		{
		}


		public void ViewNext()
		{
		}


		public void ViewFirst()
		{
		}


		public void ViewLast()
		{
		}


		public void ToggleQuickPreview()
		{
			vSplitter.ToggleSplitter();
		}


		public void ToggleQuickNotes()
		{
			browserCtrl.ToggleQuickNotes();
		}


		/// <summary>
		/// Performs command.
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="update">Indicates if this is a normal command and the directory has to be updated.</param>
		/// <returns></returns>
		public bool DoCommand(ICommand cmd, bool update)
		{
			// Returns true when work was done or handed to a job, false when nothing happened.
			// File commands are checked first, then file-processing commands, then image info
			// commands.
			if(cmd == null)
				return false;

			if(cmd is FileCommand)
			{
				FileCommand fc = (FileCommand)cmd;
				switch(fc.Type)
				{
					case FileCommandType.ChangeDirectory:
						// For ChangeDirectory the field and both views follow the new path with no
						// check that it exists, unlike UndoCommand, which checks the old path
						// first.
						currentDirectory = fc.NewPath;
						dirCtrl.SetCurrentDirectory(fc.NewPath);
						browserCtrl.SetCurrentDirectory(fc.NewPath, showDirectories, showAllFiles);
						return true;

					case FileCommandType.CopyMove:
						// A missing destination is created before copying; CopyMove has already
						// asked the user whether to go on without it.
						if(!Directory.Exists(fc.Destination))
							Directory.CreateDirectory(fc.Destination);

						CopyService copyService = new CopyService(FindForm());
						copyService.Finished += new ShowProgressEventHandler(this.JobOnFinished);

						string name = "";
						string path = !fc.Source[0].Directory? Path.GetDirectoryName(fc.Source[0].Path) : fc.Source[0].Path;

						// CanCopyMove fills name with a reason for the first item that cannot be
						// copied or moved, and the loop stops there. Any reason cancels the whole
						// operation with a warning.
						foreach(FileItem file in fc.Source)
							if(!copyService.CanCopyMove(file.Path, fc.Destination, ref name))
								break;

						if(name != "")
							MainClass.Msg.Show(this, name, MsgType.Warning);
						else
						{
							// Browser updates are stopped during the copy; when the job finishes,
							// JobOnFinished renews both views.
							browserCtrl.StopUpdating();
							// The command itself is the job's input, so JobOnFinished can
							// recognise a finished paste and empty the clipboard.
							PerformDoJob(copyService, fc);
							return true;
						}
						break;
				}
			}

			//////////////////
			// processing
			if(cmd is ICommandFileItems)
			{
				ICommandFileItems cmdfiles = (ICommandFileItems)cmd;
				string[] outputFiles = null;

				// A script whose first sub-command is a raw conversion takes its output paths from
				// RawService, one per input, so the renaming options and the overwrite prompt in
				// GetOutputFiles are not used.
				if(cmd is ScriptCommand && ((ScriptCommand)cmd).Commands != null && ((ScriptCommand)cmd).Commands.Length > 0 && ((ScriptCommand)cmd).Commands[0] is RawConversionCommand)
				{
					RawService rawService = new RawService();
					outputFiles = new string[cmdfiles.InputFiles.Length];

					for(int i = 0; i < outputFiles.Length; i++)
						outputFiles[i] = rawService.GetOutputPath(cmdfiles.InputFiles[i], false);
				}
				else
				{
					// GetOutputFiles returns false when a file cannot be processed or the user
					// refuses to overwrite, and then nothing is started.
					if(!GetOutputFiles(cmdfiles.InputFiles, cmdfiles.CurrentDirectory, cmdfiles.BasePath, cmdfiles.Rename, cmdfiles.Conversion, cmdfiles.ConversionInfo, out outputFiles))
						return false;
				}

				// A script with no sub-commands, such as the one the Rename batch builds, runs
				// with conversion turned off.
				bool doConversion = true;
				if(cmd is ScriptCommand)
					if(((ScriptCommand)cmd).Commands == null || ((ScriptCommand)cmd).Commands.Length == 0)
						doConversion = false;

				FileProcessorData cmdData = new FileProcessorData(cmdfiles.InputFiles, outputFiles, doConversion, cmd, cmdfiles.Conversion, cmdfiles.ConversionInfo, cmdfiles.Delete, false);
				FileProcessor proc = new FileProcessor();
				// Progress and completion of the processor are routed through this tab, so its
				// status messages and the final Renew come from here.
				proc.ShowProgress += new ShowProgressEventHandler(PerformShowProgress);
				proc.Finished += new ShowProgressEventHandler(JobOnFinished);
				PerformDoJob(proc, cmdData);
				return true;
			}


			if(cmd is ImageInfoCommand)
			{
				// image info commands work on the first image
				ImageInfoCommand imageInfoCommand = (ImageInfoCommand)cmd;

				// Only the first selected image is measured; the others are ignored.
				string[] paths = GetImageItems(false, false);
				if(paths == null || paths.Length == 0)
					return false;

				string message = "";
				Picture pic = null;
				if(!LoadPicture(paths[0], ref message, ref pic))
				{
					MainClass.Msg.Show(this, message, MsgType.Error);
					return false;		// nothing has been done
				}

				object data = null;
				Job jobQueue = null;
				switch(imageInfoCommand.Type)
				{
					case ImageInfoCommandType.Histogram:
						// The histogram is counted on the loaded picture's bitmap using the step
						// from common settings; JobOnFinished disposes that bitmap after showing
						// the result.
						data = new HistogramCounterData(pic.Bitmap, MainClass.CommonSettings.HistogramStep);
						jobQueue = new HistogramCounter();
						break;
					case ImageInfoCommandType.Exposure:
						data = new ExposureCounterData(pic.Bitmap);
						jobQueue = new ExposureCounter();
						break;
				}
				// A type not handled by the switch leaves data and job null, and the command
				// reports that nothing was done.
				if(data == null || jobQueue == null)
					return false;

				jobQueue.Finished += new ShowProgressEventHandler(JobOnFinished);
				PerformDoJob(jobQueue, data);
				return true;
			}


			return false;
		}


		/// <summary>
		/// Performs undo of specified command.
		/// </summary>
		/// <param name="cmd"></param>
		public void UndoCommand(ICommand cmd)
		{
			// Only ChangeDirectory is reversed; other commands passed here are ignored.
			if(cmd == null || !(cmd is FileCommand))
				return;

			FileCommand fc = (FileCommand)cmd;
			switch(fc.Type)
			{
				case ImagingShop.Commands.FileCommandType.ChangeDirectory:
					// If the earlier directory no longer exists, the undo does nothing.
					if(Directory.Exists(fc.OldPath))
					{
						currentDirectory = fc.OldPath;
						dirCtrl.SetCurrentDirectory(fc.OldPath);
						browserCtrl.SetCurrentDirectory(fc.OldPath, showDirectories, showAllFiles);
					}
					break;
			}
		}
		

		// converted actions below
		public void Rename()
		{
			// Renaming is started only when the thumbnail view has focus; a tree rename arrives
			// through ControlOnRenameFile instead.
			if(browserCtrl.ThumbnailControlFocused)
				browserCtrl.Rename();
		}


		public void Undo()
		{
			undoRedoPerformer.Undo(true);
		}


		public void DoBatch(IFilterScriptProvider filterScriptProvider, BatchType batchType)
		{
			string[] inputFiles = null;
			// Rename mode accepts any non-directory item. The other modes take images, and Raw
			// takes raw images only. A null result means the selection held other kinds of items,
			// which has already been reported.
			if(batchType == BatchType.Rename)
			{
				FileItem[] filesArray = GetFileItems(FileItemRange.Files, false);
				if(filesArray == null || filesArray.Length == 0)
					return;

				inputFiles = new string[filesArray.Length];
				for(int i = 0; i < inputFiles.Length; i++)
					inputFiles[i] = filesArray[i].Path;
			}
			else
			{
				// Passing quietOnNoItems as true means an empty selection is not reported; an
				// empty array goes on to the file-list dialog, where files can still be added.
				inputFiles = GetImageItems(batchType.Equals(BatchType.Raw), true);
			}

			if(inputFiles == null)
				return;
			DoBatch(filterScriptProvider, batchType, inputFiles);
		}


		/// <summary>Runs the batch on the given files (an image tab hands its picture's file).</summary>
		public void DoBatch(IFilterScriptProvider filterScriptProvider, BatchType batchType, string[] inputFiles)
		{
			// The user can edit the list of files before anything runs; the third argument is true
			// only for a raw batch. The edited list replaces inputFiles only on OK.
			AddRemoveFilesControl filesControl = new AddRemoveFilesControl(inputFiles, false, batchType == BatchType.Raw);
			ControlDialog dlg = new ControlDialog(filesControl);
			DialogResult retval = dlg.ShowDialog();
			if(retval == DialogResult.OK)
				inputFiles = filesControl.Files;
			dlg.Dispose();

			if(retval != DialogResult.OK)
				return;

			string message = "";
			Picture picture = null;
			// A Process batch needs the first file loaded as a sample picture for the filter
			// dialog; if loading fails, the batch stops before any dialog opens.
			if(batchType == BatchType.Process && !LoadPicture(inputFiles[0], ref message, ref picture))
			{
				MainClass.Msg.Show(this, message, MsgType.Error);
				return;		// nothing has been done
			}

			ScriptCommand scriptCommand = null;

			switch(batchType)
			{	
				// show filters
				case BatchType.Process:
					// The command dialog builds the filter script; a script exists only when it is
					// closed with OK.
					AddRemoveCommandsControl commandsControl = new AddRemoveCommandsControl(filterScriptProvider, picture);
					dlg = new ControlDialog(commandsControl);

					if(dlg.ShowDialog() == DialogResult.OK)
						scriptCommand = commandsControl.ScriptCommand;
					break;
				
				// script that renames files
				case BatchType.Rename:
					// The rename batch uses an empty script, which DoCommand runs with conversion
					// turned off.
					scriptCommand = new ScriptCommand();
					break;

				// simple dialog to specify options
				case BatchType.Raw:
					RawConversionCommandDialog rawCommandDialog = new RawConversionCommandDialog();
					if(rawCommandDialog.ShowDialog() == DialogResult.OK)
						scriptCommand = new ScriptCommand(new ICommand[] { rawCommandDialog.CreateCommand() });
					rawCommandDialog.Dispose();
					break;
			}

			// The batch type is passed on so that DoScriptCommand either uses fixed raw defaults
			// or asks for output options.
			if(scriptCommand != null)
				DoScriptCommand(scriptCommand, inputFiles, batchType);
			dlg.Dispose();
		}


		public void DoOptimization()
		{
			// The steps run in order: edit the file list, choose output options, compute output
			// names, confirm in the optimizer dialog, then start the job; cancelling any step
			// stops the rest.
			string[] inputFiles = GetImageItems(false, false);
			if(inputFiles == null || inputFiles.Length == 0)
				return;

			AddRemoveFilesControl filesControl = new AddRemoveFilesControl(inputFiles, false, false);
			ControlDialog dlg = new ControlDialog(filesControl);
			DialogResult retval = dlg.ShowDialog();
			if(retval == DialogResult.OK)
				inputFiles = filesControl.Files;
			dlg.Dispose();

			if(retval != DialogResult.OK)
				return;

			// As in lossless rotation, the second argument false leaves out output format
			// conversion.
			BatchBox batchBox = new BatchBox(currentDirectory, false, false);
			if(batchBox.ShowDialog() == DialogResult.OK)
			{
				string[] outputFiles;
				if(!GetOutputFiles(inputFiles, currentDirectory, batchBox.Path, batchBox.RenameFiles, batchBox.ConvertFiles, batchBox.ConversionInfo, out outputFiles))
					return;
				
				// The data is built before the optimizer dialog so that dialog can show it; the
				// job starts only if that dialog returns OK.
				FileOptimizerData data = new FileOptimizerData(inputFiles, outputFiles, batchBox.MoveDeleteFiles);
				FileOptimizerControl optimizerControl = new FileOptimizerControl(data);
				dlg = new ControlDialog(optimizerControl);
				if(dlg.ShowDialog() == DialogResult.OK)
				{
					FileOptimizer fileOptimizer = new FileOptimizer();
					fileOptimizer.Finished += new ShowProgressEventHandler(JobOnFinished);
					PerformDoJob(fileOptimizer, data);
				}
				dlg.Dispose();
			}
			batchBox.Dispose();
		}


		public void DoPrint()
		{
			string[] files = GetImageItems(false, false);
			if(files == null || files.Length == 0)
				return;

			PrintService printService = new PrintService();
			printService.RunPrintProcess(files);
		}


		public void DoImageCommand(ImageCommand cmdImage)
		{
			// rotate
			if(cmdImage is RotateFlipImageCommand)
				if(MsgDialog.ShowDontShowDialog(MSG_NOT_LOSSLESS_TRANSFORM, MainClass.Language.Translate(MSG_NOT_LOSSLESS_TRANSFORM, Name), true, MainClass.Language) != DialogResult.Yes)
					return;

			// check selection support
			if(cmdImage.SelectionSupport.Equals(SelectionSupport.Required))
			{
				MainClass.Msg.Show(this, "This type command works with selections only.", MsgType.Warning, Name);
				return;
			}
				
			string[] paths = GetImageItems(false, false);
			if(paths == null || paths.Length == 0)
				return;

			if(cmdImage is ImageCommandMultiInput)
			{
				// Both limits are inclusive: with a minimum of 2 and a maximum of 4, selections of
				// 2, 3 or 4 images are accepted.
				if(paths.Length < ((ImageCommandMultiInput)cmdImage).MinInputImages)
				{
					MainClass.Msg.Show(this, MainClass.Language.Translate("Too less images selected. Minimum is", Name) + " " + ((ImageCommandMultiInput)cmdImage).MinInputImages.ToString() + ".", MsgType.Warning, Name);
					return;
				}
				if(paths.Length > ((ImageCommandMultiInput)cmdImage).MaxInputImages)
				{
					MainClass.Msg.Show(this, MainClass.Language.Translate("Too much images selected. Maximum is", Name) + " " + ((ImageCommandMultiInput)cmdImage).MaxInputImages.ToString() + ".", MsgType.Warning, Name);
					return;
				}
			}

			// The inputs are attached to the command before the bounding-box test, so a refused
			// command still holds them.
			cmdImage.InputFiles = paths;
			cmdImage.CommandPerformer = this;

			// not allowed for ImageCommandBoundingBox
			if(cmdImage is IImageCommandBoundingBox)
			{
				MainClass.Msg.Show(this, "This type of command cannot run on files.", MsgType.Warning, Name);
				return;
			}


			///////////////////
			// handle multiple inputs

			int totalInputs = -1;
			string[] names = null;

			if(cmdImage is ImageCommandMultiInput)
			{
				// names
				totalInputs = paths.Length;
				names = new string[totalInputs];
				for(int i = 0; i < totalInputs; i++)
					names[i] = Path.GetFileName(paths[i]);
				((ImageCommandMultiInput)cmdImage).BitmapCount = totalInputs;

				// check sizes for dialog
				if(((ImageCommandMultiInput)cmdImage).NeedSameSize)
				{
					Size[] sizes = new Size[totalInputs];
					try
					{
						for(int i = 0; i < totalInputs; i++)
						{
							// Only the image sizes are wanted, so each file is opened read-only
							// and decoded without validation of the image data; any failure
							// reports the error and cancels the command.
							using(FileStream stream = new FileStream(paths[i], FileMode.Open, FileAccess.Read, FileShare.Read))
							{
								Image image = Image.FromStream(stream, false, false);
								sizes[i] = image.Size;
								image.Dispose();
								stream.Close();
							}
						}
					}
					catch(Exception ex)
					{
						MainClass.Msg.Show(this, ex);
						return;
					}

					SameSizeDialog sizeDialog = new SameSizeDialog(sizes);
					bool result = true;
					// The size dialog appears only when there are two or more inputs and their
					// sizes differ; the command then runs only if it is closed with OK.
					if(!sizeDialog.SameSizes(sizes) && cmdImage is ImageCommandMultiInput && ((ImageCommandMultiInput)cmdImage).NeedSameSize && totalInputs > 1)
					{
						result = (sizeDialog.ShowDialog().Equals(DialogResult.OK));
						if(result)
							((ImageCommandMultiInput)cmdImage).PreferredSize = sizeDialog.PreferredSize;
					}
					sizeDialog.Dispose();

					if(!result)
						return;
				}
			}
			else
				totalInputs = 1;

			///////////////////
			// run control
			IImageCommandControl control = null;
			// When the command has no settings control, the preview step is skipped and the output
			// options are asked for at once.
			if(cmdImage.CreateControl(ref control))
			{
				string message = "";
				Picture[] pictures = null;

				// to resolve problem with image commands requiring more images; CommandControl only gets the one loaded from the super batch
				pictures = new Picture[totalInputs];
				for(int i = 0; i < totalInputs; i++)
				{
					pictures[i] = new Picture();
					// If one picture fails to load, those already loaded are disposed and the
					// command is cancelled.
					if(!LoadPicture(paths[i], ref message, ref pictures[i]))
					{
						MainClass.Msg.Show(this, message, MsgType.Error);
						for(int j = 0; j < i; j++)
							pictures[j].Dispose();
						return;		// nothing has been done
					}
				}

				if(control is IImageCommandControlPreview)
					((IImageCommandControlPreview)control).SetPreview(pictures[0], Rectangle.Empty, null);

				// A control that is itself a Form is shown as its own dialog; any other control is
				// hosted in PreviewDialog together with all loaded pictures and their file names.
				if(control is Form)
				{
					Form form = (Form)control;

					DialogResult retval = form.ShowDialog();
					form.Dispose();

					if(retval != DialogResult.OK)
						return;
				}
				else
				{
					PreviewDialog dlg = new PreviewDialog(pictures, names, control);
					DialogResult retval = dlg.ShowDialog();

					// The preview's output picture is thrown away; only the settings held in the
					// command are kept.
					if(dlg.PictureOutput != null)
						dlg.PictureOutput.Dispose();
					dlg.Dispose();

					if(retval != DialogResult.OK)
						return;
				}
			}


			///////////////////
			// get output files
			BatchBox box = new BatchBox(currentDirectory, true, false);
			if(box.ShowDialog() == DialogResult.OK)
			{
				cmdImage.CurrentDirectory   = currentDirectory;
				cmdImage.BasePath   = box.Path;
				cmdImage.Rename     = box.RenameFiles;
				cmdImage.Conversion = box.ConvertFiles;
				cmdImage.ConversionInfo = box.ConversionInfo;
				cmdImage.Delete     = box.MoveDeleteFiles;

				PerformCommand(cmdImage, false);
			}
			box.Dispose();
		}


		public void DoLosslessRotationCommand(LosslessRotationCommand cmdLosslessRotation)
		{
			string[] paths = GetImageItems(false, false);
			if(paths == null || paths.Length == 0)
				return;

			cmdLosslessRotation.InputFiles   = paths;
			cmdLosslessRotation.CommandPerformer = this;

			BatchBox box = new BatchBox(currentDirectory, false, false);	// without output format conversion
			if(box.ShowDialog() == DialogResult.OK)
			{
				cmdLosslessRotation.CurrentDirectory   = currentDirectory;
				cmdLosslessRotation.BasePath   = box.Path;
				cmdLosslessRotation.Rename     = box.RenameFiles;
				// Conversion is forced off and its info cleared whatever the box holds, so files
				// keep their format.
				cmdLosslessRotation.Conversion = false;
				cmdLosslessRotation.ConversionInfo = null;
				cmdLosslessRotation.Delete     = box.MoveDeleteFiles;

				PerformCommand(cmdLosslessRotation, false);
			}
			box.Dispose();
		}


		public void ExifSetFileDateTime()
		{
			string[] paths = GetImageItems(false, false);
			if(paths == null || paths.Length == 0)
				return;

			SetFileDateTimeDialog dlg = new SetFileDateTimeDialog();
			if(dlg.ShowDialog().Equals(DialogResult.OK))
			{
				// The dialog chooses whether creation time, last-write time or both are set. This
				// job has no Finished handler, so JobOnFinished does not clear progress or renew
				// the views afterwards.
				ExifToolsData data = new ExifToolsData(ExifCommandType.SetFileDateTime);
				data.Paths = paths;
				data.SetCreationDateTime  = dlg.SetCreationDateTime;
				data.SetLastWriteDateTime = dlg.SetLastWriteDateTime;

				ExifTools exifTools = new ExifTools();
				PerformDoJob(exifTools, data);
			}
			dlg.Dispose();
		}


		public void AllFilters()
		{
			string[] paths = GetImageItems(false, false);	// all supported formats can be used
			if(paths == null || paths.Length == 0)
				return;

			Picture picture = null;
			string message = "";
			try
			{
				PictureIOService pictureIOService = new PictureIOService();
				// the first image of the selection serves as the dialog's sample
				if(!pictureIOService.LoadPictureSafe(paths[0], ref picture, ref message))
					throw new Exception(message);
				pictureIOService = null;
			}
			catch(Exception ex)
			{
				if(picture != null)
					picture.Dispose();
				MainClass.Msg.Show(this, ex);
				return;
			}

			// The chosen filter's command goes through DoImageCommand, so every check and dialog
			// there applies to it too.
			AllFiltersDialog dlg = new AllFiltersDialog(picture);
			if(dlg.ShowDialog() == DialogResult.OK && dlg.FilterThumbnail != null)
				DoImageCommand(dlg.FilterThumbnail.Plugin.Instance.CreateCommand(dlg.FilterThumbnail.PluginLanguage));
			dlg.Dispose();
			// The sample picture is disposed only after the dialog that uses it has been closed.
			picture.Dispose();
		}


		public void DoScriptCommand(ScriptCommand cmdScript)
		{
			// Treated as a Process batch, so the output options box is shown and the selection is
			// used as input.
			DoScriptCommand(cmdScript, null, BatchType.Process);
		}


		public void DoScriptCommand(ScriptCommand cmdScript, string[] inputFiles, BatchType batchType)
		{
			if(inputFiles == null)
			{
				// With no files given, the current selection is used; raw batches take only raw
				// images.
				inputFiles = GetImageItems(batchType.Equals(BatchType.Raw), false);

				if(inputFiles == null || inputFiles.Length == 0)
					return;
			}

			cmdScript.InputFiles = inputFiles;
			cmdScript.CommandPerformer = this;

			bool run = false;

			// Raw batches skip the output box: results go to the current directory as TIFF, with
			// the common JPEG quality setting, and no renaming or deleting.
			if(batchType == BatchType.Raw)
			{
				// defaults
				cmdScript.CurrentDirectory   = currentDirectory;
				cmdScript.BasePath   = currentDirectory;
				cmdScript.Rename     = false;
				cmdScript.Conversion = false;
				cmdScript.ConversionInfo = new ConversionInfo(System.Drawing.Imaging.ImageFormat.Tiff, MainClass.CommonSettings.JpegQuality, false);
				cmdScript.Delete     = false;
				run = true;
			}
			else
			{
				// The Rename batch passes true as the box's third argument; all batches here pass
				// true as the second, which offers format conversion.
				BatchBox box = new BatchBox(currentDirectory, true, batchType == BatchType.Rename);
				if(box.ShowDialog() == DialogResult.OK)
				{
					cmdScript.CurrentDirectory   = currentDirectory;
					cmdScript.BasePath   = box.Path;
					cmdScript.Rename     = box.RenameFiles;
					cmdScript.Conversion = box.ConvertFiles;
					cmdScript.ConversionInfo = box.ConversionInfo;
					cmdScript.Delete     = box.MoveDeleteFiles;

					run = true;
				}
				box.Dispose();
			}

			if(run)
				PerformCommand(cmdScript, false);
		}


		public void DoImageInfoCommand(ImageInfoCommandType type)
		{
			// The command is run directly through DoCommand rather than raised through
			// CommandPerformed, so it does not reach the undo/redo performer.
			ImageInfoCommand imageInfoCommand = new ImageInfoCommand(this, type);

			// for recorder
			DoCommand(imageInfoCommand, true);
		}


		public void EditCommand(ImageCommand cmdImage)
		{
		}
		
		
		public void RepeatLastAction()
		{
		}


		public void KeyDown_(KeyEventArgs kea)
		{
		}


		public void Renew()
		{
			// Both views re-read their contents; most file operations here end with this call.
			dirCtrl.Renew();
			browserCtrl.Renew();
		}


		public void Delete()
		{
			// Both files and directories are deleted; for a focused tree this is the selected
			// directories, or the current directory when none is selected.
			FileItem[] files = GetFileItems(FileItemRange.All, false);
			if(files == null || files.Length == 0)
				return;

			browserCtrl.StopUpdating();

			string[] paths = new string[files.Length];
			for(int i=0; i<files.Length; i++)
				paths[i] = files[i].Path;

			// The deletion runs through the shell with the owning form's window handle, and both
			// views are renewed afterwards.
			ShellFileDelete deleter = new ShellFileDelete(FindForm().Handle, paths);
			deleter.DoOperation();

			Renew();
		}


		public void AttachEditAlbum()
		{
			AttachEditAlbum(currentDirectory);
		}


		public void DetachAlbum()
		{
			// Only directories are accepted; a selection that also holds other items has already
			// been reported and returns null.
			FileItem[] items = GetFileItems(FileItemRange.Directories, false);

			if(items == null || items.Length == 0)
				return;

			// find out if an album.xml file exists in any of the selected directories; put paths into Arraylist
			ArrayList filePaths = new ArrayList();
			foreach(FileItem item in items)
			{
				// A directory counts as an album when it holds an Album.xml file.
				string filePath = item.Path + "\\" + "Album.xml";
				if(File.Exists(filePath))
					filePaths.Add(filePath);
			}
			// If no selected directory holds an album file, nothing is asked and nothing changes.
			if(filePaths.Count == 0 || MainClass.Msg.Show(this, "Album information will be deleted permanently. Continue?", MsgType.YesNo, Name).Equals(DialogResult.No))
				return;

			// delete all files listed in ArrayList
			foreach(string filePath in filePaths)
			{
				try
				{
					// The file's attributes are reset first so a read-only file can be deleted; a
					// file that still cannot be deleted is passed over and the others are still
					// processed.
					File.SetAttributes(filePath, FileAttributes.Normal);
					File.Delete(filePath);
				}
				catch{}
			}

			Renew();
		}


		public void CreateDirectory()
		{
			CreateDirectory(currentDirectory);
		}


		public void CopyMove(bool move)
		{
			// The item list may be null or empty; the private CopyMove then returns without
			// showing a dialog.
			FileItem[] items = GetFileItems(FileItemRange.All, false);
			CopyMove(move, items);
		}


		public void ShowProperties()
		{
			// Properties come from the selected thumbnails when the browser has focus, and
			// otherwise from the tree's last active directory or the current directory.
			ArrayList controlsAL = new ArrayList();
			bool multiselection = false;

			// mouse right button click on a thumbnail item
			if(browserCtrl.ThumbnailControlFocused && browserCtrl.SelectedThumbnails != null && browserCtrl.SelectedThumbnails.Count > 0)
			{
				ThumbnailCollection thumbs = browserCtrl.SelectedThumbnails;
				// The multiselection flag is passed to the dialog so it can show several items at
				// once.
				if(thumbs.Count > 1)
					multiselection = true;

				// same type expected
				Type itemType = thumbs[0].GetType();
				foreach(Thumbnail thumb in thumbs)
				{
					if(!itemType.Equals(thumb.GetType()))
					{
						itemType = null;
						break;
					}
				}

				if(itemType == null)
				{
					MainClass.Msg.Show(this, "More than one type of items has been selected.", MsgType.Warning, Name);
				}
				else
				{
					bool isDirThumbType = itemType.Equals(typeof(DirectoryThumbnail));

					bool allAlbums    = true;
					FileInfoControl fileControl  = null;
					AlbumInfoControl albumControl = null;

					// Only directory, image and plain file thumbnails get a file-info tab; any
					// other type gets none.
					if(isDirThumbType || itemType.Equals(typeof(ImageThumbnail)) || itemType.Equals(typeof(FileThumbnail)))
					{
						FileInfo[] fileInfos = new FileInfo[thumbs.Count];
						for(int i=0; i<fileInfos.Length; i++)
						{
							fileInfos[i] = new FileInfo(thumbs[i].Path, isDirThumbType);
							// allAlbums stays true only if every selected directory is an album,
							// and only then are album tabs built.
							allAlbums = allAlbums && fileInfos[i].IsAlbum;
						}
						fileControl = new FileInfoControl(fileInfos);
					}

					// get album properties
					if(isDirThumbType)
					{
						// display items
						if(allAlbums)
						{
							ArrayList albumInfoArrayList = new ArrayList();
							string notLoaded = "";
							// Loading stops at the first album that fails; its folder name goes
							// into the error and the album tab is left out, while the file tab is
							// still shown.
							for(int i=0; i<thumbs.Count; i++)
							{
								AlbumInfo albumInfo = new AlbumInfo(thumbs[i].Path);
								if(!albumInfo.Load())
								{
									notLoaded = Path.GetFileName(albumInfo.Path);
									break;
								}
								albumInfoArrayList.Add(albumInfo);
							}
							if(albumInfoArrayList.Count == thumbs.Count)
								albumControl = new AlbumInfoControl((AlbumInfo[])albumInfoArrayList.ToArray(typeof(AlbumInfo)));
							else
								MainClass.Msg.Show(this, MainClass.Language.Translate(MSG_ALBUM_NOT_LOADED_1, Name) + notLoaded + MainClass.Language.Translate(MSG_ALBUM_NOT_LOADED_2, Name), MsgType.Error);
						}
					}

					// The album tab is added first and the file tab second; the dialog opens on
					// the last index, so with both present it starts on the file tab.
					if(albumControl != null)
						controlsAL.Add(albumControl);
					if(fileControl != null)
						controlsAL.Add(fileControl);
				}
			}
			else
			{
				// get done item properties
				FileInfo fileInfo = null;
				// An empty last active directory means the tree has no active choice, so the
				// current directory is described instead.
				if(dirCtrl.LastActiveDirectory == string.Empty)
					fileInfo = new FileInfo(currentDirectory, true);
				else
					fileInfo = new FileInfo(dirCtrl.LastActiveDirectory, true);

				controlsAL.Add(new FileInfoControl(new FileInfo[] {fileInfo}));

				if(fileInfo.IsAlbum)
				{
					AlbumInfo albumInfo = null;
					if(dirCtrl.DirTreeFocused && dirCtrl.LastActiveDirectory != string.Empty)
						albumInfo = new AlbumInfo(dirCtrl.LastActiveDirectory);
					else
						albumInfo = new AlbumInfo(currentDirectory);

					if(albumInfo.Load())
						controlsAL.Add(new AlbumInfoControl(new AlbumInfo[] {albumInfo}));
					else
						MainClass.Msg.Show(this, MainClass.Language.Translate(MSG_ALBUM_NOT_LOADED_1, Name) + Path.GetFileName(albumInfo.Path) + MainClass.Language.Translate(MSG_ALBUM_NOT_LOADED_2, Name), MsgType.Error);
				}
			}

			if(controlsAL.Count != 0)
			{
				SafeLoader loader = new SafeLoader();
				Icon icon = loader.LoadIcon(Application.StartupPath + "\\Data\\Dialog.Properties.ico");
				loader = null;

				TabInfoDialog dlg = new TabInfoDialog(icon, MainClass.Language.Translate("Properties", Name), (IInfoProviderControl[])controlsAL.ToArray(typeof(IInfoProviderControl)), controlsAL.Count - 1, false, false, multiselection);
				// OK means changes may have been written, so both views are renewed; the
				// thumbnails are redrawn in either case.
				if(dlg.ShowDialog() == DialogResult.OK)
					Renew();
				dlg.Dispose();

				this.ThumbnailControl.Refresh();
			}
		}


		public void Cut()
		{
			// The cut flag is stored with the items, and the browser is told about the clipboard
			// so it can mark them.
			clipboard.SetFileItems(GetFileItems(FileItemRange.All, false), true);
			UpdateThumbnailsByClipboard();
		}


		public void Copy()
		{
			clipboard.SetFileItems(GetFileItems(FileItemRange.All, false), false);
			UpdateThumbnailsByClipboard();
		}


		public void Paste()
		{
			if(clipboard.IsEmpty)
				return;
			// The user confirms the copy or move with the item count, as in "Move 3 item(s)?".
			if(!AskCopyMove(clipboard.FileItems.Length, clipboard.Cut))
				return;

			// Items go into the current directory. The clipboard's cut flag is both the move flag
			// and the paste flag, so only a pasted cut empties the clipboard when the job
			// finishes; copied items can be pasted again.
			FileCommand cmd = new FileCommand(this, FileCommandType.CopyMove, currentDirectory, clipboard.FileItems, currentDirectory, clipboard.Cut, clipboard.Cut);
			PerformCommand(cmd, false);
		}


		public void SelectAll()
		{
			browserCtrl.SelectAll();
		}


		public void Find(IImagingMainForm imagingMainForm)
		{
			// The search starts in the current directory. The results form is modeless, owned by
			// the main form, and the search begins only after it is shown.
			FindDialog dlg = new FindDialog(currentDirectory);
			if(dlg.ShowDialog().Equals(DialogResult.OK))
			{
				SearchResultsForm form = new SearchResultsForm(imagingMainForm);
				form.Owner = FindForm();
				form.Show();
				form.StartSearch(dlg.CreateSearchData());
			}
			dlg.Dispose();
		}


		public void Sort(TagKey key, bool descending, bool numeric)
		{
			browserCtrl.Sort(key, descending, numeric);
		}


		public string[] GetImageItems(bool raw, bool quietOnNoItems)
		{
			// Null means the selection held other kinds of items and this has been reported; an
			// empty array means nothing was selected.
			FileItem[] items = GetFileItems(raw? FileItemRange.ImagesRaw : FileItemRange.Images, quietOnNoItems);
			if(items == null)
				return null;

			ArrayList list = new ArrayList();
			foreach(FileItem item in items)
				if(item.Path != "")
					list.Add(item.Path);

			return (string[])list.ToArray(typeof(string));
		}




		public void SaveState()
		{
			MainClass.Settings.SetItemValue(Name, "CurrentDirectory", currentDirectory);
			MainClass.Settings.SetItemValue(Name, "ShowDirectories", showDirectories);
			MainClass.Settings.SetItemValue(Name, "ShowAllFiles", showAllFiles);
			MainClass.Settings.SetItemValue(Name, "ShowCaptions", showCaptions);

			// Stored as HidePreview, which the constructor reads back to decide whether to
			// collapse the preview at start.
			MainClass.Settings.SetItemValue(Name, "HidePreview", vSplitter.IsCollapsed);

			this.dirCtrl.SaveState();
			this.browserCtrl.SaveState();
		}


		#endregion Public Instance Methods

		#region Private Methods 

		/// <summary>
		/// basePath is used only when the tree has focus; with the browser focused, the selected
		/// directory thumbnails are used instead.
		/// </summary>
		public void AttachEditAlbum(string basePath)
		{
			try
			{
				IInfoProviderControl[] controls = null;
				bool notAlbum = false;
				bool multiselection = false;

				if(browserCtrl.ThumbnailControlFocused)
				{
					ThumbnailCollection thumbs = browserCtrl.SelectedThumbnails;
					ArrayList fileInfos = new ArrayList();
					ArrayList albumInfos = new ArrayList();
					if(thumbs != null && thumbs.Count > 1)
						multiselection = true;

					if(thumbs != null && thumbs.Count > 0)
					{
						foreach(Thumbnail thumb in thumbs)
						{
							// A non-directory thumbnail stops the loop with a warning; fewer album
							// entries than selected items then means no dialog opens.
							if(!(thumb is DirectoryThumbnail))
							{
								MainClass.Msg.Show(this, "Select only directory thumbnails.", MsgType.Warning, Name);
								break;
							}

							FileInfo fileInfo = new FileInfo(thumb.Path, true);
							// Once any item has proved not to be an album, later albums are no
							// longer loaded, but every directory thumbnail up to a non-directory
							// still gets an entry.
							if(!fileInfo.IsAlbum)
								notAlbum = true;

							AlbumInfo albumInfo = new AlbumInfo(thumb.Path);
							if(!notAlbum && !albumInfo.Load())
								notAlbum = true;

							fileInfos.Add(fileInfo);
							albumInfos.Add(albumInfo);
						}

						// The dialog is built only when each selected item has an album entry,
						// with the album tab first and the file tab second.
						if(albumInfos.Count == thumbs.Count)
							controls = new IInfoProviderControl[] { new AlbumInfoControl((AlbumInfo[])albumInfos.ToArray(typeof(AlbumInfo))), new FileInfoControl((FileInfo[])fileInfos.ToArray(typeof(FileInfo))) };
					}
				}
				else if(dirCtrl.DirTreeFocused)
				{
					FileInfo fileInfo = new FileInfo(basePath, true);
					if(!fileInfo.IsAlbum)
						notAlbum = true;

					AlbumInfo albumInfo = new AlbumInfo(basePath);
					if(!notAlbum && !albumInfo.Load())
						notAlbum = true;

					controls = new IInfoProviderControl[] { new AlbumInfoControl(new AlbumInfo[] {albumInfo}), new FileInfoControl(new FileInfo[] {fileInfo}) };
				}

				SafeLoader loader = new SafeLoader();
				Icon icon = loader.LoadIcon(Application.StartupPath + "\\Data\\Dialog.Properties.ico");
				loader = null;

				if(controls != null)
				{
					TabInfoDialog dlg = new TabInfoDialog(icon, MainClass.Language.Translate("Properties", Name), controls, 0, false, false, multiselection);
					if(dlg.ShowDialog() == DialogResult.OK)
						Renew();
					dlg.Dispose();
				}
			}
			catch(IOException ex)
			{
				MainClass.Msg.Show(this, ex);
			}
		}


		private void CreateDirectory(string baseDirectory)
		{
			// Unlike in CopyMove, the validator's fourth argument is true here, because the user
			// types a name inside baseDirectory rather than a whole path.
			PathValidator validator = new PathValidator(MainClass.Language.Translate("Insert a valid path.", Name), MainClass.Language.Translate("Invalid path text.", Name), true, true);
			TextDialog dlg = new TextDialog(MainClass.Language.Translate("Create Directory", Name), "", validator, false);
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				try
				{
					// create directory
					string newDir = baseDirectory + "\\" + dlg.TextValue;
					
					browserCtrl.StopUpdating();
					// Doubled separators are collapsed, so a base of "C:\" with the name "New"
					// gives "C:\\New", which becomes "C:\New".
					Directory.CreateDirectory(newDir.Replace("\\\\", "\\"));

					Renew();
				}
				catch(Exception ex)
				{
					MainClass.Msg.Show(this, ex);
				}
			}
			dlg.Dispose();
		}


		private void CopyMove(bool move, FileItem[] fileItems)
		{
			if(fileItems == null || fileItems.Length == 0)
				return;

			// The destination is a whole path: only characters no path may hold are refused (a file
			// name's set refuses the separators themselves).
			PathValidator  validator = new PathValidator(MainClass.Language.Translate("Insert a valid path.", Name), MainClass.Language.Translate("Invalid path text.", Name), true, false);
			string title = move? MainClass.Language.Translate("Move", Name) : MainClass.Language.Translate("Copy", Name);

			// take last value or current directory
			string initialDirectory = (string)MainClass.Settings.GetItemValue("LastCopyMoveDirectory", Name, typeof(string), currentDirectory);
			try
			{
				if(!Directory.Exists(initialDirectory))
					initialDirectory = currentDirectory;
			}
			catch
			{
				initialDirectory = currentDirectory;
			}

			TextDialog dlg = new TextDialog(title, initialDirectory, validator, true);
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				try
				{
					bool continueWithoutDirectory = true;
					// A missing destination may still be used if the user agrees; DoCommand
					// creates it before copying.
					if(!Directory.Exists(dlg.TextValue))
						if(MainClass.Msg.Show(this, "Destination directory does not exist. Continue?", MsgType.YesNo, Name) == DialogResult.No)
							continueWithoutDirectory = false;

					if(continueWithoutDirectory)
					{
						FileCommand cmd = new FileCommand(this, FileCommandType.CopyMove, currentDirectory, fileItems, dlg.TextValue, move, false);
						// Setting the process's working directory makes a relative destination
						// resolve against the directory being viewed.
						if(cmd.CurrentDirectory != "")
							Directory.SetCurrentDirectory(cmd.CurrentDirectory);
						PerformCommand(cmd, false);
						
						// The destination is remembered only after the command has been raised.
						MainClass.Settings.SetItemValue("LastCopyMoveDirectory", Name, dlg.TextValue);
					}
				}
				catch(IOException ex)
				{
					MainClass.Msg.Show(this, ex);
				}
				catch(ArgumentException ex)
				{
					MainClass.Msg.Show(this, ex);
				}
			}
			dlg.Dispose();
		}


		private bool LoadPicture(string path, ref string message, ref Picture picture)
		{
			// show info first
			ShowProgressEventArgs spea = new ShowProgressEventArgs();
			spea.Message = MainClass.Language.Translate("Loading image...", Name);
			PerformShowProgress(this, spea);

			PictureIOService pictureIOService = new PictureIOService();
			bool retval = pictureIOService.LoadPictureSafe(path, ref picture, ref message);
			pictureIOService = null;

			// clear info
			spea.Message = "";
			PerformShowProgress(this, spea);

			return retval;
		}
		

		private void UpdateThumbnailsByClipboard()
		{
			browserCtrl.UpdateThumbnailsByClipboard(clipboard);
		}


		///////////////////
		// jobs
		private void PerformDoJob(Job job, object inputData)
		{
			// Jobs run only through DoJob subscribers; with none, the job is never started.
			if(mDoJob != null)
				mDoJob(job, inputData);
		}

		public void JobOnFinished(object obj, ShowProgressEventArgs spea)
		{
			// run in the GUI thread
			if(InvokeRequired)
			{
				ShowProgressEventHandler spHandler = new ShowProgressEventHandler(JobOnFinished);
				Invoke(spHandler, new object[] { obj, spea });
				return;
			}


			// clear
			PerformShowProgress(this, new ShowProgressEventArgs());

			if(obj == null || !spea.OK)
				return;


			// work with the finished job
			Job job = (Job)obj;
			if(job is HistogramCounter)
			{
				// show histogram dialog
				HistogramCounterData data = (HistogramCounterData)spea.Data;
				// The histogram is shown modally; afterwards its bitmap, the one DoCommand passed
				// in, is disposed.
				using(HistogramDialog histogram = new HistogramDialog(data.Histogram, data.Peaks, data.Pixels))
					histogram.ShowDialog();
				data.Bitmap.Dispose();
				return;
			}
			else if(job is ExposureCounter)
			{
				// show exposure dialog
				ExposureCounterData data = (ExposureCounterData)spea.Data;
				using(ExposureDialog dialog = new ExposureDialog(data.Picture, data.UnderexposedPixels, data.OverexposedPixels))
					dialog.ShowDialog();
				data.Bitmap.Dispose();
				return;
			}
			else if(spea.Data != null || spea.Data is FileCommand)
			{
				if(spea.Data != null && spea.OK)
				{
					// only clipboard
					if(spea.Data is FileCommand)
						if(((FileCommand)spea.Data).Paste)
							clipboard.Empty();
				}
			}
			// Every other finished job ends with both views renewed so they show the new files.
			Renew();
		}


		/// <summary>
		/// Get file items.
		/// </summary>
		/// <param name="range"></param>
		/// <param name="quietOnNoItems">Do not display 'No items selected' if False.</param>
		/// <returns></returns>
		private FileItem[] GetFileItems(FileItemRange range, bool quietOnNoItems)
		{
			// Which view has focus decides the source. Null means the selection held the wrong
			// kind of item and a warning was shown; an empty array means nothing was selected.
			if(dirCtrl.DirTreeFocused)
			{
				// The tree can only supply directories, so a request for files or images from it
				// is refused.
				if(range != FileItemRange.All && range != FileItemRange.Directories)
				{
					MainClass.Msg.Show(this, MSG_ONLY_DESIRED_ITEMS, MsgType.Warning, Name);
					return null;
				}

				// directory selected or directory in the dircontrol textbox entered
				string[] dirs = dirCtrl.SelectedDirectories;
				// With no directory selected, the current directory stands in when it exists.
				if(dirs == null || dirs.Length == 0)
					if(currentDirectory != null && Directory.Exists(currentDirectory))
						dirs = new string[] { currentDirectory };

				if(dirs == null || dirs.Length == 0)
				{
					if(!quietOnNoItems)
						MainClass.Msg.Show(this, "No items selected.", MsgType.Warning, Name);
					return new FileItem[0];
				}

				ArrayList items = new ArrayList();
				foreach(string dir in dirs)
					items.Add(new FileItem(dir, true));
				return (FileItem[])items.ToArray(typeof(FileItem));
			}
			else
			{
				ThumbnailCollection thumbs = browserCtrl.SelectedThumbnails;
				if(thumbs != null && thumbs.Count > 0)
				{
					if(thumbs != null && thumbs.Count > 0)
					{
						ArrayList items = new ArrayList();

						// Images excludes raw files and ImagesRaw accepts only raw files; Files
						// accepts anything but directories, and All accepts every thumbnail,
						// flagging directories.
						switch(range)
						{
							case FileItemRange.Directories:
								foreach(Thumbnail thumb in thumbs)
									if(thumb is DirectoryThumbnail)
										items.Add(new FileItem(thumb.Path, true));
								break;
							
							case FileItemRange.Images:
								foreach(Thumbnail thumb in thumbs)
									if(thumb is ImageThumbnail && !RawService.IsRaw(thumb.Path))
										items.Add(new FileItem(thumb.Path, false));
								break;

							case FileItemRange.ImagesRaw:
								foreach(Thumbnail thumb in thumbs)
									if(thumb is ImageThumbnail && RawService.IsRaw(thumb.Path))
										items.Add(new FileItem(thumb.Path, false));
								break;

							case FileItemRange.Files:
								foreach(Thumbnail thumb in thumbs)
									if(!(thumb is DirectoryThumbnail))
										items.Add(new FileItem(thumb.Path, false));
								break;

							case FileItemRange.All:
								foreach(Thumbnail thumb in thumbs)
									items.Add(new FileItem(thumb.Path, (thumb is DirectoryThumbnail)));
								break;
						}

						// If any selected thumbnail was filtered out, the whole selection is
						// refused: three selected items including one directory, asked for as
						// Images, give two items instead of three, so a warning is shown and null
						// is returned.
						if(thumbs.Count != items.Count && range != FileItemRange.All)
						{
							MainClass.Msg.Show(this, MSG_ONLY_DESIRED_ITEMS, MsgType.Warning, Name);
							return null;
						}

						return (FileItem[])items.ToArray(typeof(FileItem));
					}
				}
				if(!quietOnNoItems)
					MainClass.Msg.Show(this, "No items selected.", MsgType.Warning, Name);
				return new FileItem[0];
			}
		}


		private bool GetOutputFiles(string[] inputFiles, string currentDirectory, string basePath, bool rename, bool conversion, 
			ConversionInfo conversionInfo, out string[] outputFiles)
		{
			// Output names come from the renaming service; a missing or empty result means there
			// is nothing to process.
			RenamingService renamingService = new RenamingService();
			outputFiles = renamingService.GetOutputFiles(inputFiles, currentDirectory, basePath, rename, conversion, conversionInfo);
			if(outputFiles == null || outputFiles.Length == 0)
				return false;

			bool outputFileExists = false;
			foreach(string file in outputFiles)
			{
				// An empty output name marks a file that cannot be processed, and the whole batch
				// is refused.
				if(file == "")
				{
					MainClass.Msg.Show(this, "Some of the files cannot be processed.", MsgType.Warning, Name);
					return false;
				}
				// One existing output file is enough for a single overwrite prompt; the search
				// stops at the first one found.
				if(File.Exists(file))
				{
					outputFileExists = true;
					break;
				}
			}

			if(outputFileExists && MainClass.Msg.Show(this, "Some of the output files already exists. Continue?", MsgType.YesNo, Name).Equals(DialogResult.No))
				return false;

			return true;
		}


		private void DirectoryControlOnStopUpdating(object obj, EventArgs ea)
		{
			browserCtrl.StopUpdating();
		}


		private void ControlOnDirectoryChanged(object obj, string path)
		{
			// Assigning the property rather than the field turns the navigation into a
			// ChangeDirectory command.
			this.CurrentDirectory = path;
		}


		private void DirectoryControlOnCreateDirectory(object obj, EventArgs ea)
		{
			// Uses the tree's last active directory, or the current directory when that is empty.
			CreateDirectory(dirCtrl.LastActiveDirectory.Equals(string.Empty)? currentDirectory : dirCtrl.LastActiveDirectory);
		}


		private void ControlOnCopyMove(string[] source, string destination, bool move)
		{
			if(source == null || source.Length == 0 || destination == null)
				return;

			// Nothing is copied or moved unless the user confirms with the item count.
			if(!AskCopyMove(source.Length, move))
				return;

			try
			{
				FileItem[] files = new FileItem[source.Length];

				// get relevant dirs
				string[] dirs = Directory.GetDirectories(Path.GetDirectoryName(source[0]));
				int i;
				for(i=0; i<dirs.Length; i++)
					dirs[i] = Path.GetFileName(dirs[i]).ToLower();
				Array.Sort(dirs);

				// set up FileItems
				int pos;
				for(i=0; i<source.Length; i++)
				{
					pos = Array.BinarySearch(dirs, Path.GetFileName(source[i]).ToLower());
					if(pos >= 0 && pos < dirs.Length)
						files[i] = new FileItem(source[i], true);
					else
						files[i] = new FileItem(source[i], false);
				}

				FileCommand cmd = new FileCommand(this, FileCommandType.CopyMove, "", files, destination, move, false);
				PerformCommand(cmd, false);
			}
			catch(IOException ex)
			{
				MainClass.Msg.Show(this, ex);
			}
		}


		private void ControlOnCopyFiles(object obj, EventArgs ea)
		{
			FileItem[] items = null;
			// With the tree focused only its last active directory is copied; otherwise all
			// selected items are.
			if(dirCtrl.DirTreeFocused)
				items = new FileItem[] { new FileItem(dirCtrl.LastActiveDirectory, true) };
			else
				items = GetFileItems(FileItemRange.All, false);
			CopyMove(false, items);
		}


		private void ControlOnMoveFiles(object obj, EventArgs ea)
		{
			FileItem[] items = null;
			if(dirCtrl.DirTreeFocused)
				items = new FileItem[] { new FileItem(dirCtrl.LastActiveDirectory, true) };
			else
				items = GetFileItems(FileItemRange.All, false);
			CopyMove(true, items);
		}


		private void BrowserControlOnOpenImage(string path)
		{
			if(mOpenImage != null)
				mOpenImage(path);
		}
		
		
		private void BrowserControlOnOpenFile(string path)
		{
			if(mOpenFile != null)
				mOpenFile(path);
		}


		private void BrowserControlOnSelectionChanged(object obj, EventArgs ea)
		{
			// A collapsed preview is just cleared; when it is open, only an image thumbnail
			// replaces the preview, and other selections leave it as it is.
			if(vSplitter.IsCollapsed)
				quickPreviewCtrl.Clear();
			else if(obj != null && obj is ImageThumbnail)
				quickPreviewCtrl.SetSlide(((ImageThumbnail)obj).Path);
		}


		private bool ControlOnRenameFile(object obj, string path, string newName, bool directory)
		{
			// Returns false for a missing path or name, for a target that already exists, or after
			// a reported error; returns true only after a move.
			if(path == null || newName == null || path == "" || newName == "")
				return false;

			browserCtrl.StopUpdating();
			try
			{
				// The new name is placed in the same directory as the old path, so renaming never
				// moves an item elsewhere.
				string newFile = Path.GetDirectoryName(path) + "\\" + newName;
				if(File.Exists(newFile) || Directory.Exists(newFile))
					return false;

				if(directory)
					Directory.Move(path, newFile);
				else
					File.Move(path, newFile);
				// A rename raised by the directory tree view does not renew the views here; other
				// renames do.
				if(!(obj is DirectoryTreeView))
					Renew();
				return true;
			}
			catch(Exception ex)
			{
				MainClass.Msg.Show(this, ex);
			}

			return false;
		}


		private void DirectoryControlOnAttachEditAlbum(object obj, EventArgs ea)
		{
			AttachEditAlbum(dirCtrl.LastActiveDirectory.Equals(string.Empty)? currentDirectory : dirCtrl.LastActiveDirectory);
		}


		private void ControlOnShowDirectoriesCaptionsFiles(object obj, bool showDirs, bool showCaptions, bool showAllFiles)
		{
			// The directory is reloaded only when the directories or all-files flag changes;
			// captions are switched without a reload.
			if(showDirectories != showDirs || this.showAllFiles != showAllFiles)
			{
				showDirectories = showDirs;
				this.showAllFiles = showAllFiles;
				browserCtrl.SetCurrentDirectory(currentDirectory, showDirs, showAllFiles);
			}

			this.showCaptions = showCaptions;
			browserCtrl.ShowCaptions = showCaptions;
		}
		

		private void ControlOnShowProperties(object obj, EventArgs ea)
		{
			ShowProperties();
		}


		private void ControlOnWantDelete(object obj, EventArgs ea)
		{
			Delete();
		}


		private void VSplitterOnSplitterToggled(object obj, EventArgs ea)
		{
			quickPreviewCtrl.Clear();
		}


		private void DirectoryControlOnAfterRefresh(object obj, EventArgs ea)
		{
			browserCtrl.StartUpdating();
		}


		private bool PerformCommand(ICommand cmd, bool toUndo)
		{
			// Returns false when nobody listens; otherwise it returns the result of the last
			// subscriber in the chain, as a multicast delegate does.
			return mCommandPerformed != null && mCommandPerformed(cmd, true, true, toUndo);
		}
		

		private void PerformShowProgress(object obj, ShowProgressEventArgs spea)
		{
			if(mShowProgress != null)
				mShowProgress(obj, spea);
		}
		



		private bool AskCopyMove(int totalFiles, bool move)
		{
			// Builds a question such as "Copy 3 item(s)?" from translated parts and returns true
			// only for Yes.
			string result = move? MainClass.Language.Translate("Move", Name) : MainClass.Language.Translate("Copy", Name);
			String secondPart = totalFiles.ToString() + " " + MainClass.Language.Translate("item(s)?", Name);
			String msg = result + " " + secondPart;
			return MainClass.Msg.Show(this, msg, MsgType.YesNo) == DialogResult.Yes;
		}
		#endregion Private Methods
	}

	#endregion Public Class FilesTab
}
