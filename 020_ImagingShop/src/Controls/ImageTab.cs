/*
 * Hosts one picture in an ImageBox under a tool bar built from the ToolboxItems enum. Every edit
 * goes through the tab's UndoRedoPerformer: commands are raised through CommandPerformed with this
 * tab as their CommandPerformer, and DoCommand and UndoCommand do the actual work. DoCommand runs
 * the command on a cloned bitmap in an ImageProcessor job. When that job finishes,
 * ImageProcessorOnFinished files the previous bitmap in bitmapsBefore under the command object and
 * shows the result. Undo and redo then only swap bitmaps between bitmapsBefore, bitmapsAfter and
 * the picture, and loading or setting a picture clears both tables.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using CommandInterface;
using CommandInterface.Commands;
using CommandInterface.Tools;
using Pictures;
using ViewerControls;
using WelmeRa.Components;
using WelmeRa.Controls;

using ImagingShop.Commands;
using ImagingShop.Dialogs;
using ImagingShop.Services;
using ImagingShop.Forms;

namespace ImagingShop.Controls
{
	/// <summary>
	/// The image editor tab: one picture in an image box with the tool bar of the editing tools.
	/// Image commands run on the picture through the ImageProcessor job; every command and
	/// selection change goes to the undo history of the tab.
	/// </summary>
	public sealed class ImageTab : UserControl, IMainControlTab, IStatusInfoProvider, IUndoRedoPerformer, ICommandPerformer, ICloneable
	{
		#region Constants

		/// <summary>
		/// Pixel size of the tab stripe icons loaded for the tool bar.
		/// </summary>
		private const int TOOLBAR_BUTTON_SIZE = 16;
		private const string MSG_SAVE_CHANGES = "Save changes to the image?";
		private const string MSG_ONLY_FILES = "This command works on the files of the Files tab.";
		/// <summary>
		/// The order of the entries matters: SaveImageAs selects FilterIndex 3, the JPEG entry (the
		/// index counts from 1).
		/// </summary>
		private const string SAVE_FILTER = "Windows Bitmap (*.bmp)|*.bmp|Graphics Interchange Format (*.gif)|*.gif|JPEG - JFIF Compliant (*.jpg)|*.jpg;*.jpeg|Portable Network Graphics (*.png)|*.png|Tagged Image File Format (*.tif)|*.tif;*.tiff";

		#endregion

		#region Fields

		/// <summary>
		/// The tab owns its picture: it is disposed when SetPicture replaces it and when the tab is
		/// disposed.
		/// </summary>
		private Picture picture;
		private string path = "";
		private string caption = "";
		private bool modified;

		private ImageBox imageBox;
		private ToolBarControl toolBar;
		/// <summary>
		/// Indexed by ToolboxItems value; the separators added to the tool bar are not in this
		/// array.
		/// </summary>
		private PushButton[] toolButtons;

		/// <summary>
		/// Selection tools and tab commands both go into this history.
		/// </summary>
		private UndoRedoPerformer undoRedoPerformer = new UndoRedoPerformer();
		/// <summary>
		/// Bitmap before a command (for undo) and after it (for redo), by command. Commands of an
		/// earlier picture of the tab have none, so undoing them leaves the picture alone.
		/// </summary>
		private Hashtable bitmapsBefore = new Hashtable();
		/// <summary>
		/// Filled by UndoCommand and emptied by a redo in DoCommand, so at any time a command has
		/// its bitmap in at most one of the two tables.
		/// </summary>
		private Hashtable bitmapsAfter = new Hashtable();
		/// <summary>
		/// Set only when an image processor job finishes with a single-output command; ClearHistory
		/// resets it, which turns CanRepeatAction off.
		/// </summary>
		private ICommand lastCommand;

		private PanTool toolPan;
		private ZoomTool toolZoom;
		private DropperTool toolDropper;
		private RectangleSelectionTool toolRectangle;
		private CircleSelectionTool toolCircle;
		private EllipseSelectionTool toolEllipse;
		private FreehandSelectionTool toolFreehand;
		private PolygoneSelectionTool toolPolygone;
		private TextTool toolText;
		private PerspectiveTool toolPerspective;

		/// <summary>
		/// Backing delegates for the explicit events below, whose add and remove run synchronized
		/// on the instance.
		/// </summary>
		private ProgressProvider.DoJobDelegate doJob;
		private ShowProgressEventHandler showProgress;
		private CommandPerformedDelegate commandPerformed;
		private EventHandler wantClose;
		private EventHandler toolChanged;
		private EventHandler showHideToolOptions;
		private ImagingTabControl.CommandFinishedDelegate commandFinished;

		#endregion

		#region Constructor

		public ImageTab()
		{
			Name = "ImageTab";

			// tools
			toolPan = new PanTool();
			toolZoom = new ZoomTool(MainClass.Language, MainClass.Settings);
			toolDropper = new DropperTool();
			toolRectangle = new RectangleSelectionTool(MainClass.Language, MainClass.Settings);
			toolCircle = new CircleSelectionTool(MainClass.Language, MainClass.Settings);
			toolEllipse = new EllipseSelectionTool(MainClass.Language, MainClass.Settings);
			toolFreehand = new FreehandSelectionTool(MainClass.Language, MainClass.Settings);
			toolPolygone = new PolygoneSelectionTool(MainClass.Language, MainClass.Settings);
			toolText = new TextTool(MainClass.Language, MainClass.Settings);
			toolPerspective = new PerspectiveTool(MainClass.Language, MainClass.Settings);

			// image box
			imageBox = new ImageBox();
			imageBox.CurrentTool = toolPan;
			imageBox.Dock = DockStyle.Fill;
			// Both view settings default to true when nothing is stored yet.
			imageBox.ShowScrollBars = (bool)MainClass.Settings.GetItemValue(Name, "ShowScrollBars", typeof(bool), true);
			imageBox.Stretched = (bool)MainClass.Settings.GetItemValue(Name, "Stretched", typeof(bool), true);
			imageBox.Parent = this;

			// tool bar in the order of ToolboxItems, one stripe icon each
			SafeLoader loader = new SafeLoader();
			ImageList imageList = loader.LoadImageList(Application.StartupPath + "\\Data\\" + ImagingTabControl.FILE_TABSTRIPE, TOOLBAR_BUTTON_SIZE);
			loader = null;

			// The loop treats the enum values as 0 to n-1 in declaration order. The same i serves
			// as the enum value, the stripe icon index and the toolButtons slot, so reordering or
			// renumbering ToolboxItems shifts icons and lookups.
			string[] names = Enum.GetNames(typeof(ToolboxItems));
			ArrayList buttons = new ArrayList();
			toolButtons = new PushButton[names.Length];
			for(int i = 0; i < names.Length; i++)
			{
				ToolboxItems item = (ToolboxItems)i;
				// a separator before the tool options and before the navigation
				if(item == ToolboxItems.ToolOptions || item == ToolboxItems.NextImage || item == ToolboxItems.Close)
					buttons.Add(new PushButton(true));
				// A separator PushButton(true) goes into the tool bar list just before
				// ToolOptions, NextImage and Close. The last constructor argument is true only for
				// the tool items, Perspective and those declared before it.
				PushButton button = new PushButton(GetButtonText(item), imageList, i, IsToolItem(item));
				button.Tag = item;
				toolButtons[i] = button;
				buttons.Add(button);
			}
			// Pan is pushed to match the image box, which starts with the pan tool.
			toolButtons[(int)ToolboxItems.Pan].Pushed = true;
			// the program has no horizon tool in this version
			toolButtons[(int)ToolboxItems.Horizon].Enabled = false;

			toolBar = new ToolBarControl(false, imageList, (PushButton[])buttons.ToArray(typeof(PushButton)));
			toolBar.DrawLines = false;
			toolBar.Dock = DockStyle.Top;
			toolBar.Parent = this;

			// Runs after the buttons exist, because it sets their texts and the tab text.
			Translate();

			// events
			toolBar.ButtonClick += new ToolBarControl.ButtonClickDelegate(ToolBarOnButtonClick);
			imageBox.ToolChanged += new EventHandler(ImageBoxOnToolChanged);
			imageBox.DoubleClick += new EventHandler(ImageBoxOnDoubleClick);
			toolZoom.ZoomSelected += new ZoomTool.ZoomSelectedDelegate(ZoomToolOnZoomSelected);
			toolDropper.ColorPicked += new DropperTool.ColorPickedDelegate(DropperToolOnColorPicked);
			toolText.Apply += new EventHandler(ToolOnApply);
			toolText.WantFormatEditor += new TextTool.WantFormatDelegate(TextToolOnWantFormatEditor);
			toolText.WantFormatFinal += new TextTool.WantFormatDelegate(TextToolOnWantFormatFinal);
			toolPerspective.Apply += new EventHandler(ToolOnApply);

			// Each selection tool, zoom and text included, reports its own changes straight into
			// the undo history.
			foreach(SelectionTool tool in SelectionTools)
			{
				tool.CommandPerformed += new CommandPerformedDelegate(undoRedoPerformer.Do);
			}
			// The history subscribes to the tab's own CommandPerformed first, so PerformCommand
			// reaches it even when no outside handler is attached.
			commandPerformed += new CommandPerformedDelegate(undoRedoPerformer.Do);
		}

		#endregion

		#region Properties

		public Picture Picture
		{
			get { return picture; }
		}

		/// <summary>
		/// Name of the picture shown on the tab.
		/// </summary>
		public string Caption
		{
			get { return caption; }
		}

		/// <summary>
		/// Path of the image file; empty for a picture not saved yet.
		/// </summary>
		public string Path
		{
			get { return path; }
		}

		public bool Modified
		{
			get { return modified; }
			set
			{
				modified = value;
				UpdateText();
			}
		}

		public ITool CurrentTool
		{
			get { return imageBox.CurrentTool; }
		}

		public bool CanClose
		{
			get { return true; }
		}

		public bool CanRepeatAction
		{
			get { return lastCommand != null; }
		}

		public UndoRedoPerformer UndoRedoPerformer
		{
			get { return undoRedoPerformer; }
		}

		private SelectionTool[] SelectionTools
		{
			// A new array on each call, holding every tool that derives from SelectionTool.
			get { return new SelectionTool[] { toolZoom, toolRectangle, toolCircle, toolEllipse, toolFreehand, toolPolygone, toolText, toolPerspective }; }
		}

		/// <summary>
		/// The selection of the current tool when it has one.
		/// </summary>
		private SelectionTool Selection
		{
			get
			{
				SelectionTool tool = imageBox.CurrentTool as SelectionTool;
				// Zoom, text and perspective are selection tools whose regions are not used as
				// image selections. A selection also counts only once it is finished (Mode Done)
				// and has points.
				if(tool == null || tool == toolZoom || tool == toolText || tool == toolPerspective || tool.Mode != ToolSelectionMode.Done || tool.Points == null)
					return null;
				return tool;
			}
		}

		#endregion

		#region Events

		public event ProgressProvider.DoJobDelegate DoJob
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { doJob += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { doJob -= value; }
		}

		public event ShowProgressEventHandler ShowProgress
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { showProgress += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { showProgress -= value; }
		}

		public event CommandPerformedDelegate CommandPerformed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { commandPerformed += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { commandPerformed -= value; }
		}

		/// <summary>
		/// The tab asks to be closed (Close button).
		/// </summary>
		public event EventHandler WantClose
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { wantClose += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { wantClose -= value; }
		}

		public event EventHandler ToolChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { toolChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { toolChanged -= value; }
		}

		public event EventHandler ShowHideToolOptions
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { showHideToolOptions += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { showHideToolOptions -= value; }
		}

		public event ImagingTabControl.CommandFinishedDelegate CommandFinished
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { commandFinished += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { commandFinished -= value; }
		}

		#endregion

		#region Loading and saving

		/// <summary>
		/// Loads the image file; a file that cannot be loaded closes the tab.
		/// </summary>
		public bool LoadImage(string path)
		{
			Picture pic = null;
			string message = "";
			ShowProgressEventArgs spea = new ShowProgressEventArgs();
			spea.Message = MainClass.Language.Translate("Loading image...", Name);
			PerformShowProgress(spea);

			PictureIOService pictureIOService = new PictureIOService();
			// LoadPictureSafe reports failure through its result and the message, and may still
			// hand back a partly built picture.
			bool ok = pictureIOService.LoadPictureSafe(path, ref pic, ref message);

			// The empty arguments are raised once loading is over, as after every job in this tab.
			PerformShowProgress(new ShowProgressEventArgs());
			if(!ok)
			{
				// A picture returned by a failed load is disposed here.
				if(pic != null)
					pic.Dispose();
				MainClass.Msg.Show(this, message, MsgType.Error);
				// The tab asks to be closed and LoadImage returns false, so nothing else in the
				// tab changes.
				if(wantClose != null)
					wantClose(this, EventArgs.Empty);
				return false;
			}

			// The path is set only on success; the caption is the file name alone, such as "a.jpg"
			// for "pics\a.jpg".
			this.path = path;
			SetPicture(pic, System.IO.Path.GetFileName(path));
			return true;
		}

		/// <summary>
		/// Shows a picture not loaded from a file (pasted, made by a command).
		/// </summary>
		public void SetPicture(Picture picture, string caption)
		{
			// The old picture is disposed only after the image box has the new one, so the box
			// never holds a disposed picture.
			Picture old = this.picture;
			this.picture = picture;
			this.caption = caption;
			imageBox.Picture = picture;
			// The history is cleared while this.picture is already the new picture. ClearHistory
			// spares only the new picture's bitmap and disposes every stored bitmap of the old
			// one.
			ClearHistory();
			// Setting the same picture again must not dispose it.
			if(old != null && old != picture)
				old.Dispose();
			// the zoom tool keeps no selection: cancelling it zooms out
			foreach(SelectionTool tool in SelectionTools)
				if(tool != toolZoom)
					tool.CancelSelection();
			// The Modified setter also refreshes the tab text without the " *" mark.
			Modified = false;
		}

		/// <summary>
		/// Saves to the image file, or asks for one when the picture has none.
		/// </summary>
		public bool SaveImage(bool prompt)
		{
			// A picture without a file, whether pasted, cloned or made by a command, goes to Save
			// As.
			if(path == "")
				return SaveImageAs();
			return SaveImage(path, prompt);
		}

		public bool SaveImageAs()
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = SAVE_FILTER;
			// 3 selects the JPEG entry of SAVE_FILTER.
			dlg.FilterIndex = 3;
			// An unsaved picture offers its caption as the file name, and a saved one its current
			// file name.
			dlg.FileName = (path == "") ? caption : System.IO.Path.GetFileName(path);
			if(path != "")
				dlg.InitialDirectory = System.IO.Path.GetDirectoryName(path);
			bool ok = false;
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// Save As always saves with the prompt.
				ok = SaveImage(dlg.FileName, true);
				if(ok)
				{
					// Path and caption change only when the save succeeded, so a failed Save As
					// keeps the old file.
					path = dlg.FileName;
					caption = System.IO.Path.GetFileName(path);
					UpdateText();
				}
			}
			dlg.Dispose();
			return ok;
		}

		/// <summary>
		/// Offers to save a modified picture; false when the user cancels (the tab stays).
		/// </summary>
		public bool SaveImageAsk()
		{
			if(!modified)
				return true;
			// Yes saves, which may in turn open Save As and fail or be cancelled. No discards the
			// changes. Any other answer, such as Cancel, returns false and keeps the tab.
			switch(MainClass.Msg.Show(this, MainClass.Language.Translate(MSG_SAVE_CHANGES, Name) + "\n" + caption, MsgType.QuestionCancel))
			{
				case DialogResult.Yes:
					return SaveImage(true);
				case DialogResult.No:
					return true;
				default:
					return false;
			}
		}

		private bool SaveImage(string file, bool prompt)
		{
			try
			{
				PictureIOService pictureIOService = new PictureIOService();
				// without the colour depth prompt the picture keeps full colour (a GIF is indexed)
				ConversionInfo info = prompt ? null : new ConversionInfo(ImageFormat.Png, MainClass.CommonSettings.JpegQuality, false);
				// A false result returns without a message and leaves Modified as it was.
				if(!pictureIOService.SavePicture(picture, file, false, info, prompt))
					return false;
			}
			catch(Exception ex)
			{
				MainClass.Msg.Show(this, ex);
				return false;
			}
			// Clearing Modified also removes the " *" from the tab text.
			Modified = false;
			return true;
		}

		#endregion

		#region View

		public void ZoomIn(object obj, EventArgs ea)
		{
			imageBox.ZoomIn();
		}

		public void ZoomOut(object obj, EventArgs ea)
		{
			imageBox.ZoomOut();
		}

		public void StretchImage(object obj, EventArgs ea)
		{
			imageBox.Stretched = !imageBox.Stretched;
		}

		public void OriginalSize(object obj, EventArgs ea)
		{
			imageBox.ChangeZoom(0);
		}

		/// <summary>
		/// Asks for a magnification in percent (100 is the original size) within the image box's
		/// zoom range and shows the picture at the zoom step at or below it.
		/// </summary>
		public void ZoomCustom(object obj, EventArgs ea)
		{
			NumberValidator validator = new NumberValidator(
				MainClass.Language.Translate("Insert valid number", Name),
				MainClass.Language.Translate("Invalid number", Name));
			// The range is in percent. If GetFactor gives 0.1 for MinZoom and 16 for MaxZoom, the
			// dialog accepts 10 to 1600.
			validator.Maximum = imageBox.GetFactor(imageBox.MaxZoom) * 100;
			validator.Minimum = imageBox.GetFactor(imageBox.MinZoom) * 100;
			// The current factor is shown as a percent rounded to 2 decimals, so 0.33333 appears
			// as "33.33".
			TextDialog dlg = new TextDialog(MainClass.Language.Translate("Zoom", Name), Convert.ToString(Math.Round(imageBox.Zoom * 100, 2)), validator, false);
			if(dlg.ShowDialog() == DialogResult.OK)
				imageBox.ChangeZoom(imageBox.StepAtOrBelow(validator.GetCorrectValue(dlg.TextValue) / 100));
			dlg.Dispose();
		}

		#endregion

		#region IMainControlTab

		public void Translate()
		{
			foreach(PushButton button in toolButtons)
				button.Text = MainClass.Language.Translate(GetButtonText((ToolboxItems)button.Tag), Name);
			toolPerspective.Translate();
			UpdateText();
		}

		/// <summary>
		/// Renames the image file of the tab.
		/// </summary>
		public void Rename()
		{
			// Only an existing saved file can be renamed.
			if(path == "" || !File.Exists(path))
				return;
			PathValidator pv = new PathValidator(MainClass.Language.Translate("Insert valid file name", Name), MainClass.Language.Translate("Invalid file name", Name), false, true);
			TextDialog dlg = new TextDialog(MainClass.Language.Translate("Rename", Name), System.IO.Path.GetFileNameWithoutExtension(path), pv, false);
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// Only the name part is edited; directory and extension stay. "pics\a.jpg" with
				// "b" entered becomes "pics\b.jpg".
				string newPath = System.IO.Path.GetDirectoryName(path) + "\\" + dlg.TextValue + System.IO.Path.GetExtension(path);
				try
				{
					File.Move(path, newPath);
					// Path and caption change only after File.Move succeeds; File.Move throws when
					// the target exists, and the exception is shown.
					path = newPath;
					caption = System.IO.Path.GetFileName(newPath);
					UpdateText();
				}
				catch(Exception ex)
				{
					MainClass.Msg.Show(this, ex);
				}
			}
			dlg.Dispose();
		}

		public void Undo()
		{
			undoRedoPerformer.Undo(true);
		}

		/// <summary>
		/// Copies the selected part of the picture (or all of it) to the clipboard.
		/// </summary>
		public void Copy()
		{
			if(picture == null)
				return;
			Rectangle image = new Rectangle(0, 0, picture.Bitmap.Width, picture.Bitmap.Height);
			SelectionTool selection = Selection;
			// The selection box is clipped to the picture; a selection that lies wholly outside it
			// leaves an empty box, which falls back to the whole picture.
			Rectangle box = (selection == null) ? image : Rectangle.Intersect(selection.BoundingBox, image);
			if(box.IsEmpty)
				box = image;
			// Cloning the region gives a separate 32-bit ARGB bitmap, so later edits of the
			// picture do not change the copied data.
			Bitmap bmp = picture.Bitmap.Clone(box, PixelFormat.Format32bppArgb);
			// Mono's X11 clipboard drops the Bitmap format; under its type name the bitmap stays
			DataObject data = new DataObject(bmp);
			data.SetData(typeof(Bitmap).FullName, false, bmp);
			// The true argument keeps the data on the clipboard after the program exits.
			Clipboard.SetDataObject(data, true);
		}

		/// <summary>
		/// Selects the whole picture with the current selection tool, else with the rectangle.
		/// </summary>
		public void SelectAll()
		{
			if(picture == null)
				return;
			SelectionTool tool = imageBox.CurrentTool as SelectionTool;
			// The same tools that the Selection property excludes cannot select all, so the
			// rectangle tool is used instead.
			if(tool == null || tool == toolZoom || tool == toolText || tool == toolPerspective)
			{
				// SelectTool also updates the pushed buttons and raises ToolChanged.
				SelectTool(ToolboxItems.RectangleSelection);
				tool = toolRectangle;
			}
			tool.SelectAll(picture.Bitmap.Width, picture.Bitmap.Height);
		}

		/// <summary>
		/// Batch-processes the picture's file through the Files tab (the first tab), the file first
		/// in its list; the other batches work on the Files tab's files.
		/// </summary>
		public void DoBatch(IFilterScriptProvider filterScriptProvider, BatchType batchType)
		{
			// Only Process works from the editor, and only for a picture with a file. The parent
			// must be an ImagingTabControl whose first tab is the FilesTab; the file is handed
			// over as a one-item list.
			if(batchType == BatchType.Process && path != "")
				((FilesTab)((ImagingTabControl)Parent).ControlTabs[0]).DoBatch(filterScriptProvider, batchType, new string[] { path });
			else
				MainClass.Msg.Show(this, MSG_ONLY_FILES, MsgType.Information, Name);
		}

		public void DoOptimization()
		{
			MainClass.Msg.Show(this, MSG_ONLY_FILES, MsgType.Information, Name);
		}

		/// <summary>
		/// Prints the picture as it is shown (a modified picture through a temporary file).
		/// </summary>
		public void DoPrint()
		{
			string file = path;
			// The file itself is printed only if it exists and has no unsaved changes. Otherwise
			// TempService writes the picture and returns the temporary path through file, or the
			// print is dropped if it cannot.
			if(modified || file == "")
			{
				TempService tempService = new TempService();
				if(!tempService.SavePicture(MainClass.Language.Translate("Print", Name), picture, ref file))
					return;
			}
			PrintService printService = new PrintService();
			printService.RunPrintProcess(new string[] { file });
		}

		public void ShowImageInfo()
		{
			SafeLoader safeLoader = new SafeLoader();
			Icon icon = safeLoader.LoadIcon(Application.StartupPath + "\\Data\\Dialog.Properties.ico");
			safeLoader = null;

			// Two pages, image info and Exif; the dialog title is translated in the section named
			// after the first page's control.
			IInfoProviderControl[] controls = new IInfoProviderControl[2] { new ImageInfoControl(picture, path), new ExifInfoControl(picture) };
			TabInfoDialog dlg = new TabInfoDialog(icon, MainClass.Language.Translate("Image Info", ((Control)controls[0]).Name), controls, 0, false, false, false);
			dlg.ShowDialog();
			dlg.Dispose();
		}

		public void ViewPrevious()
		{
			// Direction -1 with end false steps one file back; the first and last variants pass
			// end true.
			ViewImage(-1, false);
		}

		public void ViewNext()
		{
			ViewImage(1, false);
		}

		public void ViewFirst()
		{
			ViewImage(-1, true);
		}

		public void ViewLast()
		{
			ViewImage(1, true);
		}

		/// <summary>
		/// Runs the command on the picture, on the selection where the command supports one.
		/// </summary>
		public void DoImageCommand(ImageCommand cmdImage)
		{
			// Without a picture there is nothing to run on, and a null command is ignored.
			if(cmdImage == null || picture == null)
				return;

			SelectionTool selection = Selection;
			// A command that needs a selection stops with a warning when no finished selection
			// exists.
			if(cmdImage.SelectionSupport == SelectionSupport.Required && selection == null)
			{
				MainClass.Msg.Show(this, "This type command works with selections only.", MsgType.Warning, Name);
				return;
			}

			Rectangle boundingBox = Rectangle.Empty;
			byte[,] mask = null;
			// SelectionInfo is reset on each run, so a command object that is reused never keeps
			// the selection of an earlier run.
			cmdImage.SelectionInfo = new SelectionInfo();
			// With SelectionSupport.None the current selection is ignored and the whole picture is
			// processed.
			if(selection != null && cmdImage.SelectionSupport != SelectionSupport.None)
			{
				cmdImage.SelectionInfo = selection.CreateSelectionInfo();
				boundingBox = selection.BoundingBox;
				// A mask is built only for commands that accept more than a rectangle and tools
				// that can make one; CreateMask may change boundingBox through its ref parameter.
				if(cmdImage.SelectionSupport != SelectionSupport.Rectangle && selection.CanCreateMask)
					selection.CreateMask(ref boundingBox, ref mask);
			}

			ImageCommandEditor editor = new ImageCommandEditor();
			// False, such as a cancelled editor, ends here without running the command.
			if(!editor.EditCommand(cmdImage, new Picture[] { picture }, new string[] { caption }, boundingBox, mask))
				return;

			cmdImage.CommandPerformer = this;
			PerformCommand(cmdImage);
		}

		/// <summary>
		/// In the editor the picture is turned by the rotate command (undoable).
		/// </summary>
		public void DoLosslessRotationCommand(LosslessRotationCommand cmdLosslessRotation)
		{
			// In the editor a lossless rotation becomes an ordinary rotate command: clockwise maps
			// to Rotate90FlipNone, otherwise to Rotate270FlipNone, and the result is undoable.
			RotateFlipImageCommand cmd = new RotateFlipImageCommand(MainClass.Language, cmdLosslessRotation.Clockwise ? RotateFlipType.Rotate90FlipNone : RotateFlipType.Rotate270FlipNone, false);
			cmd.CommandPerformer = this;
			PerformCommand(cmd);
		}

		public void AllFilters()
		{
			AllFiltersDialog dlg = new AllFiltersDialog(picture);
			// A fresh command is made from the chosen thumbnail's plug-in and language, then
			// DoImageCommand edits it and runs it.
			if(dlg.ShowDialog() == DialogResult.OK && dlg.FilterThumbnail != null)
				DoImageCommand(dlg.FilterThumbnail.Plugin.Instance.CreateCommand(dlg.FilterThumbnail.PluginLanguage));
			dlg.Dispose();
		}

		public void DoScriptCommand(ScriptCommand cmdScript)
		{
			if(cmdScript == null || picture == null)
				return;
			cmdScript.CommandPerformer = this;
			PerformCommand(cmdScript);
		}

		public void DoImageInfoCommand(ImageInfoCommandType type)
		{
			if(picture == null)
				return;
			// The job works on its own clone of the bitmap. The clone is disposed here when no job
			// matches the type, otherwise in InfoJobOnFinished after its dialog.
			Bitmap bitmap = (Bitmap)picture.Bitmap.Clone();
			Job job = null;
			object data = null;
			switch(type)
			{
				case ImageInfoCommandType.Histogram:
					data = new HistogramCounterData(bitmap, MainClass.CommonSettings.HistogramStep);
					job = new HistogramCounter();
					break;
				case ImageInfoCommandType.Exposure:
					data = new ExposureCounterData(bitmap);
					job = new ExposureCounter();
					break;
			}
			if(job == null)
			{
				bitmap.Dispose();
				return;
			}
			job.Finished += new ShowProgressEventHandler(InfoJobOnFinished);
			PerformDoJob(job, data);
		}

		/// <summary>
		/// Edits the settings of the command with this picture as preview.
		/// </summary>
		public void EditCommand(ImageCommand cmdImage)
		{
			if(cmdImage == null || picture == null)
				return;
			ImageCommandEditor editor = new ImageCommandEditor();
			// Only the settings are edited: no selection box or mask, and the command is not run.
			editor.EditCommand(cmdImage, new Picture[] { picture }, new string[] { caption }, Rectangle.Empty, null);
		}

		/// <summary>
		/// Runs the last command again with the same settings.
		/// </summary>
		public void RepeatLastAction()
		{
			// Only cloneable commands can be repeated. The clone matters: the bitmap tables are
			// keyed by command object, and running the same object again would overwrite its undo
			// entry.
			if(lastCommand == null || !(lastCommand is ICloneable))
				return;
			ICommand cmd = (ICommand)((ICloneable)lastCommand).Clone();
			cmd.CommandPerformer = this;
			PerformCommand(cmd);
		}

		public void KeyDown_(KeyEventArgs kea)
		{
			switch(kea.KeyCode)
			{
				case Keys.Escape:
					// Escape cancels the current selection tool's selection, zoom included. Only
					// Escape, Enter, PageUp and PageDown are marked handled.
					SelectionTool tool = imageBox.CurrentTool as SelectionTool;
					if(tool != null)
						tool.CancelSelection();
					break;
				case Keys.Enter:
					if(imageBox.CurrentTool is IToolApply)
						((IToolApply)imageBox.CurrentTool).PerformApply();
					break;
				case Keys.PageUp:
					ViewPrevious();
					break;
				case Keys.PageDown:
					ViewNext();
					break;
				default:
					return;
			}
			kea.Handled = true;
		}

		public void SaveState()
		{
			MainClass.Settings.SetItemValue(Name, "ShowScrollBars", imageBox.ShowScrollBars);
			MainClass.Settings.SetItemValue(Name, "Stretched", imageBox.Stretched);
			toolZoom.SaveSettings();
			toolRectangle.SaveSettings();
			toolCircle.SaveSettings();
			toolEllipse.SaveSettings();
			toolFreehand.SaveSettings();
			toolPolygone.SaveSettings();
			toolText.SaveSettings();
			toolPerspective.SaveSettings();
		}

		#endregion

		#region ICommandPerformer

		/// <summary>
		/// Runs an image command or script on a copy of the picture; a command undone before is
		/// carried out again from its stored result.
		/// </summary>
		public bool DoCommand(ICommand cmd, bool update)
		{
			if(cmd == null || picture == null)
				return false;

			// Redo path. Run: before[cmd] = A, picture shows B. Undo: after[cmd] = B, picture
			// shows A. Redo takes B back from after[cmd] and files A again in before[cmd], without
			// running the job again.
			if(bitmapsAfter.ContainsKey(cmd))
			{
				Bitmap after = (Bitmap)bitmapsAfter[cmd];
				bitmapsAfter.Remove(cmd);
				bitmapsBefore[cmd] = picture.Bitmap;
				ShowBitmap(after);
				return true;
			}

			// The job gets a clone of the bitmap, so the shown picture is untouched until the job
			// finishes. The method returns true while the job may still be running.
			ImageProcessorData data = new ImageProcessorData(cmd, new Bitmap[] { (Bitmap)picture.Bitmap.Clone() }, picture.PropertyItems, picture.Tag, picture.Resolution);
			ImageProcessor processor = new ImageProcessor();
			processor.Finished += new ShowProgressEventHandler(ImageProcessorOnFinished);
			PerformDoJob(processor, data);
			return true;
		}

		public void UndoCommand(ICommand cmd)
		{
			// Commands with no stored bitmap are ignored, such as those from an earlier picture of
			// the tab.
			if(cmd == null || !bitmapsBefore.ContainsKey(cmd))
				return;
			Bitmap before = (Bitmap)bitmapsBefore[cmd];
			bitmapsBefore.Remove(cmd);
			bitmapsAfter[cmd] = picture.Bitmap;
			ShowBitmap(before);
		}

		#endregion

		#region ICloneable

		/// <summary>
		/// A new tab with a copy of the picture (not saved yet).
		/// </summary>
		public object Clone()
		{
			ImageTab tab = new ImageTab();
			// The copy has no path, so saving it goes to Save As; it is marked modified so that
			// closing it asks to save.
			tab.SetPicture((Picture)picture.Clone(), caption + " - " + MainClass.Language.Translate("Copy", Name));
			tab.Modified = true;
			return tab;
		}

		#endregion

		#region Private methods

		private static bool IsToolItem(ToolboxItems item)
		{
			// Relies on the tool items being declared first in ToolboxItems, up to Perspective.
			return item <= ToolboxItems.Perspective;
		}

		private static string GetButtonText(ToolboxItems item)
		{
			switch(item)
			{
				case ToolboxItems.Pan: return "Pan";
				case ToolboxItems.Zoom: return "Zoom";
				case ToolboxItems.Dropper: return "Pick Color";
				case ToolboxItems.RectangleSelection: return "Rectangle Selection";
				case ToolboxItems.CircleSelection: return "Circle Selection";
				case ToolboxItems.EllipseSelection: return "Ellipse Selection";
				case ToolboxItems.FreehandSelection: return "Freehand Selection";
				case ToolboxItems.PolygoneSelection: return "Polygon Selection";
				case ToolboxItems.Text: return "Text";
				case ToolboxItems.Horizon: return "Horizon";
				case ToolboxItems.Perspective: return "Perspective";
				case ToolboxItems.ToolOptions: return "Tool Options";
				case ToolboxItems.NextImage: return "Next Image";
				case ToolboxItems.PreviousImage: return "Previous Image";
				case ToolboxItems.FirstImage: return "First Image";
				case ToolboxItems.LastImage: return "Last Image";
				default: return "Close";
			}
		}

		private ITool GetTool(ToolboxItems item)
		{
			switch(item)
			{
				case ToolboxItems.Zoom: return toolZoom;
				case ToolboxItems.Dropper: return toolDropper;
				case ToolboxItems.RectangleSelection: return toolRectangle;
				case ToolboxItems.CircleSelection: return toolCircle;
				case ToolboxItems.EllipseSelection: return toolEllipse;
				case ToolboxItems.FreehandSelection: return toolFreehand;
				case ToolboxItems.PolygoneSelection: return toolPolygone;
				case ToolboxItems.Text: return toolText;
				case ToolboxItems.Perspective: return toolPerspective;
				// Pan is also returned for Horizon and for all items that are not tools.
				default: return toolPan;
			}
		}

		/// <summary>
		/// Navigation, ToolOptions and Close act at once; every other button selects its tool.
		/// </summary>
		private void ToolBarOnButtonClick(PushButton button)
		{
			ToolboxItems item = (ToolboxItems)button.Tag;
			switch(item)
			{
				case ToolboxItems.ToolOptions:
					if(showHideToolOptions != null)
						showHideToolOptions(this, EventArgs.Empty);
					break;
				case ToolboxItems.NextImage:
					ViewNext();
					break;
				case ToolboxItems.PreviousImage:
					ViewPrevious();
					break;
				case ToolboxItems.FirstImage:
					ViewFirst();
					break;
				case ToolboxItems.LastImage:
					ViewLast();
					break;
				case ToolboxItems.Close:
					if(wantClose != null)
						wantClose(this, EventArgs.Empty);
					break;
				default:
					SelectTool(item);
					break;
			}
		}

		private void SelectTool(ToolboxItems item)
		{
			ITool tool = GetTool(item);
			// A tool that needs to know the picture size is told it before it becomes current;
			// this is skipped when there is no picture.
			if(tool is IToolSelect && picture != null)
				((IToolSelect)tool).SelectTool(picture.Bitmap.Width, picture.Bitmap.Height);
			imageBox.CurrentTool = tool;
			UpdateToolButtons();
			if(toolChanged != null)
				toolChanged(this, EventArgs.Empty);
		}

		private void UpdateToolButtons()
		{
			ITool current = imageBox.CurrentTool;
			foreach(PushButton button in toolButtons)
			{
				ToolboxItems item = (ToolboxItems)button.Tag;
				// Only tool buttons act as a radio group; the others keep their state.
				if(IsToolItem(item))
					button.Pushed = GetTool(item) == current;
			}
		}

		/// <summary>
		/// The image box can switch tools by itself, so the buttons and listeners are brought in
		/// line here too.
		/// </summary>
		private void ImageBoxOnToolChanged(object obj, EventArgs ea)
		{
			UpdateToolButtons();
			if(toolChanged != null)
				toolChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// A double click applies the text and perspective tools (as Enter does).
		/// </summary>
		private void ImageBoxOnDoubleClick(object obj, EventArgs ea)
		{
			if(imageBox.CurrentTool is IToolApply)
				((IToolApply)imageBox.CurrentTool).PerformApply();
		}

		private void ZoomToolOnZoomSelected(bool zoomOut, Rectangle zoomRect)
		{
			// A zoom rectangle under 2 pixels in either side counts as a click and zooms in one
			// step: a 1 x 40 drag zooms in, and a 30 x 40 drag zooms to that rectangle.
			if(zoomOut)
				imageBox.ZoomOut();
			else if(zoomRect.Width < 2 || zoomRect.Height < 2)
				imageBox.ZoomIn();
			else
				imageBox.ZoomRectange(zoomRect);
		}

		private void DropperToolOnColorPicked(Color color)
		{
			ShowProgressEventArgs spea = new ShowProgressEventArgs();
			// Shown as status info; a colour of 255, 128, 0 reads "R: 255, G: 128, B: 0".
			spea.Info = "R: " + color.R.ToString() + ", G: " + color.G.ToString() + ", B: " + color.B.ToString();
			PerformShowProgress(spea);
		}

		/// <summary>
		/// The text and perspective tools are applied by their commands.
		/// </summary>
		private void ToolOnApply(object obj, EventArgs ea)
		{
			// obj is the tool that raised Apply; when it makes no command, nothing happens.
			ImageCommand cmd = ((IToolApply)obj).CreateCommand();
			if(cmd == null)
				return;
			cmd.CommandPerformer = this;
			if(obj == toolText)
				cmd.SelectionInfo = toolText.CreateSelectionInfo();
			PerformCommand(cmd);
		}

		private string TextToolOnWantFormatEditor(string text)
		{
			FormatStringCustomizeDialog dlg = new FormatStringCustomizeDialog(text);
			// Cancel keeps the text as it was.
			string result = (dlg.ShowDialog() == DialogResult.OK) ? dlg.FormatString : text;
			dlg.Dispose();
			return result;
		}

		/// <summary>
		/// The text drawn: the metadata selectors of the format filled from the image file.
		/// </summary>
		private string TextToolOnWantFormatFinal(string text)
		{
			if(path == "" || !File.Exists(path))
				return text;
			try
			{
				// The metadata is loaded from the file on each call. Any failure, like a missing
				// file, returns the format text unchanged, selectors included.
				return MetadataService.LoadMetadata(path).ToString(text);
			}
			catch
			{
				return text;
			}
		}

		private void PerformCommand(ICommand cmd)
		{
			// Commands go out only through this event; the tab's history handler subscribed in the
			// constructor receives every one of them.
			if(commandPerformed != null)
				commandPerformed(cmd, true, true, true);
		}

		/// <summary>
		/// Jobs run through the program's progress window; without one they run here.
		/// </summary>
		private void PerformDoJob(Job job, object data)
		{
			// When nobody runs jobs for the tab, the job is started here.
			if(doJob != null)
				doJob(job, data);
			else
				job.Start(data);
		}

		private void PerformShowProgress(ShowProgressEventArgs spea)
		{
			if(showProgress != null)
				showProgress(this, spea);
		}

		private void ImageProcessorOnFinished(object obj, ShowProgressEventArgs spea)
		{
			// Finished can be raised off the UI thread, so the handler posts itself back to the
			// control's thread before it touches any control.
			if(InvokeRequired)
			{
				BeginInvoke(new ShowProgressEventHandler(ImageProcessorOnFinished), new object[] { obj, spea });
				return;
			}

			// The empty arguments are raised first, so the progress display ends even when the job
			// failed.
			PerformShowProgress(new ShowProgressEventArgs());
			// A failure with a message (an error in the job) is told.
			if(!spea.OK && spea.Message != "")
				MainClass.Msg.Show(this, spea.Message, MsgType.Error);
			ImageProcessorData data = spea.Data as ImageProcessorData;
			// A failed or empty result leaves the picture and the history unchanged.
			if(data == null || !spea.OK || data.Bitmaps == null || data.Bitmaps.Length == 0 || data.Bitmaps[0] == null)
				return;
			// multi output commands give new tabs (ImagingTabControl)
			if(data.Cmd is ImageCommandMultiOutput || data.Cmd is ImageCommandMultiInput)
				return;

			// The shown bitmap goes into the history for undo, and the job's first bitmap takes
			// its place.
			bitmapsBefore[data.Cmd] = picture.Bitmap;
			ShowBitmap(data.Bitmaps[0]);
			// Only commands that finish here can be repeated.
			lastCommand = data.Cmd;
			if(commandFinished != null)
				commandFinished(data.Cmd as ImageCommand);
		}

		private void InfoJobOnFinished(object obj, ShowProgressEventArgs spea)
		{
			if(InvokeRequired)
			{
				BeginInvoke(new ShowProgressEventHandler(InfoJobOnFinished), new object[] { obj, spea });
				return;
			}
			PerformShowProgress(new ShowProgressEventArgs());
			if(!spea.OK)
				return;
			if(spea.Data is HistogramCounterData)
			{
				HistogramCounterData data = (HistogramCounterData)spea.Data;
				using(HistogramDialog histogram = new HistogramDialog(data.Histogram, data.Peaks, data.Pixels))
					histogram.ShowDialog();
				// The clone made in DoImageInfoCommand is disposed once the dialog has closed.
				data.Bitmap.Dispose();
			}
			else if(spea.Data is ExposureCounterData)
			{
				ExposureCounterData data = (ExposureCounterData)spea.Data;
				using(ExposureDialog dialog = new ExposureDialog(data.Picture, data.UnderexposedPixels, data.OverexposedPixels))
					dialog.ShowDialog();
				data.Bitmap.Dispose();
			}
		}

		/// <summary>
		/// Puts a new bitmap into the picture (the old one stays with the history).
		/// </summary>
		private void ShowBitmap(Bitmap bitmap)
		{
			// The replaced bitmap is not disposed; the caller keeps it in a history table.
			picture.Bitmap = bitmap;
			imageBox.Picture = picture;
			Modified = true;
		}

		private void ClearHistory()
		{
			// The bitmap shown in the picture is spared, because after an undo the same object can
			// also be a stored bitmap; all others are disposed.
			foreach(Bitmap bmp in bitmapsBefore.Values)
				if(picture == null || bmp != picture.Bitmap)
					bmp.Dispose();
			foreach(Bitmap bmp in bitmapsAfter.Values)
				if(picture == null || bmp != picture.Bitmap)
					bmp.Dispose();
			bitmapsBefore.Clear();
			bitmapsAfter.Clear();
			lastCommand = null;
		}

		/// <summary>
		/// Opens the previous/next (or first/last) image of the folder in this tab.
		/// </summary>
		private void ViewImage(int direction, bool end)
		{
			if(path == "" || !File.Exists(path))
				return;
			string[] files = null;
			ImageFileService imageFileService = new ImageFileService();
			imageFileService.GetImageFiles(System.IO.Path.GetDirectoryName(path), false, ref files);
			if(files == null || files.Length == 0)
				return;
			// The list is sorted ignoring case, so previous and next follow file name order.
			Array.Sort(files, StringComparer.OrdinalIgnoreCase);
			// The current file is found ignoring case; if it is missing, index is -1.
			int index = Array.FindIndex(files, delegate(string f) { return string.Compare(f, path, true) == 0; });
			int next;
			// With 5 files, Last gives 4 and First gives 0. A step gives index ± 1, so with index
			// -1 Next opens file 0 and Previous is rejected.
			if(end)
				next = (direction < 0) ? 0 : files.Length - 1;
			else
				next = index + direction;
			// The same file, or a step past either end, does nothing.
			if(next < 0 || next >= files.Length || next == index)
				return;
			// Cancel stops the move; otherwise the new file loads into this tab, and LoadImage
			// clears the history.
			if(!SaveImageAsk())
				return;
			LoadImage(files[next]);
		}

		private void UpdateText()
		{
			// Modified pictures get a trailing mark, such as "a.jpg *".
			Text = caption + (modified ? " *" : "");
		}

		/// <summary>
		/// The tool bar wraps its buttons into as many rows as the width of the tab needs.
		/// </summary>
		protected override void OnResize(EventArgs ea)
		{
			base.OnResize(ea);
			// FullHeight covers all wrapped rows; no height is set while the tab has no width.
			if(toolBar != null && Width > 0)
				toolBar.Height = toolBar.FullHeight;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The history is cleared before the picture is disposed, because ClearHistory
				// compares against picture.Bitmap.
				ClearHistory();
				foreach(SelectionTool tool in SelectionTools)
					tool.Dispose();
				if(picture != null)
					picture.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
