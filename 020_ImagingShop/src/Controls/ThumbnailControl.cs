/*
 * Shows files as a scrolling grid of tile controls and lets the user select, open, drag and drop
 * them, while a background thread loads the tiles' images. Assigning Thumbnails replaces the
 * tiles, lays them out in rows and calls StartUpdating. That hands the tiles still in state None
 * to LoaderRun, which loads them one by one and asks the UI thread to repaint each. Tile sizes
 * come from the painter through SetThumbnailSizes, which resizes, re-lays out and reloads images
 * that became too small. Selection is kept on the tiles, with anchorThumbnail as the base for
 * Shift ranges and arrow keys.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;

using WelmeRa.Controls;
using WelmeRa.Components;
using ViewerControls;
using Pictures;
using CommandInterface;
using AppInfo;

using ImagingShop.Commands;

namespace ImagingShop.Controls
{
	#region Enumerations

	/// <summary>
	/// StartUpdating queues only tiles in None. LoaderRun marks a tile LoadedWrong when its
	/// LoadThumbnail throws, so a failed tile is not queued again.
	/// </summary>
	public enum ThumbnailState
	{
		None,
		Loaded,
		LoadedWrong
	}

	public enum ThumbnailLoadingMode
	{
		Light,
		Smart,
		Heavy,
		None
	}

	/// <summary>
	/// None blocks selecting and clears any selection when set. Single makes SelectAll pick only
	/// the first tile and treats Ctrl and Shift presses as plain ones. Multi allows toggling and
	/// ranges.
	/// </summary>
	public enum ThumbnailSelectionMode
	{
		Single,
		Multi,
		None 
	}

	public enum FileItemRange
	{
		Directories,
		Images,
		ImagesRaw,
		Files,
		All
	}

	public enum ToolboxItems
	{
		Pan,
		Zoom,
		Dropper,
		RectangleSelection,
		CircleSelection,
		EllipseSelection,
		FreehandSelection,
		PolygoneSelection,
		Text,
		Horizon,
		Perspective,
		ToolOptions,
		NextImage,
		PreviousImage,
		FirstImage,
		LastImage,
		Close
	}

	public enum MaskType
	{
		None,
		Mask,
		Preview
	}

	public enum CommandType
	{
		Image,
		Filter,
		Script
	}
	#endregion Enumerations

	/// <summary>
	/// The scrolling, selectable view of thumbnails. The thumbnails are child controls laid out
	/// in rows; a loader thread loads their images one after another.
	/// </summary>
	public sealed class ThumbnailControl : Panel
	{
		#region Constants

		/// <summary>
		/// ZoomIn and ZoomOut change the painter's image width by this many pixels, so a width of
		/// 128 becomes 144 or 112.
		/// </summary>
		private const int ZOOM_STEP = 16;
		private const int PLACEHOLDER_WIDTH = 128;
		private const int PLACEHOLDER_HEIGHT = 96;

		#endregion

		#region Delegates

		public delegate void OpenFileDelegate(string path);

		#endregion

		#region Fields

		private ThumbnailCollection thumbnails = new ThumbnailCollection();
		private ThumbnailPainter thumbnailPainter;
		private ThumbnailSelectionMode selectionMode = ThumbnailSelectionMode.Multi;
		/// <summary>
		/// Besides the replacement case, this also decides whether Dispose frees the tiles that are
		/// shown at that time.
		/// </summary>
		private bool autoDisposeThumbnails = true;

		private string strFont = "Tahoma";
		private float captionFontSize = 8.25f;
		private Font captionFont;
		private ushort captionAntiAliasing = 0;
		private string captionTextImage = BrowserControl.DEFAULT_CAPTION_TEXT_IMAGE;
		private string toolTipTextImage = BrowserControl.DEFAULT_TOOLTIP_TEXT_IMAGE;
		private bool showToolTips = true;
		private bool showCaption = true;
		private bool thumbnailCenterH = true;
		private bool thumbnailCenterV = false;
		private int thumbnailSpacing = 2;

		/// <summary>
		/// The tile sizes start at 1, and SetThumbnailSizes never lets them drop below 1, so
		/// Columns and the page-row count never divide by zero. The start value of 1 also keeps the
		/// first sizing from counting as growth.
		/// </summary>
		private int thumbWidth = 1;
		private int thumbTextWidth = 1;
		private int thumbHeightNoCaption = 1;
		private int thumbHeight = 1;
		private int thumbLineCount = 1;

		private ContextMenu directoryThumbnailContextMenu;
		private ContextMenu imageThumbnailContextMenu;
		private ContextMenu fileThumbnailContextMenu;

		/// <summary>
		/// Created with TileFlipXY, so scaled drawing mirrors the image past its edges instead of
		/// blending in transparent border pixels.
		/// </summary>
		private ImageAttributes attr;
		private Image imgThumbnailWait;
		private Image imgThumbnailPreloaded;
		private Image imgThumbnailNoImage;
		private Image imgThumbnailDirectory;
		private Image imgThumbnailAlbum;
		private Image imgThumbnailMovie;

		private ToolTip toolTip;

		/// <summary>
		/// At most one loader runs at a time, because StartUpdating stops and joins the previous
		/// one before starting another.
		/// </summary>
		private Thread loaderThread;
		/// <summary>
		/// Set by the UI thread and read by the loader before each tile; volatile, so the loader
		/// sees the change.
		/// </summary>
		private volatile bool stopLoading;

		/// <summary>
		/// The tile that the last plain or Ctrl press, or keyboard move, started from. Shift ranges
		/// and arrow keys count from it, and it is reset to null when the tiles are replaced.
		/// </summary>
		private Thumbnail anchorThumbnail;
		/// <summary>
		/// Kept in screen coordinates so ThumbnailOnMouseMove can compare it with a move point
		/// converted the same way.
		/// </summary>
		private Point mouseDownPoint;
		/// <summary>
		/// Records whether the pressed tile was already selected before the press changed anything.
		/// ThumbnailOnMouseUp uses it to narrow the selection only after a click that did not drag.
		/// </summary>
		private bool mouseDownOnSelected;
		private bool dragging;
		/// <summary>
		/// True while LayoutThumbnails runs. A call that arrives during that time, for example
		/// through OnResize, returns at once instead of re-entering.
		/// </summary>
		private bool layingOut;

		#endregion

		#region Events

		public event OpenFileDelegate OpenImage;
		public event OpenFileDelegate OpenFile;
		public event BrowserControl.CurrentDirectoryDelegate CurrentDirectory;
		public event FilesTab.DirectoryChangedDelegate DirectoryChanged;
		public event FilesTab.CopyMoveDelegate CopyMove;
		public event EventHandler WantDelete;
		public event EventHandler SelectionChanged;

		#endregion

		#region Constructor

		public ThumbnailControl()
		{
			SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			TabStop = true;
			AutoScroll = true;
			AllowDrop = true;

			attr = new ImageAttributes();
			attr.SetWrapMode(WrapMode.TileFlipXY);

			// The placeholders and the caption font are made before the painter is assigned.
			// Assigning the painter runs UpdateThumbnailSizes, and the sizes reported back to
			// SetThumbnailSizes follow from the caption font.
			CreatePlaceholders();
			CreateCaptionFont();

			toolTip = new ToolTip();
			toolTip.ShowAlways = true;

			// the default painter sets the thumbnail sizes
			ThumbnailPainter = new DefaultThumbnailPainter(new ThumbnailPalette(), 128, this);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The shown thumbnails, never null. Setting them stops the loader, replaces the tiles and
		/// starts loading the new ones.
		/// </summary>
		public ThumbnailCollection Thumbnails
		{
			get { return thumbnails; }
			// The loader is stopped and joined first, so no thread loads a tile while it is
			// removed or disposed. For example, replacing A, B, C with B, D disposes A and C and
			// keeps B. Each tile is then bound to this control, deselected and sized before it is
			// added, and SelectionChanged fires at the end even if nothing was selected before.
			set
			{
				StopUpdating(true);

				ThumbnailCollection oldThumbnails = thumbnails;
				ThumbnailCollection newThumbnails = (value == null) ? new ThumbnailCollection() : value;

				SuspendLayout();
				Controls.Clear();
				// old tiles that are not shown again are freed
				if(autoDisposeThumbnails)
				{
					foreach(Thumbnail th in oldThumbnails)
					{
						if(!newThumbnails.Contains(th))
							th.Dispose();
					}
				}

				thumbnails = newThumbnails;
				anchorThumbnail = null;
				// Reset before LayoutThumbnails, which adds AutoScrollPosition to every tile
				// location, so the new tiles are placed from the top.
				AutoScrollPosition = new Point(0, 0);

				Thumbnail[] tiles = new Thumbnail[thumbnails.Count];
				for(int i = 0; i < tiles.Length; i++)
				{
					Thumbnail th = thumbnails[i];
					th.ThumbnailControl = this;
					th.Selected = false;
					th.Size = new Size(thumbWidth, thumbHeight);
					tiles[i] = th;
				}
				Controls.AddRange(tiles);
				ResumeLayout(false);
				LayoutThumbnails();

				StartUpdating();
				PerformSelectionChanged();
			}
		}

		/// <summary>
		/// The selected thumbnails in the shown order, never null.
		/// </summary>
		public ThumbnailCollection SelectedThumbnails
		{
			// Built anew on every call by scanning all tiles, so adding to or removing from the
			// returned collection does not change the selection.
			get
			{
				ThumbnailCollection sel = new ThumbnailCollection();
				foreach(Thumbnail th in thumbnails)
				{
					if(th.Selected)
						sel.Add(th);
				}
				return sel;
			}
		}

		public ThumbnailPainter ThumbnailPainter
		{
			get { return thumbnailPainter; }
			// A null painter is stored but leaves the colour and sizes as they are. A real painter
			// sets the background from its palette and has the tile sizes computed again.
			set
			{
				thumbnailPainter = value;
				if(value == null)
					return;
				BackColor = value.Palette.Background;
				UpdateThumbnailSizes();
			}
		}

		/// <summary>
		/// Reads through the painter, so a painter must be set.
		/// </summary>
		public int ThumbnailImageWidth
		{
			get { return thumbnailPainter.ThumbnailImageWidth; }
		}

		public ThumbnailSelectionMode SelectionMode
		{
			get { return selectionMode; }
			// Switching to None clears the selection, and SelectionChanged fires only if something
			// was selected.
			set
			{
				selectionMode = value;
				if(value == ThumbnailSelectionMode.None)
					ClearSelection();
			}
		}

		/// <summary>
		/// False keeps the thumbnails alive when another collection replaces them.
		/// </summary>
		public bool AutoDisposeThumbnails
		{
			get { return autoDisposeThumbnails; }
			set { autoDisposeThumbnails = value; }
		}

		public bool ShowScrollBar
		{
			get { return AutoScroll; }
			set { AutoScroll = value; }
		}

		public bool ThumbnailLoaderRunning
		{
			get { return loaderThread != null && loaderThread.IsAlive; }
		}

		public ContextMenu DirectoryThumbnailContextMenu
		{
			get { return directoryThumbnailContextMenu; }
			set { directoryThumbnailContextMenu = value; }
		}

		public ContextMenu ImageThumbnailContextMenu
		{
			get { return imageThumbnailContextMenu; }
			set { imageThumbnailContextMenu = value; }
		}

		public ContextMenu FileThumbnailContextMenu
		{
			get { return fileThumbnailContextMenu; }
			set { fileThumbnailContextMenu = value; }
		}

		public string StrFont
		{
			get { return strFont; }
			// A new font changes the caption height, so the tile sizes are computed again after
			// the font is rebuilt; CaptionFontSize follows the same order.
			set
			{
				strFont = value;
				CreateCaptionFont();
				UpdateThumbnailSizes();
			}
		}

		public float CaptionFontSize
		{
			get { return captionFontSize; }
			set
			{
				captionFontSize = value;
				CreateCaptionFont();
				UpdateThumbnailSizes();
			}
		}

		public Font CaptionFont
		{
			get { return captionFont; }
		}

		public int CaptionFontSizePixels
		{
			get { return captionFont.Height; }
		}

		/// <summary>
		/// 0 system default, 1 single bit, 2 antialias, 3 antialias grid fit, 4 ClearType.
		/// </summary>
		public ushort CaptionAntiAliasing
		{
			get { return captionAntiAliasing; }
			set
			{
				captionAntiAliasing = value;
				Invalidate(true);
			}
		}

		/// <summary>
		/// Caption format of image thumbnails; one line per text line.
		/// </summary>
		public string CaptionTextImage
		{
			get { return captionTextImage; }
			set
			{
				// Null becomes an empty format. The sizes are computed again because the number of
				// caption lines is part of the tile height.
				captionTextImage = (value == null) ? "" : value;
				UpdateThumbnailSizes();
			}
		}

		public string ToolTipTextImage
		{
			get { return toolTipTextImage; }
			// Read only when the pointer enters a tile, so a new format needs no repaint and shows
			// on the next hover.
			set { toolTipTextImage = (value == null) ? "" : value; }
		}

		public bool ShowToolTips
		{
			get { return showToolTips; }
			set
			{
				showToolTips = value;
				if(!value)
					toolTip.RemoveAll();
			}
		}

		public bool ThumbnailCenterH
		{
			get { return thumbnailCenterH; }
			set
			{
				thumbnailCenterH = value;
				LayoutThumbnails();
			}
		}

		public bool ThumbnailCenterV
		{
			get { return thumbnailCenterV; }
			set
			{
				thumbnailCenterV = value;
				LayoutThumbnails();
			}
		}

		public int ThumbnailSpacing
		{
			get { return thumbnailSpacing; }
			set
			{
				// Negative spacing is stored as 0.
				thumbnailSpacing = Math.Max(0, value);
				LayoutThumbnails();
			}
		}

		public bool Thumbnail_ShowCaption
		{
			get { return showCaption; }
			// Only repaints: the tile height, and so the layout, stays the same whether captions
			// are shown or hidden.
			set
			{
				showCaption = value;
				Invalidate(true);
			}
		}

		public int Thumbnail_Width { get { return thumbWidth; } }
		public int Thumbnail_TextWidth { get { return thumbTextWidth; } }
		public int Thumbnail_HeightNoCaption { get { return thumbHeightNoCaption; } }
		public int Thumbnail_Height { get { return thumbHeight; } }
		public int Thumbnail_LineCount { get { return thumbLineCount; } }

		/// <summary>
		/// Drawing attributes for scaling thumbnail images.
		/// </summary>
		public ImageAttributes Attr { get { return attr; } }

		public Image ImgThumbnailWait { get { return imgThumbnailWait; } }
		public Image ImgThumbnailPreloaded { get { return imgThumbnailPreloaded; } }
		public Image ImgThumbnailNoImage { get { return imgThumbnailNoImage; } }
		public Image ImgThumbnailDirectory { get { return imgThumbnailDirectory; } }
		public Image ImgThumbnailAlbum { get { return imgThumbnailAlbum; } }
		public Image ImgThumbnailMovie { get { return imgThumbnailMovie; } }

		#endregion

		#region Public methods

		/// <summary>
		/// Called by the painters with the tile sizes that follow from the image width, the
		/// caption font and the caption lines.
		/// </summary>
		public void SetThumbnailSizes(int width, int textWidth, int heightNoCaption, int height, int lineCount)
		{
			// The growth test is made before the fields are overwritten. A previous width of 1
			// means no sizing has happened yet, so the first sizing never triggers reloading.
			bool grown = width > thumbWidth && thumbWidth > 1;

			thumbWidth = Math.Max(1, width);
			thumbTextWidth = Math.Max(1, textWidth);
			thumbHeightNoCaption = Math.Max(1, heightNoCaption);
			thumbHeight = Math.Max(1, height);
			thumbLineCount = Math.Max(1, lineCount);

			SuspendLayout();
			foreach(Thumbnail th in thumbnails)
				th.Size = new Size(thumbWidth, thumbHeight);
			ResumeLayout(false);
			LayoutThumbnails();

			// images loaded for smaller tiles are loaded again in the new size
			if(grown && thumbnailPainter != null)
			{
				// A tile is reloaded when it is a loaded image tile (not a filter tile) whose
				// image is smaller than the painter's new image size and whose original is unknown
				// or wider. For example, a 128×96 image from a 3000×2000 photo is reloaded when
				// the width grows to 144. A 100×80 picture shown at 100×80 is kept, since its
				// original is no wider.
				bool reload = false;
				foreach(Thumbnail th in thumbnails)
				{
					if(th is ImageThumbnail && !(th is FilterThumbnail) && th.State == ThumbnailState.Loaded && th.Image != null
						&& th.Image.Width < thumbnailPainter.ThumbnailImageWidth && th.Image.Height < thumbnailPainter.ThumbnailImageHeight
						&& (((ImageThumbnail)th).ImageSize.IsEmpty || ((ImageThumbnail)th).ImageSize.Width > th.Image.Width))
					{
						// The loader is stopped only once, before the first reload, and
						// StartUpdating later queues whichever tiles are then in state None.
						if(!reload)
							StopUpdating(true);
						reload = true;
						th.RefreshThumbnail();
					}
				}
				if(reload)
					StartUpdating();
			}
		}

		/// <summary>
		/// Starts the loader thread for the thumbnails not loaded yet.
		/// </summary>
		public void StartUpdating()
		{
			// Any running loader is joined first, and then the tiles still in None are taken as a
			// snapshot. Tiles that return to None later wait for the next call. When none need
			// loading, no thread is started.
			StopUpdating(true);

			ThumbnailCollection work = new ThumbnailCollection();
			foreach(Thumbnail th in thumbnails)
			{
				if(th.State == ThumbnailState.None)
					work.Add(th);
			}
			if(work.Count == 0)
				return;

			stopLoading = false;
			// The snapshot is passed to the thread as its argument, so the loader works through it
			// even if Thumbnails is replaced meanwhile. As a background thread it does not keep
			// the process alive, and it runs below normal priority.
			loaderThread = new Thread(new ParameterizedThreadStart(LoaderRun));
			loaderThread.IsBackground = true;
			loaderThread.Priority = ThreadPriority.BelowNormal;
			loaderThread.Start(work);
		}

		/// <summary>
		/// Stops the loader thread; wait returns only when it has ended (no file is open then).
		/// </summary>
		public void StopUpdating(bool wait)
		{
			// This only raises the flag, which the loader checks before its next tile; without
			// waiting, the current tile may still finish after the method returns. The field is
			// copied because StartUpdating may replace it. The loader never joins itself, which
			// would block forever.
			stopLoading = true;
			Thread thread = loaderThread;
			if(wait && thread != null && thread != Thread.CurrentThread)
				thread.Join();
		}

		public void SelectAll()
		{
			if(selectionMode == ThumbnailSelectionMode.None || thumbnails.Count == 0)
				return;
			if(selectionMode == ThumbnailSelectionMode.Single)
			{
				SelectOnly(thumbnails[0]);
				return;
			}
			foreach(Thumbnail th in thumbnails)
				th.Selected = true;
			PerformSelectionChanged();
		}

		/// <summary>
		/// Selects the thumbnail after the last selected one.
		/// </summary>
		public void SelectNext()
		{
			// The last selected index decides the result. With tiles 2 and 5 of 8 selected, only 6
			// becomes selected and is scrolled to. With none selected, the first tile is chosen;
			// with the last tile selected, nothing changes.
			if(selectionMode == ThumbnailSelectionMode.None || thumbnails.Count == 0)
				return;
			int last = -1;
			for(int i = 0; i < thumbnails.Count; i++)
			{
				if(thumbnails[i].Selected)
					last = i;
			}
			if(last + 1 < thumbnails.Count)
			{
				SelectOnly(thumbnails[last + 1]);
				ScrollToThumbnail(thumbnails[last + 1]);
			}
		}

		public void ScrollToThumbnail(Thumbnail thumbnail)
		{
			// Null and tiles that are not children of this control are ignored.
			if(thumbnail == null || !Controls.Contains(thumbnail))
				return;
			ScrollControlIntoView(thumbnail);
		}

		public void Sort(TagKey key, bool descending, bool numeric)
		{
			// Only the collection is reordered; LayoutThumbnails places tiles by their index in
			// it, so the grid follows the new order.
			thumbnails.Sort(key, descending, numeric);
			LayoutThumbnails();
			Invalidate(true);
		}

		/// <summary>
		/// Marks the thumbnails of files that are cut into the clipboard.
		/// </summary>
		public void UpdateThumbnailsByClipboard(FileClipboard clipboard)
		{
			// Only a cut clipboard marks tiles; a copy, or no clipboard, clears every mark. The
			// paths are sorted once with the ordinal comparer that BinarySearch must also use, so
			// each tile costs one binary search.
			string[] paths = (clipboard == null || !clipboard.Cut) ? null : clipboard.Paths;
			if(paths != null)
				Array.Sort(paths, StringComparer.Ordinal);
			// Before lookup, each tile path has doubled backslashes collapsed and is lower-cased.
			foreach(Thumbnail th in thumbnails)
				th.IsCut = paths != null && Array.BinarySearch(paths, th.Path.Replace(@"\\", @"\").ToLower(), StringComparer.Ordinal) >= 0;
		}

		public void ZoomIn(ThumbnailControl thumbnailCtrl)
		{
			// The painter gets the new image width and, per SetThumbnailSizes, reports the
			// resulting tile sizes back; the given control then repaints at once.
			thumbnailPainter.SetThumbnailImageWidth(thumbnailPainter.ThumbnailImageWidth + ZOOM_STEP, thumbnailCtrl);
			thumbnailCtrl.Refresh();
		}

		public void ZoomOut(ThumbnailControl thumbnailCtrl)
		{
			thumbnailPainter.SetThumbnailImageWidth(thumbnailPainter.ThumbnailImageWidth - ZOOM_STEP, thumbnailCtrl);
			thumbnailCtrl.Refresh();
		}

		/// <summary>
		/// Ends the loading before the program saves its state and closes the catalogue.
		/// </summary>
		public void SaveState()
		{
			StopUpdating(true);
		}

		#endregion

		#region Thumbnail events (called by the tiles)

		internal void ThumbnailOnMouseEnter(Thumbnail th)
		{
			// Tool tips are shown only for image tiles that are not filter tiles. Their lines come
			// from ToolTipTextImage and are joined with CRLF, and null lines give empty text.
			if(!showToolTips || !(th is ImageThumbnail) || th is FilterThumbnail)
				return;
			string[] lines = ((ImageThumbnail)th).GetLines(toolTipTextImage);
			toolTip.SetToolTip(th, lines == null ? "" : String.Join("\r\n", lines));
		}

		internal void ThumbnailOnMouseDown(Thumbnail th, MouseEventArgs mea)
		{
			// Focus is taken so arrow and other keys reach OnKeyDown. mouseDownOnSelected is
			// recorded before any selection change below.
			Focus();
			mouseDownPoint = th.PointToScreen(new Point(mea.X, mea.Y));
			dragging = false;
			mouseDownOnSelected = th.Selected;

			if(selectionMode == ThumbnailSelectionMode.None)
				return;

			Keys mod = Control.ModifierKeys;
			if(mea.Button == MouseButtons.Left)
			{
				// Ctrl toggles one tile and makes it the anchor. Shift selects from the anchor to
				// this tile but keeps the anchor, so further Shift presses still span from it.
				if(selectionMode == ThumbnailSelectionMode.Multi && (mod & Keys.Control) == Keys.Control)
				{
					th.Selected = !th.Selected;
					anchorThumbnail = th;
					PerformSelectionChanged();
				}
				else if(selectionMode == ThumbnailSelectionMode.Multi && (mod & Keys.Shift) == Keys.Shift && anchorThumbnail != null)
				{
					SelectRange(anchorThumbnail, th);
				}
				else if(!th.Selected)
				{
					// A plain press on an already selected tile changes nothing yet, so a whole
					// selection can be dragged; ThumbnailOnMouseUp narrows it if no drag followed.
					SelectOnly(th);
				}
			}
			else if(mea.Button == MouseButtons.Right && !th.Selected)
			{
				// A right press on an unselected tile selects it alone; on a selected tile the
				// selection is kept for the context menu.
				SelectOnly(th);
			}
		}

		internal void ThumbnailOnMouseMove(Thumbnail th, MouseEventArgs mea)
		{
			// A drag starts only while the left button is held on a selected tile, once per press,
			// after the pointer leaves the SystemInformation.DragSize box around the press point.
			// With a 4×4 box, moving 3 right and 2 down does nothing, while moving 4 right starts
			// the drag.
			if(mea.Button != MouseButtons.Left || dragging || selectionMode == ThumbnailSelectionMode.None || !th.Selected)
				return;
			Point pt = th.PointToScreen(new Point(mea.X, mea.Y));
			Size drag = SystemInformation.DragSize;
			if(Math.Abs(pt.X - mouseDownPoint.X) < drag.Width && Math.Abs(pt.Y - mouseDownPoint.Y) < drag.Height)
				return;

			// drag the selected items as files
			dragging = true;
			ArrayList paths = new ArrayList();
			// Filter tiles and tiles without a path are left out, and when nothing is left no drag
			// starts. DoDragDrop returns only when the drop has ended.
			foreach(Thumbnail sel in SelectedThumbnails)
			{
				if(!(sel is FilterThumbnail) && sel.Path != "")
					paths.Add(sel.Path);
			}
			if(paths.Count > 0)
				DoDragDrop(new DataObject(DataFormats.FileDrop, (string[])paths.ToArray(typeof(string))), DragDropEffects.Copy | DragDropEffects.Move);
		}

		internal void ThumbnailOnMouseUp(Thumbnail th, MouseEventArgs mea)
		{
			if(mea.Button == MouseButtons.Left && !dragging && mouseDownOnSelected && selectionMode != ThumbnailSelectionMode.None
				&& (Control.ModifierKeys & (Keys.Control | Keys.Shift)) == Keys.None)
			{
				// a click on a selected item of a larger selection selects it alone
				SelectOnly(th);
			}
			// Cleared so the next press starts a fresh drag test.
			dragging = false;

			if(mea.Button == MouseButtons.Right)
			{
				// The menu is picked by tile type and shown at the pointer in the tile's
				// coordinates; a null menu shows nothing.
				ContextMenu menu = GetContextMenu(th);
				if(menu != null)
					menu.Show(th, new Point(mea.X, mea.Y));
			}
		}

		internal void ThumbnailOnDoubleClick(Thumbnail th)
		{
			Open(th);
		}

		internal void ThumbnailOnDragOver(Thumbnail th, DragEventArgs dea)
		{
			// Forwarded so that hovering over a tile gives the same drop effect as the empty area.
			OnDragOver(dea);
		}

		internal void ThumbnailOnDragDrop(Thumbnail th, DragEventArgs dea)
		{
			// A drop on a directory tile targets that directory; any other tile passes null, and
			// DropFiles uses the current directory.
			string destination = (th is DirectoryThumbnail) ? th.Path : null;
			DropFiles(dea, destination);
		}

		#endregion

		#region Overrides

		protected override void OnDragOver(DragEventArgs dea)
		{
			base.OnDragOver(dea);
			// Drops are refused unless the data carries files and a CopyMove handler exists.
			if(!dea.Data.GetDataPresent(DataFormats.FileDrop) || CopyMove == null)
			{
				dea.Effect = DragDropEffects.None;
				return;
			}
			// Ctrl, bit 8 of KeyState, asks for a copy and anything else for a move; DropFiles
			// decides the same way.
			dea.Effect = ((dea.KeyState & (int)KeyState.CtrlKey) != 0) ? DragDropEffects.Copy : DragDropEffects.Move;
		}

		protected override void OnDragDrop(DragEventArgs dea)
		{
			base.OnDragDrop(dea);
			DropFiles(dea, null);
		}

		/// <summary>
		/// Tiles are child controls with their own mouse handlers, so this sees only presses on the
		/// empty area. A plain left press there clears the selection, while Ctrl or Shift keeps it.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs mea)
		{
			base.OnMouseDown(mea);
			Focus();
			// a click beside the tiles clears the selection
			if(mea.Button == MouseButtons.Left && (Control.ModifierKeys & (Keys.Control | Keys.Shift)) == Keys.None)
				ClearSelection();
		}

		protected override void OnGotFocus(EventArgs ea)
		{
			base.OnGotFocus(ea);
			Invalidate(true);
		}

		protected override void OnLostFocus(EventArgs ea)
		{
			base.OnLostFocus(ea);
			Invalidate(true);
		}

		/// <summary>
		/// Without this, the arrow, Home, End and paging keys would be taken by focus navigation
		/// and never reach OnKeyDown.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch(keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.Home:
				case Keys.End:
				case Keys.PageUp:
				case Keys.PageDown:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs kea)
		{
			base.OnKeyDown(kea);
			if(kea.Handled || thumbnails.Count == 0)
				return;

			int cols = Columns;
			// Moves are counted in tiles: one for left and right, a row for up and down, and a
			// screen of rows for paging. For example, with 4 columns, a client height of 500, tile
			// height 120 and spacing 2, there are 500/122 = 4 rows, so PageDown moves 16 tiles.
			int rowsPerPage = Math.Max(1, ClientSize.Height / (thumbHeight + thumbnailSpacing));
			int move = 0;
			switch(kea.KeyCode)
			{
				case Keys.Left: move = -1; break;
				case Keys.Right: move = 1; break;
				case Keys.Up: move = -cols; break;
				case Keys.Down: move = cols; break;
				case Keys.PageUp: move = -cols * rowsPerPage; break;
				case Keys.PageDown: move = cols * rowsPerPage; break;
				// Home and End move by the whole count, and the clamp below lands them on the
				// first or last tile.
				case Keys.Home: move = -thumbnails.Count; break;
				case Keys.End: move = thumbnails.Count; break;
				case Keys.Enter:
					// Enter opens the first selected tile in the shown order, and Delete leaves
					// the deleting to WantDelete handlers. All other keys return unhandled.
					ThumbnailCollection sel = SelectedThumbnails;
					if(sel.Count > 0)
						Open(sel[0]);
					kea.Handled = true;
					return;
				case Keys.Delete:
					if(WantDelete != null)
						WantDelete(this, EventArgs.Empty);
					kea.Handled = true;
					return;
				case Keys.A:
					if(kea.Control)
					{
						SelectAll();
						kea.Handled = true;
					}
					return;
				default:
					return;
			}

			// With selection off, move keys do nothing and stay unhandled.
			if(selectionMode == ThumbnailSelectionMode.None)
				return;
			int current = (anchorThumbnail == null) ? -1 : thumbnails.IndexOf(anchorThumbnail);
			// Moves count from the anchor, and with no anchor, or one no longer present, any move
			// key selects the first tile. The result is clamped: from index 2, Up with 4 columns
			// gives -2, which becomes 0.
			int next = (current < 0) ? 0 : Math.Max(0, Math.Min(thumbnails.Count - 1, current + move));
			Thumbnail th = thumbnails[next];
			// Shift in Multi mode with an anchor selects from the old anchor to the target. The
			// anchor then moves to the target, so the next move starts from there.
			if(kea.Shift && selectionMode == ThumbnailSelectionMode.Multi && anchorThumbnail != null)
			{
				Thumbnail anchor = anchorThumbnail;
				SelectRange(anchor, th);
				anchorThumbnail = th;
			}
			else
				SelectOnly(th);
			ScrollToThumbnail(th);
			kea.Handled = true;
		}

		protected override void OnResize(EventArgs ea)
		{
			base.OnResize(ea);
			// The number of columns depends on the client width, so every resize lays the tiles
			// out again.
			LayoutThumbnails();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The loader is joined before the tiles are disposed, since it may be loading one
				// of them.
				StopUpdating(true);
				if(autoDisposeThumbnails)
				{
					foreach(Thumbnail th in thumbnails)
						th.Dispose();
				}
				toolTip.Dispose();
				attr.Dispose();
				// All tiles share the placeholder images through the properties, so they are freed
				// only here, after the loader has ended.
				imgThumbnailWait.Dispose();
				imgThumbnailPreloaded.Dispose();
				imgThumbnailNoImage.Dispose();
				imgThumbnailDirectory.Dispose();
				imgThumbnailAlbum.Dispose();
				imgThumbnailMovie.Dispose();
				captionFont.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Private methods

		private int Columns
		{
			get
			{
				// For example, a width of 650 with spacing 2 and tile width 128 gives 648/130 = 4
				// columns, and 4 tiles need 4×130+2 = 522 pixels. The result is never below 1, so
				// a narrow panel still shows one column.
				int width = ClientSize.Width - thumbnailSpacing;
				return Math.Max(1, width / (thumbWidth + thumbnailSpacing));
			}
		}

		/// <summary>
		/// Places the tiles in rows from left to right.
		/// </summary>
		private void LayoutThumbnails()
		{
			// A call made during a layout, or with no collection, returns without moving anything.
			if(layingOut || thumbnails == null)
				return;
			layingOut = true;
			try
			{
				// a scroll bar that comes or goes changes the width, and so the columns
				int width = -1;
				// A second pass runs only if the first changed the client width, for example when
				// the new AutoScrollMinSize adds a vertical scroll bar and the narrower area holds
				// one column fewer.
				for(int pass = 0; pass < 2 && width != ClientSize.Width; pass++)
				{
					width = ClientSize.Width;
					int cols = Columns;
					// The row count is rounded up, so 10 tiles in 4 columns need 3 rows.
					int rows = (thumbnails.Count + cols - 1) / cols;
					int usedCols = Math.Min(cols, Math.Max(1, thumbnails.Count));
					int totalWidth = usedCols * (thumbWidth + thumbnailSpacing) + thumbnailSpacing;
					int totalHeight = rows * (thumbHeight + thumbnailSpacing) + thumbnailSpacing;
					// Centring uses only the occupied columns. For example, 3 tiles in 4 columns
					// at width 650 span 3×130+2 = 392 pixels, so they start 129 pixels in.
					int offsetX = thumbnailCenterH ? Math.Max(0, (ClientSize.Width - totalWidth) / 2) : 0;
					int offsetY = thumbnailCenterV ? Math.Max(0, (ClientSize.Height - totalHeight) / 2) : 0;
					Point scroll = AutoScrollPosition;

					SuspendLayout();
					for(int i = 0; i < thumbnails.Count; i++)
					{
						int col = i % cols;
						int row = i / cols;
						// AutoScrollPosition is zero or negative when scrolled, so adding it
						// places tiles relative to the scrolled content.
						thumbnails[i].Location = new Point(
							scroll.X + offsetX + thumbnailSpacing + col * (thumbWidth + thumbnailSpacing),
							scroll.Y + offsetY + thumbnailSpacing + row * (thumbHeight + thumbnailSpacing));
					}
					ResumeLayout(false);
					// A width of 0 means no horizontal scrolling. The height covers all rows plus
					// spacing, which is only the spacing for an empty collection.
					AutoScrollMinSize = new Size(0, totalHeight);
				}
			}
			finally
			{
				layingOut = false;
			}
		}

		private void UpdateThumbnailSizes()
		{
			// The painter recomputes at its current width and reports back through
			// SetThumbnailSizes; without a painter the method only repaints.
			if(thumbnailPainter != null)
				thumbnailPainter.SetThumbnailImageWidth(thumbnailPainter.ThumbnailImageWidth, this);
			Invalidate(true);
		}

		/// <summary>
		/// If the named font cannot be created, a generic sans serif font of the same size is used.
		/// The old font is disposed only after the field holds the new one.
		/// </summary>
		private void CreateCaptionFont()
		{
			Font old = captionFont;
			try
			{
				captionFont = new Font(strFont, captionFontSize);
			}
			catch
			{
				captionFont = new Font(FontFamily.GenericSansSerif, captionFontSize);
			}
			if(old != null)
				old.Dispose();
		}

		/// <summary>
		/// Runs on the loader thread over its own snapshot. The stop flag is checked before each
		/// tile, so a stop takes effect between tiles. Tiles that were disposed or loaded since the
		/// snapshot are skipped.
		/// </summary>
		private void LoaderRun(object obj)
		{
			ThumbnailCollection work = (ThumbnailCollection)obj;
			foreach(Thumbnail th in work)
			{
				if(stopLoading)
					return;
				if(th.IsDisposed || th.State != ThumbnailState.None)
					continue;
				try
				{
					th.LoadThumbnail();
				}
				catch
				{
					// A tile whose loading throws is marked LoadedWrong, so it is shown as failed
					// and not queued again.
					th.State = ThumbnailState.LoadedWrong;
				}
				RepaintThumbnail(th);
			}
		}

		private void RepaintThumbnail(Thumbnail th)
		{
			// BeginInvoke needs a window handle, so nothing is posted before the handle exists or
			// after disposal.
			if(!IsHandleCreated || IsDisposed)
				return;
			try
			{
				// BeginInvoke rather than Invoke, so the loader never waits for the UI thread. The
				// UI thread may be blocked in StopUpdating's Join, and a waiting call would then
				// block both threads.
				BeginInvoke(new MethodInvoker(th.Invalidate));
			}
			catch(InvalidOperationException)
			{
				// the control was closed meanwhile
			}
		}

		private void ClearSelection()
		{
			// SelectionChanged fires only if some tile changed, and the anchor is kept.
			bool changed = false;
			foreach(Thumbnail th in thumbnails)
			{
				if(th.Selected)
				{
					th.Selected = false;
					changed = true;
				}
			}
			if(changed)
				PerformSelectionChanged();
		}

		private void SelectOnly(Thumbnail thumbnail)
		{
			// Every tile is set and the target becomes the anchor; the event fires even if nothing
			// changed.
			foreach(Thumbnail th in thumbnails)
				th.Selected = (th == thumbnail);
			anchorThumbnail = thumbnail;
			PerformSelectionChanged();
		}

		private void SelectRange(Thumbnail from, Thumbnail to)
		{
			int a = thumbnails.IndexOf(from);
			int b = thumbnails.IndexOf(to);
			// If either tile is not in the collection, only the target tile is selected.
			if(a < 0 || b < 0)
			{
				SelectOnly(to);
				return;
			}
			// The range is inclusive and the anchor stays where it was. For example, with the
			// anchor at index 5 and the target at 2, tiles 2 to 5 are selected and all others
			// cleared.
			int lo = Math.Min(a, b);
			int hi = Math.Max(a, b);
			for(int i = 0; i < thumbnails.Count; i++)
				thumbnails[i].Selected = (i >= lo && i <= hi);
			PerformSelectionChanged();
		}

		private void PerformSelectionChanged()
		{
			if(SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		private ContextMenu GetContextMenu(Thumbnail th)
		{
			// Directory tiles are checked before image tiles; a menu left unset is null and
			// nothing is shown.
			if(th is DirectoryThumbnail)
				return directoryThumbnailContextMenu;
			if(th is ImageThumbnail)
				return imageThumbnailContextMenu;
			return fileThumbnailContextMenu;
		}

		private void Open(Thumbnail th)
		{
			// Double-click and Enter both end here; if no handler is attached for the tile's type,
			// nothing happens.
			if(th is DirectoryThumbnail)
			{
				if(DirectoryChanged != null)
					DirectoryChanged(this, th.Path);
			}
			else if(th is ImageThumbnail)
			{
				if(OpenImage != null)
					OpenImage(th.Path);
			}
			else if(OpenFile != null)
				OpenFile(th.Path);
		}

		/// <summary>
		/// Dropped files go to the directory dropped on, else to the current directory.
		/// </summary>
		private void DropFiles(DragEventArgs dea, string destination)
		{
			// Nothing happens without a CopyMove handler, dropped files, or a destination. Without
			// a target tile, the destination comes from the CurrentDirectory handler.
			if(CopyMove == null || !dea.Data.GetDataPresent(DataFormats.FileDrop))
				return;
			string[] source = (string[])dea.Data.GetData(DataFormats.FileDrop);
			if(source == null || source.Length == 0)
				return;
			if(destination == null && CurrentDirectory != null)
				destination = CurrentDirectory();
			if(destination == null || destination == "")
				return;

			// For comparison only, paths have doubled backslashes collapsed, trailing backslashes
			// trimmed and are lower-cased, so case does not matter; CopyMove still gets the paths
			// as dropped.
			string dest = destination.Replace(@"\\", @"\").TrimEnd('\\').ToLower();
			foreach(string path in source)
			{
				string p = path.Replace(@"\\", @"\").TrimEnd('\\').ToLower();
				// A single match cancels the whole drop. For example, dropping c:\photos\a.jpg
				// onto c:\photos, or a directory onto itself, moves nothing, even if other dropped
				// files would qualify.
				string dir = System.IO.Path.GetDirectoryName(p);
				// nothing is dropped into itself or where it already is
				if(p == dest || (dir != null && dir.TrimEnd('\\') == dest))
					return;
			}
			// The last argument is true when Ctrl is not held, matching the move effect chosen in
			// OnDragOver.
			CopyMove(source, destination, (dea.KeyState & (int)KeyState.CtrlKey) == 0);
		}

		/// <summary>
		/// Draws the pictures shown for thumbnails without an own image.
		/// </summary>
		private void CreatePlaceholders()
		{
			// The argument order matches the case labels in DrawPlaceholder, and the bitmaps live
			// until Dispose.
			imgThumbnailWait = DrawPlaceholder(0);
			imgThumbnailPreloaded = DrawPlaceholder(1);
			imgThumbnailNoImage = DrawPlaceholder(2);
			imgThumbnailDirectory = DrawPlaceholder(3);
			imgThumbnailAlbum = DrawPlaceholder(4);
			imgThumbnailMovie = DrawPlaceholder(5);
		}

		private static Image DrawPlaceholder(int kind)
		{
			// A 32-bit ARGB bitmap cleared to transparent, so the tile background shows around the
			// drawing.
			Bitmap bmp = new Bitmap(PLACEHOLDER_WIDTH, PLACEHOLDER_HEIGHT, PixelFormat.Format32bppArgb);
			using(Graphics g = Graphics.FromImage(bmp))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.Clear(Color.Transparent);
				// For the 128×96 bitmap the frame starts at 16,12 and measures 95×71, ending at
				// 111,83.
				Rectangle frame = new Rectangle(16, 12, PLACEHOLDER_WIDTH - 33, PLACEHOLDER_HEIGHT - 25);
				switch(kind)
				{
					case 0:	// waiting: dotted frame
						using(Pen pen = new Pen(Color.Gray, 2))
						{
							pen.DashStyle = DashStyle.Dot;
							g.DrawRectangle(pen, frame);
						}
						break;
					case 1:	// loaded without image: framed landscape
						g.FillRectangle(Brushes.WhiteSmoke, frame);
						g.FillPolygon(Brushes.Silver, new Point[] { new Point(frame.Left, frame.Bottom), new Point(frame.Left + frame.Width / 3, frame.Top + frame.Height / 2), new Point(frame.Left + frame.Width * 2 / 3, frame.Bottom) });
						g.DrawRectangle(Pens.Gray, frame);
						break;
					case 2:	// no image: crossed frame
						g.FillRectangle(Brushes.WhiteSmoke, frame);
						using(Pen pen = new Pen(Color.IndianRed, 3))
						{
							g.DrawLine(pen, frame.Left + 20, frame.Top + 12, frame.Right - 20, frame.Bottom - 12);
							g.DrawLine(pen, frame.Right - 20, frame.Top + 12, frame.Left + 20, frame.Bottom - 12);
						}
						g.DrawRectangle(Pens.Gray, frame);
						break;
					case 3:	// directory
					case 4:	// album
						Color face = (kind == 3) ? Color.FromArgb(240, 200, 90) : Color.FromArgb(110, 150, 220);
						using(Brush b = new SolidBrush(face))
						using(Pen pen = new Pen(ControlPaint.Dark(face)))
						{
							// The 42×12 tab at the top left overlaps the body, which starts at y
							// 9, so tab and body join into one shape.
							Rectangle tab = new Rectangle(2, 2, PLACEHOLDER_WIDTH / 3, 12);
							g.FillRectangle(b, tab);
							g.DrawRectangle(pen, tab);
							Rectangle body = new Rectangle(1, 9, PLACEHOLDER_WIDTH - 3, PLACEHOLDER_HEIGHT - 12);
							g.FillRectangle(b, body);
							g.DrawRectangle(pen, body);
						}
						break;
					case 5:	// other file
						g.FillRectangle(Brushes.White, frame);
						g.DrawRectangle(Pens.Gray, frame);
						// Lines run every 10 pixels from 24 to below 75, which gives six lines at
						// the default size.
						for(int y = frame.Top + 12; y < frame.Bottom - 8; y += 10)
							g.DrawLine(Pens.Silver, frame.Left + 10, y, frame.Right - 10, y);
						break;
				}
			}
			return bmp;
		}

		#endregion
	}
}
