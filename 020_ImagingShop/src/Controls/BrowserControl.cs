/*
 * Shows one folder's contents as thumbnails, with a navigation bar docked on top and a collapsible
 * quick-notes panel docked at the bottom. SetCurrentDirectory runs a MetadataLoader, either inline
 * or as a job handed to the DoJob subscriber, and UpdateThumbnails then filters and sorts what the
 * loader found. Renew reloads the same folder and compares the result with what is displayed,
 * refreshing changed thumbnails in place or replacing the whole set. Menu, child-control and notes
 * events are forwarded outward through private delegate fields exposed as events. Display settings
 * are read in the constructor under this.Name and written back by SaveState under the same keys.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using WelmeRa.Components;
using WelmeRa.Controls;
using ImagingShop.Commands;
using ImagingShop.Dialogs;
using ImagingShop.Services;
using ViewerControls;
using AppInfo;
using CommandInterface;

namespace ImagingShop.Controls
{
	// The BrowserControl class
	/// <summary>
	/// Summary description for BrowserControl.
	/// </summary>
	public sealed class BrowserControl : System.Windows.Forms.UserControl, IStatusInfoProvider, IShowThumbnailsFilesControl
	{

		#region Constants

		/// <summary>
		/// Default caption template, used when the settings store holds no
		/// "ThumbnailControlCaptionTextImage" value; SaveState writes the current template back
		/// under that key.
		/// </summary>
		public const string DEFAULT_CAPTION_TEXT_IMAGE = "[Filename][FileExtension]\r\n[DateTime:L], [DateTime:T]\r\n[XResolution> DPI|-][ApertureValue<, F:.][ISOSpeedRatings<, ISO ]";
		/// <summary>
		/// Default tooltip template, used the same way under the "ThumbnailControlToolTipTextImage"
		/// key.
		/// </summary>
		public const string DEFAULT_TOOLTIP_TEXT_IMAGE = "[XPTitle:<l]: [XPTitle|-]\r\n[XPSubject:<l]: [XPSubject|-]\r\n[XPAuthor:<l]: [XPAuthor|-]\r\n[XPKeywords:<l]: [XPKeywords|-]\r\n[XPComment:<l]: [XPComment|-]";
		/// <summary>
		/// With true as the default, the notes panel starts collapsed until SaveState has stored a
		/// "HideNotes" value.
		/// </summary>
		private const bool DEFAULT_HIDE_NOTES = true;
		/// <summary>
		/// Icon file name, resolved under the Data folder beside the executable when a viewer
		/// window is opened.
		/// </summary>
		private const string FILE_ICON_VIEWER = "Dialog.Viewer.ico";
		/// <summary>
		/// Fallback palette name used when Palettes.xml is missing or cannot be read.
		/// </summary>
		private const string DEFAULT_THUMBNAILPAINTER_PALETTE_NAME = "Default";
		
		#endregion

		#region Used components

    private System.ComponentModel.Container components;
    
		#endregion

		#region Internal controls

    private ThumbnailControl thumbnailCtrl;
    private NavigationControl navigationCtrl;
    private NotesControl notesCtrl;
    private CollapsibleSplitter vSplitter;

		#endregion

		#region Enclosed types and global delegates

    /// <summary>
    /// Signature of the callback that ThumbnailControl uses to ask this control for its current
    /// folder path.
    /// </summary>
    public delegate string CurrentDirectoryDelegate();

		#endregion

		#region Public properties
		
		public ThumbnailControl ThumbnailControl
		{
			get { return thumbnailCtrl; }
		}

		public bool ThumbnailControlFocused
		{
			get { return thumbnailCtrl.Focused; }
		}

		public bool ShowDirectories
		{
			get { return showDirectories; }
		}

		public bool ShowCaptions
		{
			get { return thumbnailCtrl.Thumbnail_ShowCaption; }
			set { thumbnailCtrl.Thumbnail_ShowCaption = value; }
		}

		public bool ShowAllFiles
		{
			get { return showAllFiles; }
		}

		public bool QuickNotesVisible
		{
			get { return !vSplitter.IsCollapsed; }
		}

		public ThumbnailCollection SelectedThumbnails
		{
			get { return thumbnailCtrl.SelectedThumbnails; }
		}

		/// <summary>
		/// Reads the default palette name from the first DefaultPalette element of Palettes.xml in
		/// the application data path, returning its name attribute and stopping at that element. A
		/// missing file or any exception, such as malformed XML, yields "Default" instead. If the
		/// file exists but has no such element, the initial String.Empty is returned.
		/// </summary>
		private string DefaultThumbnailPainterPalette
		{
			get
			{
				string rv = String.Empty;
				XmlTextReader tr = null;
				try
				{
					// C:\Documents and Settings\All Users\Data programov\Imaging Shop\Palettes.xml
					string palettesFile = MainClass.ApplicationInfo.GetApplicationDataPath(true) + "Palettes.xml";
					if(File.Exists(palettesFile))
					{
						tr = new XmlTextReader(palettesFile);
						tr.WhitespaceHandling = WhitespaceHandling.None;
						while(tr.Read())
						{
							if(tr.NodeType.Equals(XmlNodeType.Element))
							{
								if(tr.Name.Equals("DefaultPalette"))
								{
									rv = tr.GetAttribute("name");
									break;
								}
							}
						}
					}
					else rv = DEFAULT_THUMBNAILPAINTER_PALETTE_NAME;
				}
				catch
				{
					rv = DEFAULT_THUMBNAILPAINTER_PALETTE_NAME;
				}
				finally
				{
					// The reader is closed here whether the loop broke early, ran to the end or
					// threw.
					if(tr != null) tr.Close();
				}
				return rv;
			}
		}

		#endregion

		#region Private members

		/// <summary>
		/// These private delegate fields back the explicit event accessors further down, so this
		/// control can raise the events itself (e.g. MenuCopy invokes copyFiles).
		/// </summary>
		private FilesTab.ShowDirectoriesCaptionsFilesDelegate showDirectoriesCaptionsFiles;
		private FilesTab.DirectoryChangedDelegate directoryChanged;
		private FilesTab.CopyMoveDelegate copyMove;
		private EventHandler copyFiles;
		private EventHandler moveFiles;
		private EventHandler showProperties;
		private FilesTab.RenameFileDelegate renameFile;
		private ThumbnailControl.OpenFileDelegate openImage;
		private ThumbnailControl.OpenFileDelegate openFile;
		private EventHandler wantDelete;
		private CommandInterface.ShowProgressEventHandler showProgress;
		private EventHandler selectionChanged;
		private ProgressProvider.DoJobDelegate doJob;

		/// <summary>
		/// Holds the folder path with doubled backslashes collapsed. While it is empty, Renew does
		/// nothing.
		/// </summary>
		private string currentDirectory = String.Empty;
		private bool showDirectories;
		private bool showAllFiles;
		#endregion

		public BrowserControl()
		{
			// This call runs first so that this.Name is already "BrowserControl" before it is used
			// as the settings section and translation context below.
			InitializeComponent();

			// navigationCtrl

			ArrayList aList = new ArrayList();
			// Menu open
			aList.Add(new IconMenuItem("Open", -1, new EventHandler(MenuOpen), true));
			// Each menu is built as a flat list and then wrapped in a TContextMenu with the
			// language service and this.Name. The three menus are for directory, image and
			// other-file thumbnails; only the image menu offers the viewer and thumbnail refresh.
			aList.Add(new IconMenuItem("-"));
			aList.Add(new IconMenuItem("Rename...", -1, new EventHandler(MenuRename))); 
			aList.Add(new IconMenuItem("Copy...", -1, new EventHandler(MenuCopy)));
			aList.Add(new IconMenuItem("Move...", -1, new EventHandler(MenuMove)));
			aList.Add(new IconMenuItem("Delete...", -1, new EventHandler(MenuDelete)));
			aList.Add(new IconMenuItem("-"));
			aList.Add(new IconMenuItem("Properties...", -1, new EventHandler(MenuProperties)));

			ArrayList aList1 = new ArrayList();
			// Menu for selected ImageThumbnail
			aList1.Add(new IconMenuItem("Open", -1, new EventHandler(MenuOpen), true));
			aList1.Add(new IconMenuItem("Open in Viewer", -1, new EventHandler(MenuOpenViewer)));
			aList1.Add(new IconMenuItem("-"));
			aList1.Add(new IconMenuItem("Rename...", -1, new EventHandler(MenuRename)));
			aList1.Add(new IconMenuItem("Copy...", -1, new EventHandler(MenuCopy)));
			aList1.Add(new IconMenuItem("Move...", -1, new EventHandler(MenuMove)));
			aList1.Add(new IconMenuItem("Delete...", -1, new EventHandler(MenuDelete)));
			aList1.Add(new IconMenuItem("-"));
			aList1.Add(new IconMenuItem("Properties...", -1, new EventHandler(MenuProperties)));
			// Only for ImageThumbnails
			aList1.Add(new IconMenuItem("-"));
			aList1.Add(new IconMenuItem("Refresh Thumbnail(s)", -1, new EventHandler(MenuRefresh)));


			ArrayList aList2 = new ArrayList();
			// Menu for selected FileThumbnail
			aList2.Add(new IconMenuItem("Open", -1, new EventHandler(MenuOpen), true));
			aList2.Add(new IconMenuItem("-"));
			aList2.Add(new IconMenuItem("Rename...", -1, new EventHandler(MenuRename))); 

			ContextMenu ctxDirectoryThumbnails = new TContextMenu((IconMenuItem[])aList.ToArray(typeof(IconMenuItem)), MainClass.Language, this.Name, !MainClass.SafeMode); 
			ContextMenu ctxImageThumbnails = new TContextMenu((IconMenuItem[])aList1.ToArray(typeof(IconMenuItem)), MainClass.Language, this.Name, !MainClass.SafeMode);
			ContextMenu ctxFileThumbnails = new TContextMenu((IconMenuItem[])aList2.ToArray(typeof(IconMenuItem)), MainClass.Language, this.Name, !MainClass.SafeMode);

			// thumbnailControl - parent panel
			System.Windows.Forms.Panel thumbnailContainer = new System.Windows.Forms.Panel();
			thumbnailContainer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			thumbnailContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			// Docking follows the order in which children are attached. Attached first, this fill
			// panel is laid out last and takes whatever space the top navigation bar, the splitter
			// and the notes panel leave.
			thumbnailContainer.Parent = this;

			// thumbnailControl
			thumbnailCtrl = new ThumbnailControl();
			thumbnailCtrl.DirectoryThumbnailContextMenu = ctxDirectoryThumbnails;
			thumbnailCtrl.ImageThumbnailContextMenu = ctxImageThumbnails;
			thumbnailCtrl.FileThumbnailContextMenu = ctxFileThumbnails;
			thumbnailCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			thumbnailCtrl.Parent = thumbnailContainer;
			// Lets ThumbnailControl ask for the folder path that this control holds.
			thumbnailCtrl.CurrentDirectory += new CurrentDirectoryDelegate(ThumbnailControlOnCurrentDirectory);

			// Setup the ThumbnailControl
			thumbnailCtrl.CaptionFontSize = (float)MainClass.Settings.GetItemValue(this.Name, "ThumbnailControlCaptionFontSize", typeof(float), (float)8.25);
			thumbnailCtrl.StrFont = (string)MainClass.Settings.GetItemValue(this.Name, "ThumbnailControlCaptionFont", typeof(string), ("Tahoma"));
			thumbnailCtrl.CaptionAntiAliasing = (ushort)MainClass.Settings.GetItemValue(this.Name, "ThumbnailControlCaptionAntiAliasing", typeof(ushort), (ushort)0);
			thumbnailCtrl.ShowToolTips = (bool)MainClass.Settings.GetItemValue(this.Name, "ThumbnailControlShowToolTips", typeof(bool), true);
			thumbnailCtrl.CaptionTextImage = (string)MainClass.Settings.GetItemValue(this.Name, "ThumbnailControlCaptionTextImage", typeof(string), DEFAULT_CAPTION_TEXT_IMAGE);
			thumbnailCtrl.ToolTipTextImage = (string)MainClass.Settings.GetItemValue(this.Name, "ThumbnailControlToolTipTextImage", typeof(string), DEFAULT_TOOLTIP_TEXT_IMAGE);
			thumbnailCtrl.ThumbnailCenterH = (bool)MainClass.Settings.GetItemValue(this.Name, "ThumbnailControlThumbnailCenterH", typeof(bool), true);
			thumbnailCtrl.ThumbnailCenterV = (bool)MainClass.Settings.GetItemValue(this.Name, "ThumbnailControlThumbnailCenterV", typeof(bool), false);
			thumbnailCtrl.ThumbnailSpacing = (int)MainClass.Settings.GetItemValue(this.Name, "ThumbnailControlThumbnailSpacing", typeof(int), 2);

			// Setup the ThumbnailPainter
			string pntName = (string)MainClass.Settings.GetItemValue(this.Name, "ThumbnailControlThumbnailPainter", typeof(string), "DefaultThumbnailPainter");
			// This value is read from the "ThumbnailControlThumbnailImageWidth" key, default 128,
			// and is passed to ThumbnailPainter.FromString as the thumbnail size.
			int tbHeight = (int)MainClass.Settings.GetItemValue(this.Name, "ThumbnailControlThumbnailImageWidth", typeof(int), 128);

			// Setup the ThumbnailPalette
			string pntPalName = (string)MainClass.Settings.GetItemValue(this.Name, "ThumbnailControlThumbnailPainterPalette", typeof(string), DefaultThumbnailPainterPalette);
			ThumbnailPalette pntPal = new ThumbnailPalette(pntPalName, true);
			
			// Create and setup the ThumbnailPainter
			ThumbnailPainter painter = ThumbnailPainter.FromString(pntName, pntPal, tbHeight, thumbnailCtrl);
			// Set Painter to ThumbnailControl
			thumbnailCtrl.ThumbnailPainter = painter;

			// navigationCtrl
			navigationCtrl = new NavigationControl();
			navigationCtrl.Dock = System.Windows.Forms.DockStyle.Top;
			navigationCtrl.Parent = this;

			// notesCtrl
			notesCtrl = new NotesControl();
			notesCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			// Notes panel
			System.Windows.Forms.Panel notesPanel = new System.Windows.Forms.Panel();
			notesPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			notesPanel.Size = notesCtrl.Size;
			notesPanel.Controls.Add(notesCtrl);

			// vSplitter
			vSplitter = new WelmeRa.Controls.CollapsibleSplitter();
			vSplitter.UseAnimations = false;
			vSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			vSplitter.ControlToHide = notesPanel;
			vSplitter.Location = new System.Drawing.Point(72, 100);
			vSplitter.Parent = this;
			// When the stored flag is true, the splitter is toggled once to start collapsed.
			// SaveState stores IsCollapsed under the same key, so the state round-trips.
			vSplitter.VisualStyle = VisualStyles.Office2003;
			// Restore hiding of notes
			bool hide = (bool)MainClass.Settings.GetItemValue(this.Name, "HideNotes", typeof(bool), DEFAULT_HIDE_NOTES);
			if(hide)
				vSplitter.ToggleSplitter();

			notesPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			// Attached last, the notes panel is docked first at the very bottom, with the splitter
			// placed just above it.
			notesPanel.Parent = this;

			// Syncs the navigation zoom control with the painter's minimum and current thumbnail
			// widths so it starts at the restored size.
			navigationCtrl.UpdateThumbnailZoom(thumbnailCtrl.ThumbnailPainter.MinThumbnailImageWidth, thumbnailCtrl.ThumbnailPainter.ThumbnailImageWidth);
			navigationCtrl.DirectoryChanged += new FilesTab.DirectoryChangedDelegate(ControlOnDirectoryChanged);
			navigationCtrl.ZoomChanged += new EventHandler(NavigationControlOnZoomChanged);
			navigationCtrl.ZoomIn +=new EventHandler(NavigationControlOnZoomIn);
			navigationCtrl.ZoomOut +=new EventHandler(NavigationControlOnZoomOut);

			// Folder changes from both the navigation bar and a thumbnail double-click go through
			// the same forwarder.
			thumbnailCtrl.DirectoryChanged += new FilesTab.DirectoryChangedDelegate(ControlOnDirectoryChanged);
			thumbnailCtrl.CopyMove += new FilesTab.CopyMoveDelegate(ThumbnailControlOnCopyMove);
			thumbnailCtrl.OpenImage += new ThumbnailControl.OpenFileDelegate(ThumbnailControlOnOpenImage);
			thumbnailCtrl.OpenFile += new ThumbnailControl.OpenFileDelegate(ThumbnailControlOnOpenFile);
			thumbnailCtrl.CurrentDirectory += new CurrentDirectoryDelegate(ThumbnailControlOnCurrentDirectory);
			thumbnailCtrl.WantDelete += new EventHandler(ThumbnailControlOnWantDelete);
			thumbnailCtrl.SelectionChanged += new EventHandler(ThumbnailControlOnSelectionChanged);

			notesCtrl.WantSet += new EventHandler(NotesControlOnWantSet);
			notesCtrl.WantNext += new EventHandler(NotesControlOnWantNext);
			notesCtrl.WantHide +=new EventHandler(NotesControlOnWantHide);
		}

		/// <summary>
		/// Forwards translation to the navigation and notes controls.
		/// </summary>
		public void Translate()
		{
			navigationCtrl.Translate();
			notesCtrl.Translate();
		}

    public void Renew()
    {
		// Nothing has been loaded yet, so there is nothing to compare.
		if(currentDirectory.Equals(String.Empty)) return;

		ThumbnailCollection oldThumbnails = new ThumbnailCollection(thumbnailCtrl.Thumbnails);
		ThumbnailCollection newThumbnails = GetThumbnailsFromCurrentDir();
		// A background load reloads the folder itself when it finishes.
		if(newThumbnails == null) return;

		// Incorrect NewThumbnails collection
		if(newThumbnails == null || newThumbnails.Count == 0 || oldThumbnails == null || oldThumbnails.Count == 0 || newThumbnails.Count != oldThumbnails.Count)
		{
			// With no basis for a per-item comparison, the fresh collection simply replaces the
			// displayed one. For example, 10 shown and 11 found after a file is added.
			thumbnailCtrl.Thumbnails = newThumbnails;
			return;
		}

		// Sort oldThumbnails and newThumbnails
		oldThumbnails.Sort(TagKey.FilePath, false, false);
		newThumbnails.Sort(TagKey.FilePath, false, false);

		bool needRefresh = false;
		
		// An item is either refreshed in place or, on the first mismatch, the whole set is
		// replaced. When every pair matches, the displayed thumbnails are kept and only the
		// changed ones are rebuilt.
		for(int i = 0; i < newThumbnails.Count; i ++)
		{
			// If thumbnail is updating, set need repaint
			if(oldThumbnails[i].State == ThumbnailState.None)
				needRefresh = true;
			
			bool ok = true;
			// Must be same types
			if(oldThumbnails[i].GetType() != newThumbnails[i].GetType()) ok = false;
			else
			{
				// Get DiretoryThumbnails 
				if(oldThumbnails[i] is DirectoryThumbnail)
				{
					DirectoryThumbnail oldDTh = (DirectoryThumbnail)oldThumbnails[i];
					DirectoryThumbnail newDTh = (DirectoryThumbnail)newThumbnails[i];
					// Paths are compared after collapsing doubled backslashes and lowercasing, so
					// "C:\\Photos\\A" and "c:\photos\a" count as the same folder.
					if(oldDTh.Path.Replace("\\\\", "\\").ToLower() != newDTh.Path.Replace("\\\\", "\\").ToLower()) ok = false;
					else
					{
						// Album file of the directory
						string albumFile = oldDTh.Path + "\\" + "Album.xml";

						// Need Update thumbnails
						if(File.Exists(albumFile) != oldDTh.IsAlbum)
						{
							oldDTh.RefreshThumbnail();
							needRefresh = true;
							continue;
						}
						else if(oldDTh.IsAlbum)
						{
							// Album write times are compared field by field down to the second, so
							// changes within the same second are ignored (12:00:05.100 and
							// 12:00:05.900 count as equal).
							if(newDTh.AlbumLastWriteTime.Second == oldDTh.AlbumLastWriteTime.Second
								&& newDTh.AlbumLastWriteTime.Minute == oldDTh.AlbumLastWriteTime.Minute
								&& newDTh.AlbumLastWriteTime.Hour == oldDTh.AlbumLastWriteTime.Hour
								&& newDTh.AlbumLastWriteTime.Day == oldDTh.AlbumLastWriteTime.Day
								&& newDTh.AlbumLastWriteTime.Month == oldDTh.AlbumLastWriteTime.Month
								&& newDTh.AlbumLastWriteTime.Year == oldDTh.AlbumLastWriteTime.Year)
							{
								continue;
							}
							else
							{
								oldDTh.RefreshThumbnail();
								needRefresh = true;
							}
						}
					}
				}
					// Get ImageThumbnails 
				else if(oldThumbnails[i] is ImageThumbnail)
				{
					ImageThumbnail oldITh = (ImageThumbnail)oldThumbnails[i];
					ImageThumbnail newITh = (ImageThumbnail)newThumbnails[i];
					// Image paths are compared case-insensitively, without the backslash
					// normalisation used for folders.
					if(oldITh.Path.ToLower() != newITh.Path.ToLower()) ok = false;
					else
					{
						// Check thumbnail states
						if(oldITh.State == ThumbnailState.Loaded)
						{
							DateTime oldTime = new DateTime(Convert.ToInt64(oldITh.Metadata.GetTag(TagKey.FileWriteTime).Data));
							DateTime newTime = new DateTime(Convert.ToInt64(newITh.Metadata.GetTag(TagKey.FileWriteTime).Data));

							// The stored write times are tick counts, so any difference, even
							// under a second, counts as a change.
							if(!Convert.ToInt64(oldITh.Metadata.GetTag(TagKey.FileWriteTime).Data).Equals(Convert.ToInt64(newITh.Metadata.GetTag(TagKey.FileWriteTime).Data)))
							{
								// the changed file's tags (its notes) come with it
								oldITh.Metadata = newITh.Metadata;
								oldITh.RefreshThumbnail();
								needRefresh = true;
							}
						}
					}
				}
			}
			// If collections differ, set newThumbnails and return
			if(!ok)
			{
				// The pairing sort by path is replaced by the user's sort settings before the set
				// is shown, matching what UpdateThumbnails produces.
				newThumbnails.Sort(MainClass.CommonSettings.SortKey, MainClass.CommonSettings.SortDescending, MainClass.CommonSettings.SortNumeric);
				thumbnailCtrl.Thumbnails = newThumbnails;
				return;
			}
		}

		// If thumbnail exist that updated and loaded thumbnail in the ThumbnailCollection 
		if(needRefresh)
		{
			// Clear notes
			notesCtrl.UpdateNotes(null);

			// Restart
			thumbnailCtrl.StartUpdating();
		}
    }

		/// <summary>
		/// Switches the displayed folder and the directory and other-file filters. The call is a
		/// no-op when the normalised path and both flags are unchanged, so repeated calls do not
		/// reload.
		/// </summary>
		public void SetCurrentDirectory(string path, bool showDirectories, bool showAllFiles)
		{
			string pth = path.Replace("\\\\", "\\");

			if(currentDirectory == pth && this.showDirectories == showDirectories && this.showAllFiles == showAllFiles) return;
			currentDirectory = pth;
			this.showDirectories = showDirectories;
			this.showAllFiles = showAllFiles;

			// Check invalid path
			if(currentDirectory == null || currentDirectory == String.Empty || !Directory.Exists(currentDirectory))
			{
				// A path that is empty or does not exist clears the view and still updates the
				// navigation bar, through UpdateThumbnails(null).
				UpdateThumbnails(null);
				return;
			}

			// Stop updating thumbnailCtrl
			thumbnailCtrl.StopUpdating(false);

			// Create MetadataLoader data
			MetadataLoaderData mlData = new MetadataLoaderData(currentDirectory, null);
			// Create MetadataLoader thread
			MetadataLoader ml = new MetadataLoader();
			ml.Start(mlData);

			// Check background execution
			if(mlData.Background)
			{
				ml.Finished += new CommandInterface.ShowProgressEventHandler(MetadataLoaderOnFinished);
				PerformDoJob(ml, mlData);
			}
			else
				UpdateThumbnails(mlData);
		}

		/// <summary>
		/// Collapses or expands the notes panel; QuickNotesVisible reports the result.
		/// </summary>
		public void ToggleQuickNotes()
		{
			vSplitter.ToggleSplitter();
		}

		private void MetadataLoaderOnFinished(object obj, CommandInterface.ShowProgressEventArgs spea)
		{
			// Finished may fire on a worker thread, so the handler re-posts itself to the UI
			// thread before touching controls.
			if(this.InvokeRequired)
			{
				CommandInterface.ShowProgressEventHandler spe = new CommandInterface.ShowProgressEventHandler(MetadataLoaderOnFinished);
				this.BeginInvoke(spe, new object[] {obj, spea});
				return;
			}

			UpdateThumbnails((MetadataLoaderData)spea.Data);
		}

		/// <summary>
		/// Builds the displayed collection in the order directories, images, other files, adding
		/// directories and other files only when their flags are set, then sorts it by the common
		/// sort settings. Null data, or a load with all three lists empty, yields a null
		/// collection.
		/// </summary>
		private void UpdateThumbnails(MetadataLoaderData data)
		{
			// Update thumbnails
			ThumbnailCollection thumbnails = new ThumbnailCollection();
			if(data == null || (data.DirectoryThumbnails.Count == 0 && data.ImageThumbnails.Count == 0 && data.FileThumbnails.Count == 0))
			{
				thumbnails = null;
			}
			else
			{
				if(showDirectories)
				{
					// Add DirectoryThumbnails
					thumbnails.AddRange(data.DirectoryThumbnails);
				}
				// Add ImageThumbnails
				thumbnails.AddRange(data.ImageThumbnails);
				if(showAllFiles)
				{
					// Add Other files
					thumbnails.AddRange(data.FileThumbnails);
				}
				
				thumbnails.Sort(MainClass.CommonSettings.SortKey, MainClass.CommonSettings.SortDescending, MainClass.CommonSettings.SortNumeric);
			}
			// The navigation bar is updated after every load, including an empty one.
			thumbnailCtrl.Thumbnails = thumbnails;
			navigationCtrl.UpdateDirectory(currentDirectory);
		}

		// *************************************************************

    public void SelectAll()
    {
      thumbnailCtrl.SelectAll();
    }

    /// <summary>
    /// Re-sorts the displayed thumbnails only; the common sort settings that UpdateThumbnails and
    /// Renew use are not changed here.
    /// </summary>
    public void Sort(TagKey key, bool descending, bool numeric)
    {
      thumbnailCtrl.Sort(key, descending, numeric);
    }

    /// <summary>
    /// Writes the same keys the constructor reads, in the same settings section; the painter and
    /// its palette are stored by name.
    /// </summary>
    public void SaveState()
    {
			thumbnailCtrl.SaveState();

			MainClass.Settings.SetItemValue(this.Name, "ThumbnailControlCaptionFontSize", thumbnailCtrl.CaptionFontSize);
			MainClass.Settings.SetItemValue(this.Name, "ThumbnailControlCaptionFont", thumbnailCtrl.StrFont);
			MainClass.Settings.SetItemValue(this.Name, "ThumbnailControlCaptionAntiAliasing", thumbnailCtrl.CaptionAntiAliasing);
			MainClass.Settings.SetItemValue(this.Name, "ThumbnailControlShowToolTips", thumbnailCtrl.ShowToolTips);
			MainClass.Settings.SetItemValue(this.Name, "ThumbnailControlCaptionTextImage", thumbnailCtrl.CaptionTextImage);
			MainClass.Settings.SetItemValue(this.Name, "ThumbnailControlToolTipTextImage", thumbnailCtrl.ToolTipTextImage);
			MainClass.Settings.SetItemValue(this.Name, "ThumbnailControlThumbnailCenterH", thumbnailCtrl.ThumbnailCenterH);
			MainClass.Settings.SetItemValue(this.Name, "ThumbnailControlThumbnailCenterV", thumbnailCtrl.ThumbnailCenterV);
			MainClass.Settings.SetItemValue(this.Name, "ThumbnailControlThumbnailSpacing", thumbnailCtrl.ThumbnailSpacing);
			MainClass.Settings.SetItemValue(this.Name, "ThumbnailControlThumbnailPainter", thumbnailCtrl.ThumbnailPainter.Name);
			MainClass.Settings.SetItemValue(this.Name, "ThumbnailControlThumbnailImageWidth", thumbnailCtrl.ThumbnailImageWidth);
			MainClass.Settings.SetItemValue(this.Name, "ThumbnailControlThumbnailPainterPalette", thumbnailCtrl.ThumbnailPainter.Palette.Name);
			MainClass.Settings.SetItemValue(this.Name, "HideNotes", vSplitter.IsCollapsed);
		}

    public void StartUpdating()
    {
      thumbnailCtrl.StartUpdating();
    }

    public void StopUpdating()
    {
      thumbnailCtrl.StopUpdating(true);
    }

	//**************************************************************

    // *************************************************************
    // Public methods

    public void UpdateThumbnailsByClipboard(FileClipboard clipboard)
    {
      thumbnailCtrl.UpdateThumbnailsByClipboard(clipboard);
    }

    /// <summary>
    /// Renames the single selected item. The call does nothing without a RenameFile subscriber or
    /// unless exactly one thumbnail is selected.
    /// </summary>
    public void Rename()
    {
      if(renameFile == null) return;

      ThumbnailCollection ths = SelectedThumbnails;
      if(ths.Count != 1) return;

      Thumbnail th = ths[0];

      string title = MainClass.Language.Translate("Insert valid file name", this.Name);
	  string message = MainClass.Language.Translate("Invalid file name", this.Name);

      // The extension is kept aside and re-appended, so the dialog edits only the base name:
      // "photo.jpg" renamed to "trip" becomes "trip.jpg". A folder named "a.b" likewise shows "a"
      // and keeps ".b".
      string ext = System.IO.Path.GetExtension(th.Path);

      PathValidator pv = new PathValidator(title, message, false, true);
	  ImagingShop.Dialogs.TextDialog textDialog = new ImagingShop.Dialogs.TextDialog(MainClass.Language.Translate("Rename", this.Name), System.IO.Path.GetFileNameWithoutExtension(th.Path), pv, false);
      if(textDialog.ShowDialog().Equals(DialogResult.OK))
      {
		  // The dialog's PathValidator checks the entered name. The subscriber receives the old
		  // full path, the new file name and whether the item is a folder.
		  renameFile(this, th.Path, textDialog.TextValue + ext, th is DirectoryThumbnail);
      }

      // The dialog is disposed whether it was confirmed or cancelled.
      textDialog.Dispose();
    }

    /// <summary>
    /// Raises ShowDirectoriesCaptionsFiles with the three flags, when there is a subscriber.
    /// </summary>
    public void PerformShowDirectoriesCaptionsFiles(bool showDirectories, bool showCaptions, bool showAllFiles)
    {
      if(showDirectoriesCaptionsFiles != null)
      {
		  showDirectoriesCaptionsFiles(this, showDirectories, showCaptions, showAllFiles);
      }
    }

    #region Implementation of IShowThumbnailsFilesControl

    public event FilesTab.ShowDirectoriesCaptionsFilesDelegate ShowDirectoriesCaptionsFiles
    {
      add { showDirectoriesCaptionsFiles += value; }
      remove { showDirectoriesCaptionsFiles -= value; }
    }

    public event FilesTab.DirectoryChangedDelegate DirectoryChanged
    {
      add { directoryChanged += value; }
      remove { directoryChanged -= value; }
    }

    public event FilesTab.CopyMoveDelegate CopyMove
    {
      add { copyMove += value; }
      remove { copyMove -= value; }
    }

    public event EventHandler CopyFiles
    {
      add { copyFiles += value; }
      remove { copyFiles -= value; }
    }

    public event EventHandler MoveFiles
    {
      add { moveFiles += value; }
      remove { moveFiles -= value; }
    }

    public event EventHandler ShowProperties
    {
      add { showProperties += value; }
      remove { showProperties -= value; }
    }

	public event FilesTab.RenameFileDelegate RenameFile
    {
      add { renameFile += value; }
      remove { renameFile -= value; }
    }

    public event ThumbnailControl.OpenFileDelegate OpenImage
    {
      add { openImage += value; }
      remove { openImage -= value; }
    }

    public event ThumbnailControl.OpenFileDelegate OpenFile
    {
      add { openFile += value; }
      remove { openFile -= value; }
    }

    public event EventHandler WantDelete
    {
      add { wantDelete += value; }
      remove { wantDelete -= value; }
    }

    public event CommandInterface.ShowProgressEventHandler ShowProgress
    {
      add { showProgress += value; }
      remove { showProgress -= value; }
    }

    public event EventHandler SelectionChanged
    {
      add { selectionChanged += value; }
      remove { selectionChanged -= value; }
    }

    public event ImagingShop.Commands.ProgressProvider.DoJobDelegate DoJob
    {
      add { doJob +=value; }
      remove { doJob -= value; }
    }

    #endregion

    /// <summary>
    /// Runs the metadata loader and uses its data right after Start; when the loader works in the
    /// background, the folder is reloaded once it finishes and null is returned. Otherwise it
    /// applies the same directory and file filters and the same sort as UpdateThumbnails.
    /// </summary>
    private ThumbnailCollection GetThumbnailsFromCurrentDir()
    {
		// Create MetadataLoader data
		MetadataLoaderData mlData = new MetadataLoaderData(currentDirectory, null);
		// Create MetadataLoader thread
		MetadataLoader ml = new MetadataLoader();
		ml.Start(mlData);

		// Check background execution
		if(mlData.Background)
		{
			ml.Finished += new CommandInterface.ShowProgressEventHandler(MetadataLoaderOnFinished);
			PerformDoJob(ml, mlData);
			return null;
		}

		// This inline path mirrors UpdateThumbnails but returns the collection instead of showing
		// it, and an empty folder gives an empty collection here rather than null.
		ThumbnailCollection thumbnails = new ThumbnailCollection();

		if(showDirectories)
		{
			// Add DirectoryThumbnails
			thumbnails.AddRange(mlData.DirectoryThumbnails);
		}
		// Add ImageThumbnails
		thumbnails.AddRange(mlData.ImageThumbnails);
		if(showAllFiles)
		{
			// Add Other files
			thumbnails.AddRange(mlData.FileThumbnails);
		}
		// In the order UpdateThumbnails gives (a folder lists its files unsorted on Unix).
		thumbnails.Sort(MainClass.CommonSettings.SortKey, MainClass.CommonSettings.SortDescending, MainClass.CommonSettings.SortNumeric);
		return thumbnails;
	
    }

    // *************************************************************
    // Context menu events

    private void MenuOpen(object obj, EventArgs ea)
    {
      ThumbnailCollection ths = thumbnailCtrl.SelectedThumbnails;
      if(ths == null || ths.Count == 0) return;

      Thumbnail th = ths[0];

      if(th is DirectoryThumbnail)
      {
		  directoryChanged(this, ((DirectoryThumbnail)ths[0]).Path);
      }
      else if(th is ImageThumbnail)
      {
		  openImage(((ImageThumbnail)th).Path);
      }
      else if(th is FileThumbnail)
      {
		  openFile(((FileThumbnail)th).Path);
      }
    }

    private void MenuRename(object obj, EventArgs ea)
    {
      Rename();
    }

    private void MenuCopy(object obj, EventArgs ea)
    {
      if(copyFiles != null) copyFiles(obj, ea);
    }

    private void MenuMove(object obj, EventArgs ea)
    {
      if(moveFiles != null) moveFiles(obj, ea);
    }

    private void MenuDelete(object obj, EventArgs ea)
    {
      if(wantDelete != null) wantDelete(obj, ea);
    }

    private void MenuProperties(object obj, EventArgs ea)
    {
      if(showProperties != null) showProperties(obj, ea);
    }

    /// <summary>
    /// Opens the selected images in a new viewer window; folders and other files in the selection
    /// are skipped.
    /// </summary>
    private void MenuOpenViewer(object obj, EventArgs ea)
    {
      ThumbnailCollection ths = thumbnailCtrl.SelectedThumbnails;
      if(ths == null || ths.Count == 0)  return;
      
      ArrayList paths = new ArrayList();
      foreach(Thumbnail th in ths)
      {
        if(th is ImageThumbnail) paths.Add(th.Path);
      }

      SafeLoader safeLoader = new SafeLoader();
      System.Drawing.Icon icon = safeLoader.LoadIcon(Application.StartupPath + "\\Data\\" + FILE_ICON_VIEWER);
      safeLoader = null;
      ViewerForm viewerForm = new ViewerForm((string[])paths.ToArray(typeof(string)), String.Empty, String.Empty, icon, false);
		// The viewer is shown modeless, so it is disposed from its Closed event rather than after
		// Show returns.
		viewerForm.Closed += new EventHandler(ViewerFormOnClosed);
      viewerForm.Show();
    }

	private void ViewerFormOnClosed(object obj, EventArgs ea)
	{
		((Form)obj).Dispose();
	}

    /// <summary>
    /// Rebuilds the selected thumbnails. Updating is stopped first and restarted afterwards so the
    /// control reloads them.
    /// </summary>
    private void MenuRefresh(object obj, EventArgs ea)
    {
      ThumbnailCollection ths = thumbnailCtrl.SelectedThumbnails;
      if(ths == null || ths.Count == 0) return;

      // stop
      thumbnailCtrl.StopUpdating(false);

      foreach(Thumbnail th in ths)
      {
        th.RefreshThumbnail();
      }

      // start
      thumbnailCtrl.StartUpdating();
    }

    // *************************************************************
    // Events

    // NavigationControl events

    private void NavigationControlOnZoomChanged(object obj, EventArgs ea)
    {
      thumbnailCtrl.ThumbnailPainter.SetThumbnailImageWidth(navigationCtrl.Zoom, thumbnailCtrl);
      thumbnailCtrl.Refresh();
    }

    /// <summary>
    /// Zoom buttons act on the thumbnail control first, and the navigation bar is then resynced
    /// with the resulting width.
    /// </summary>
    private void NavigationControlOnZoomIn(object obj, EventArgs ea)
    {
      thumbnailCtrl.ZoomIn(thumbnailCtrl);
      navigationCtrl.UpdateThumbnailZoom(thumbnailCtrl.ThumbnailPainter.MinThumbnailImageWidth, thumbnailCtrl.ThumbnailPainter.ThumbnailImageWidth);
    }

    private void NavigationControlOnZoomOut(object obj, EventArgs ea)
    {
      thumbnailCtrl.ZoomOut(thumbnailCtrl);
      navigationCtrl.UpdateThumbnailZoom(thumbnailCtrl.ThumbnailPainter.MinThumbnailImageWidth, thumbnailCtrl.ThumbnailPainter.ThumbnailImageWidth);
    }

    // Thumbnail Control Events

	private void ControlOnDirectoryChanged(object obj, string path)
	{
		if(directoryChanged != null) directoryChanged(obj, path);
	}

    /// <summary>
    /// Drag-and-drop copy or move from the thumbnail control, passed on unchanged.
    /// </summary>
    private void ThumbnailControlOnCopyMove(string[] source, string destination, bool move)
    {
      if(copyMove != null) copyMove(source, destination, move);
    }

    private void ThumbnailControlOnOpenImage(string path)
    {
      if(openImage != null) openImage(path);
    }

    private void ThumbnailControlOnOpenFile(string path)
    {
      if(openFile != null) openFile(path);
    }

    /// <summary>
    /// Answers ThumbnailControl's CurrentDirectory callback with the normalised path.
    /// </summary>
    private string ThumbnailControlOnCurrentDirectory()
    {
      return currentDirectory;
    }

    private bool ThumbnailControlOnShowDirectories()
    {
      return showDirectories;
    }

    private void ThumbnailControlOnWantDelete(object obj, EventArgs ea)
    {
      if(wantDelete != null) wantDelete(obj, ea);
    }

    /// <summary>
    /// Refreshes the notes for the new selection and reports a status line through ShowProgress.
    /// </summary>
    private void ThumbnailControlOnSelectionChanged(object obj, EventArgs ea)
    {
      ThumbnailCollection ths = thumbnailCtrl.SelectedThumbnails;

      notesCtrl.UpdateNotes(ths);

      // This flag stays true only if no folder is selected. In that case the status shows the
      // summed file sizes, otherwise just the count.
      bool isDir = true;
      long totalLength = 0;

      // Просмотр по выделенным
      foreach(Thumbnail th in ths)
      {
        if(th is DirectoryThumbnail)
        {
          isDir = false;
        }
        else
        {
          System.IO.FileInfo fi;
          // Files that cannot be read, e.g. deleted since listing, are left out of the total
          // rather than failing.
          try
          {
            fi = new System.IO.FileInfo(th.Path);
            totalLength += fi.Length;
          }
          catch {}
        }
      }

      // Создаем аргументы для сообщения
      CommandInterface.ShowProgressEventArgs spe = new CommandInterface.ShowProgressEventArgs();
      // With nothing selected, the status args are sent with no info text and SelectionChanged is
      // not raised.
      if(ths.Count != 0) // Отображать общий размер и количество выделенных элементов
      {
			string tOfItem = MainClass.Language.Translate("in", this.Name);
			string tItemS = MainClass.Language.Translate("item(s)", this.Name);
			string tItemSSel = MainClass.Language.Translate("item(s) selected", this.Name);
        
			if(isDir)
				spe.Info = ViewerControls.RawSize.GetRawSize(totalLength) + " " + tOfItem + " " + ths.Count.ToString() + 
				  " " + tItemS;
			else
				spe.Info = ths.Count.ToString() + " " + tItemSSel;
        
			// SelectionChanged is raised with the first selected thumbnail as sender.
			if(selectionChanged != null) selectionChanged(ths[0], EventArgs.Empty);
      }

      if(showProgress != null) showProgress(obj, spe);
    }

    /// <summary>
    /// Writes the notes fields to every selected image as one background job. If any selected item
    /// is not an image, nothing is written.
    /// </summary>
    private void NotesControlOnWantSet(object obj, EventArgs ea)
    {
      ThumbnailCollection ths = thumbnailCtrl.SelectedThumbnails;
      if(ths == null || ths.Count == 0) return;

      ArrayList paths = new ArrayList();

      foreach(Thumbnail th in ths)
      {
        // Check for ImageThumnail
        if(!(th is ImageThumbnail))
          return;

        paths.Add(th.Path);
      }

      LosslessRewriterData lrData = new LosslessRewriterData((string[])paths.ToArray(typeof(string)),
        notesCtrl.TextTitle, 
        notesCtrl.TextSubject, 
        notesCtrl.TextAuthor,
        notesCtrl.TextKeywords, 
        this.notesCtrl.TextComment);

      LosslessRewriter lr = new LosslessRewriter(MainClass.Language);
      lr.Finished += new CommandInterface.ShowProgressEventHandler(LosslessRewriterOnFinished);
      // The job runs only if a DoJob subscriber takes it; the result arrives through
      // LosslessRewriterOnFinished.
      PerformDoJob(lr, lrData);
    }

    /// <summary>
    /// Moves the selection to the next thumbnail.
    /// </summary>
    private void NotesControlOnWantNext(object obj, EventArgs ea)
    {
      thumbnailCtrl.SelectNext();
    }

    /// <summary>
    /// Hiding from inside the notes panel toggles the same splitter as ToggleQuickNotes.
    /// </summary>
    private void NotesControlOnWantHide(object obj, EventArgs ea)
    {
      vSplitter.ToggleSplitter();
    }

    private void LosslessRewriterOnFinished(object obj, CommandInterface.ShowProgressEventArgs spea)
    {
      if(this.InvokeRequired)
      {
        CommandInterface.ShowProgressEventHandler spe = new CommandInterface.ShowProgressEventHandler(LosslessRewriterOnFinished);
        this.BeginInvoke(spe, new object[] { obj, spea });
        return;
      }

      // An empty message means success and lets the notes panel finish; any other text is shown as
      // an error.
      LosslessRewriterData lrData = (LosslessRewriterData)spea.Data;

      // sucesffull
      if(lrData.message.Equals(String.Empty))
      {
        notesCtrl.RewritingFinished();
      }
      else // info necessary
      {
        MainClass.Msg.Show(this, lrData.message, CommandInterface.MsgType.Error);
      }

	  // Renew runs either way, so files whose write time changed get reloaded thumbnails and tags.
	  Renew();
    }
    
		/// <summary>
		/// Hands a job and its input to the DoJob subscriber. Without one, the job is never run and
		/// its Finished handler never fires.
		/// </summary>
		private void PerformDoJob(CommandInterface.Job job, object inputData)
		{
			if(doJob != null)
				doJob(job, inputData);
		}

		#region Component Designer generated code

    protected override void Dispose( bool disposing )
    {
      // The container is disposed only on an explicit Dispose, not from a finalizer.
      if(disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }
    
    private void InitializeComponent()
    {
      this.Name = "BrowserControl";
      this.Size = new System.Drawing.Size(256, 256);
    }

		#endregion

	}

}
