/*
 * Hosts a maximized image viewer window that browses a list of files, with toolbar buttons,
 * keyboard shortcuts, mouse and drag-drop all feeding the same navigation and editing methods. The
 * files array and fileIndex form the shared state: Open, Delete and drag-drop replace or shrink
 * the list, the navigation methods move the index, and SetPicture renders whatever they point at.
 * Display goes either to the embedded imageBox or, while fullscreenForm exists, to a slide panel
 * inside a modal fullscreen form. Command keys are routed through ProcessCmdKey into the
 * ViewerCmdKey event, which the constructor wires to ControlOnKeyDown.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AppInfo;
using CommandInterface;
using CommandInterface.Tools;
using WelmeRa.Controls;
using Languages;
using Pictures;

namespace ViewerControls
{
	public sealed class ViewerForm : Form
	{
		private const string TITLE = "ImagingShop Viewer";
		private const string PATH_WEB = "http://www.photo-catalog.example";

		private const string APPLICATION_DEFAULT_LANGUAGE = "en-US";
		private const string APPLICATION_STANDALONE_LANGUAGE = "cs-CZ";
		private const string LANGUAGE_PREFIX = "Viewer_";

		private const int TOOLBAR_BUTTON_SIZE = 24;
		private const string PATH_VIEWERSTRIPE = "ViewerControls.Resources.ViewerStripe.png";
		private const string SEPARATOR = "-";

		private const string MSG_ROTATION = "This operation will be applied to original image and cannot be taken back. Continue?";

		private AppInfo.AppInfo appInfo = new AppInfo.AppInfo();
		private Languages.Language language = new Languages.Language();
		private string viewerIconPath = "";
		private string viewerExecutablePath = "";
		private string directory = "";

		/// <summary>
		/// Setting this resets the index to 0 and lists every file in the folder with no extension
		/// filter, unlike GetImageFiles. It does not call SetPicture, so the display changes only
		/// on the next refresh; an unreadable folder shows the error and sets files to null.
		/// </summary>
		public string CurrentDirectory
		{
			get
			{
				return directory;
			}
			set
			{
				directory = value;
				fileIndex = 0;
				try
				{
					files = Directory.GetFiles(directory);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, TITLE,
						MessageBoxButtons.OK, MessageBoxIcon.Stop);
					files = null;
				}
			}
		}

		private KeyEventHandler viewerCmdKey;
		/// <summary>
		/// The Synchronized attribute makes add and remove lock on the form instance while they
		/// change the delegate.
		/// </summary>
		public event KeyEventHandler ViewerCmdKey
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				viewerCmdKey += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				viewerCmdKey -= value;
			}
		}

		/// <summary>
		/// Passed to AppInfo calls to choose which settings store supplies the language and the
		/// host application path.
		/// </summary>
		private bool globalSettings;
		/// <summary>
		/// Cleared once the user ticks "don't show again" in the rotation warning, and stays
		/// cleared for the life of this form.
		/// </summary>
		private bool ask = true;

		private ToolBarControl toolBar = null;
		private bool standAlone = false;
		private string[] files;
		private int fileIndex;

		private Panel panel = null;
		private ImageBox imageBox = null;

		/// <summary>
		/// Non-null exactly while fullscreen mode is active; SetPicture and ControlOnKeyDown branch
		/// on this and on fullscreenSlidePanel.
		/// </summary>
		private FullscreenForm fullscreenForm = null;
		private SlidePanel fullscreenSlidePanel = null;

		private KeyEventHandler ehControlOnKeyDown;
		private MouseEventHandler ehControlOnMouseDown;
		private MouseEventHandler ehControlOnMouseWheel;

		/// <summary>
		/// Slideshow settings kept between runs: Slideshow copies them into the dialog and reads
		/// them back afterwards.
		/// </summary>
		private int slideshowMinutes = 5;
		private int slideshowSeconds = 0;
		private bool slideshowTiming = true;
		private bool slideshowLoop = false;
		private byte slideshowOrder = 0;
		private double slideshowSingleSeconds = 2.5;

		/// <summary>
		/// Primary constructor.
		/// </summary>
		/// <param name="imageFiles">Names of files to open</param>
		/// <param name="standAlone">True if ViewerForm runs outside of ImagingShop</param>
		public ViewerForm(string[] imageFiles, string viewerIconPath, string viewerExecutablePath, Icon icon, bool standAlone)
		{
			AllowDrop = true;
			Icon = icon;
			Name = "ViewerForm";
			WindowState = FormWindowState.Maximized;
			ResizeRedraw = true;

			this.viewerExecutablePath = viewerExecutablePath;
			this.viewerIconPath = viewerIconPath;
			this.standAlone = standAlone;

			// An empty text leaves only the title in the caption until a picture is loaded.
			SetCaption("");

			// Load toolbar stripe and translate
			Assembly assembly = Assembly.GetAssembly(typeof(ViewerForm));
			// The image stripe is sliced into TOOLBAR_BUTTON_SIZE tiles, one per non-separator
			// command in the order listed below.
			SafeLoader loader = new SafeLoader();
			ImageList imageList = loader.LoadImageList(PATH_VIEWERSTRIPE,
				TOOLBAR_BUTTON_SIZE, assembly);
			loader = null;

			string[] commands =
				{
					"Open image",
					SEPARATOR,
					"Previous image",
					"Next image",
					SEPARATOR,
					"Zoom In",
					"Zoom Out",
					"Original Size",
					SEPARATOR,
					"Rotate clockwise",
					"Rotate counter-clockwise",
					"Delete image",
					"Run slideshow",
					SEPARATOR,
					"Image information",
					"ImagingShop",
					"Help",
					SEPARATOR,
					"Set file associations..."
				};

			// When embedded in the host application, the last two entries (the separator and "Set
			// file associations...") are dropped, so that button never appears.
			int buttonCount = (standAlone) ? commands.Length
				: commands.Length - 2;
			PushButton[] buttons = new PushButton[buttonCount];

			// imageIndex counts only real buttons, so "Previous image" gets 1 and "Zoom In" gets
			// 3; ToolBarButtonClick dispatches on this index, so the command order must stay in
			// line with ViewerToolBar.ImageIndex.
			int imageIndex = 0;
			for (int n = 0; n < buttonCount; n++)
				{
				PushButton button = null;
				if (commands[n].Equals(SEPARATOR))
					button = new PushButton(true);
				else
					{
					button = new PushButton(commands[n]);
					button.ImageIndex = imageIndex++;
					}
				buttons[n] = button;
				}

			// Create toolbar
			toolBar = new ToolBarControl(true, imageList, buttons);
			toolBar.DrawLines = false;
			toolBar.Parent = this;

			// Load language
			globalSettings = appInfo.GetGlobalSettings();
			// Any failure while locating, loading or applying the language file is swallowed,
			// leaving the English button texts in place.
			try
				{
				string languagePath = "";
				string languageName = "";

				if (standAlone)
					{
					languagePath = Application.StartupPath + @"\Languages\";
					languageName = APPLICATION_STANDALONE_LANGUAGE;
					}
				else
					appInfo.GetApplicationLanguage(ref languagePath,
						ref languageName, globalSettings);

				// Standalone, this resolves to the Languages folder under the startup path plus
				// "Viewer_cs-CZ.xml".
				language.Load(languagePath + LANGUAGE_PREFIX + languageName + ".xml");

				foreach (PushButton pb in toolBar.Buttons)
					language.Translate(pb, "ToolBar");
				}
			catch
				{}

			// Create panel with image box
			panel = new Panel();
			// The panel hosts the image box; OnResize positions it below the toolbar.
			panel.BorderStyle = BorderStyle.Fixed3D;
			panel.Parent = this;

			imageBox = new ImageBox();
			imageBox.CurrentTool = new PanTool();
			imageBox.DisableMouseWheel = true;
			imageBox.Dock = DockStyle.Fill;
			imageBox.Parent = panel;
			imageBox.ShowScrollBars = false;
			imageBox.Stretched = true;
			{
				// Example: a toolbar FullWidth of 400 gives 404, so the client area is 404 by
				// 404*3/4 + 24 = 303 + 24 = 327.
				int buttonsWidth = toolBar.FullWidth + 4;
				ClientSize = new Size(buttonsWidth, buttonsWidth * 3/4 + TOOLBAR_BUTTON_SIZE);
				// Size is the outer window size after ClientSize is applied, so the window can
				// never shrink below the full toolbar.
				MinimumSize = Size;

				// Add handlers
				ehControlOnKeyDown = new KeyEventHandler(ControlOnKeyDown);
				ehControlOnMouseDown = new MouseEventHandler(ControlOnMouseDown);
				ehControlOnMouseWheel = new MouseEventHandler(ControlOnMouseWheel);
				// Subscribing here makes ProcessCmdKey consume every command key and hand it to
				// ControlOnKeyDown.
				viewerCmdKey += ehControlOnKeyDown;
				toolBar.ButtonClick += new ToolBarControl.ButtonClickDelegate(ToolBarButtonClick);
				imageBox.StretchChanged += new ImageBox.StretchChangedDelegate(ImageBoxOnStretchChanged);
				AddHandlers(this, imageBox);

				// Open image
				Open(imageFiles);
				// The extra call also clears the display when imageFiles was null or empty and
				// Open returned without drawing.
				SetPicture();
				}
		}

		/// <summary>
		/// A single path opens its whole folder filtered to image extensions and starts at that
		/// file; several paths are used as given, starting at the first. Null or empty input leaves
		/// the current list untouched.
		/// </summary>
		public void Open(string[] files)
		{
			if (files == null || files.Length == 0)
				return;

			if (files.Length == 1)
				{
				try
					{
					directory = Path.GetDirectoryName(files[0]);
					this.files = GetImageFiles(directory);
					Array.Sort(files);
					// A negative result means the file was not found in the filtered list, for
					// example because its extension is not registered, so viewing falls back to
					// the first file.
					fileIndex = Array.BinarySearch(this.files, files[0]);
					if (fileIndex < 0)
						fileIndex = 0;
					SetPicture();
					}
				catch
					{
					// A failure while reading the folder leaves no list, and the next SetPicture
					// clears the display.
					this.files = null;
					}
				}
			else
				{
				this.files = files;
				fileIndex = 0;
				SetPicture();
				}
		}

		/// <summary>
		/// Returns the folder's files, sorted by path, whose lowercased extension appears in
		/// appInfo.ExtensionItems, or null when the folder cannot be read.
		/// </summary>
		public string[] GetImageFiles(string directory)
		{
			ArrayList alResult = new ArrayList();
			string[] retrievedFiles = null;

			try
				{
				retrievedFiles = Directory.GetFiles(directory, "*.*");
				}
			catch
				{
				return null;
				}

			Array.Sort(retrievedFiles);
			ArrayList extensions = new ArrayList();
			foreach (ExtensionItem extension in appInfo.ExtensionItems)
				{
				foreach (string ext in extension.Extensions)
					{
					extensions.Add(ext.ToLower());
					}
				}
			// ArrayList.BinarySearch needs a sorted list; lookups are then logarithmic per file.
			extensions.Sort();

			foreach (string file in retrievedFiles)
				{
				if (extensions.BinarySearch(Path.GetExtension(file).ToLower()) >= 0)
					alResult.Add(file);
				}

			return (string[])alResult.ToArray(typeof(string));
		}

		#region METHODS
		/// <summary>
		/// Returns the first installed GDI+ encoder whose MIME type matches exactly, or null when
		/// none does.
		/// </summary>
		private static ImageCodecInfo GetEncoderInfo(string mimeType)
		{
			ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
			for (int n = 0; n < encoders.Length; n++)
				{
				if (encoders[n].MimeType == mimeType)
					return encoders[n];
				}
			return null;
		}

		/// <summary>
		/// Used for the main form with imageBox and again for the fullscreen form with its slide
		/// panel, so the same keys, clicks and wheel work in both modes.
		/// </summary>
		private void AddHandlers(Control control, Control subControl)
		{
			control.KeyDown += ehControlOnKeyDown;
			subControl.KeyDown += ehControlOnKeyDown;
			subControl.MouseDown += ehControlOnMouseDown;
			control.MouseWheel += ehControlOnMouseWheel;

			MenuItem[] menuItem =
				{
				new MenuItem("Switch Fullscreen",
					new EventHandler(MenuSwitchFullscreen))
				};
			subControl.ContextMenu = new ContextMenu(menuItem);
		}

		/// <summary>
		/// Dispatch uses the image index assigned in the constructor rather than the button text,
		/// so translated captions do not affect it.
		/// </summary>
		private void ToolBarButtonClick(PushButton button)
		{
			switch (button.ImageIndex)
			{
			case (int)ViewerToolBar.ImageIndex.Open:
				Open();
				break;
			case (int)ViewerToolBar.ImageIndex.Previous:
				PreviousPicture();
				break;
			case (int)ViewerToolBar.ImageIndex.Next:
				NextPicture();
				break;
			case (int)ViewerToolBar.ImageIndex.ZoomIn:
				ZoomIn();
				break;
			case (int)ViewerToolBar.ImageIndex.ZoomOut:
				ZoomOut();
				break;
			case (int)ViewerToolBar.ImageIndex.OriginalSize:
				OriginalSize();
				break;
			case (int)ViewerToolBar.ImageIndex.RotateClockwise:
				Rotate(true);
				break;
			case (int)ViewerToolBar.ImageIndex.RotateCounterClockwise:
				Rotate(false);
				break;
			case (int)ViewerToolBar.ImageIndex.Delete:
				Delete();
				break;
			case (int)ViewerToolBar.ImageIndex.Slideshow:
				Slideshow();
				break;
			case (int)ViewerToolBar.ImageIndex.ImageInfo:
				ImageInfo();
				break;
			case (int)ViewerToolBar.ImageIndex.OpenImagingShop:
				OpenImagingShop();
				break;
			case (int)ViewerToolBar.ImageIndex.Help:
				Help();
				break;
			case (int)ViewerToolBar.ImageIndex.Associations:
				Associations();
				break;
			default:
				break;
			}
		}

		private void Open()
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.AddExtension = true;
			ofd.CheckFileExists = true;
			ofd.CheckPathExists = true;
			ofd.DereferenceLinks = true;
			ofd.Filter = "All images|*.bmp;*.dib;*.rle;*.cut;*.dds;*.emf;*.g3;*.gif;*.hdr;*.ico;*.iff;*.lbm;*.jng;*.jpg;*.jpeg;*.jfif;*.jpe;*.koa;*.mng;*.pbm;*.pcd;*.pcx;*.pgm;*.png;*.ppm;*.psd;*.ras;*.sgi;*.tga;*.targa;*.tif;*.tiff;*.wap;*.wbmp;*.wbm;*.wmf;*.xbm;*.xpm|"
				+ "Windows Bitmap (*.bmp)|*.bmp;*.dib;*.rle|"
				+ "Dr. Halo (*.cut)|*.cut|"
				+ "DirectX Surface (*.dds)|*.dds|"
				+ "Enhanced Metafile (*.emf)|*.emf|"
				+ "Raw fax format CCITT G.3 (*.g3)|*.g3|"
				+ "Graphics Interchange Format (*.gif)|*.gif|"
				+ "High Dynamic Range (*.hdr)|*.hdr|"
				+ "Windows Icon (*.ico)|*.ico|"
				+ "IFF Interleaved Bitmap (*.iff)|*.iff;*.lbm|"
				+ "JPEG Network Graphics (*.jng)|*.jng|"
				+ "JPEG - JFIF Compliant (*.jpg)|*.jpg;*.jpeg;*.jfif;*.jpe|"
				+ "C64 Koala Graphics (*.koa)|*.koa|"
				+ "Multiple Network Graphics (*.mng)|*.mng|"
				+ "Portable Bitmap (*.pbm)|*.pbm|"
				+ "Kodak PhotoCD (*.pcd)|*.pcd|"
				+ "Zsoft Paintbrush (*.pcx)|*.pcx|"
				+ "Portable Greymap (*.pgm)|*.pgm|"
				+ "Portable Network Graphics (*.png)|*.png|"
				+ "Portable Pixelmap (*.ppm)|*.ppm|"
				+ "Adobe Photoshop (*.psd)|*.psd|"
				+ "Sun Raster Image (*.ras)|*.ras|"
				+ "Silicon Graphics SGI image format (*.sgi)|*.sgi|"
				+ "Truevision Targa (*.tga)|*.tga;*.targa|"
				+ "Tagged Image File Format (*.tif)|*.tif;*.tiff|"
				+ "Wireless Bitmap (*.wap)|*.wap;*.wbmp;*.wbm|"
				+ "Windows Metafile (*.wmf)|*.wmf|"
				+ "X11 Bitmap Format (*.xbm)|*.xbm|"
				+ "X11 Pixmap Format (*.xpm)|*.xpm|"
				+ "All files (*.*)|*.*";
			// The first entry of the filter list is selected, covering all supported image
			// extensions together.
			ofd.FilterIndex = 0;
			if (files != null && files.Length > 0)
				{
				try
					{
					ofd.InitialDirectory = Path.GetDirectoryName(files[0]);
					}
				catch
					{}
				}
			else
				{
				ofd.InitialDirectory = Directory.GetCurrentDirectory();
				}
			ofd.Multiselect = true;
			ofd.ValidateNames = true;
			if (ofd.ShowDialog() == DialogResult.OK)
				{
				// The process working directory moves to the chosen folder, which the next dialog
				// uses as its start folder when no files are loaded.
				Directory.SetCurrentDirectory(Path.GetDirectoryName(ofd.FileName));
				// A multiple selection is taken as the list itself; a single file goes through
				// Open(string[]) so its whole folder becomes browsable.
				if (ofd.FileNames.Length > 1)
					{
					files = ofd.FileNames;
					fileIndex = 0;
					SetPicture();
					}
				else
					{
					string[] fileNames =
						{
						ofd.FileName
						};
					Open(fileNames);
					}
				}
			ofd.Dispose();
		}

		/// <summary>
		/// Central redraw: clears caption and display when there is no list, otherwise loads
		/// files[fileIndex] into the image box or, in fullscreen, into the slide panel.
		/// </summary>
		private void SetPicture()
		{
			if (files == null || files.Length == 0)
				{
				SetCaption("");
				if (fullscreenSlidePanel == null)
					imageBox.Clear();
				else
					fullscreenSlidePanel.Clear();

				return;
				}

			// With fileIndex 2 of 10 files the caption reads "photo.jpg ( 3 / 10 )" after the
			// title.
			SetCaption(Path.GetFileName(files[fileIndex])
				+ " ( "
				+ Convert.ToString(fileIndex + 1)
				+ " / "
				+ files.Length.ToString()
				+ " )");

			Image picture;
			try
				{
				picture = SafeLoader.LoadImage(files[fileIndex], true);

				if (fullscreenSlidePanel == null)
					imageBox.Bitmap = (Bitmap)picture;
				else
					{
					fullscreenSlidePanel.Clear();
					fullscreenSlidePanel.SetSlide(picture);
					}
				}
			catch
				{
				// A file that fails to load leaves an empty image box while the caption still
				// names it.
				imageBox.Clear();
				}
		}

		private void SetCaption(string text)
		{
			string returnValue = TITLE;
			if (text != "")
				returnValue += " - " + text;
			this.Text = returnValue;
		}

		/// <summary>
		/// Needs at least two files; at the first file it asks whether to wrap to the last, and a
		/// "No" leaves index and display unchanged.
		/// </summary>
		private void PreviousPicture()
		{
			if (files == null || files.Length < 2)
				return;

			if (fileIndex == 0 && files.Length != 1)
				{
				if (MessageBox.Show(language.Translate("Jump to the last file?", this.Name), TITLE,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					fileIndex = files.Length - 1;
				else
					return;
				}
			else
				fileIndex--;
			SetPicture();
		}

		/// <summary>
		/// Mirror of PreviousPicture: at the last file it offers to wrap to the first.
		/// </summary>
		private void NextPicture()
		{
			if (files == null || files.Length < 2)
				return;

			if (fileIndex == files.Length - 1 && files.Length != 1)
				{
				if (MessageBox.Show(language.Translate("Jump to the first file?", this.Name), TITLE,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					fileIndex = 0;
				else
					return;
				}
			else
				fileIndex++;
			SetPicture();
		}

		private void ZoomIn()
		{
			if (imageBox.Picture == null)
				return;

			imageBox.ZoomIn();

			// Scroll bars appear once the zoom leaves the fitted view; ImageBoxOnStretchChanged
			// hides them again when stretching returns.
			imageBox.ShowScrollBars = true;
		}

		private void ZoomOut()
		{
			if (imageBox.Picture == null)
				return;

			imageBox.ZoomOut();

			imageBox.ShowScrollBars = true;
		}

		private void OriginalSize()
		{
			if (imageBox.Picture == null)
				return;

			imageBox.ChangeZoom(0);

			imageBox.ShowScrollBars = true;
		}

		private void Rotate(bool clockwise)
		{
			if (files == null || files.Length == 0)
				return;

			// Without the prompt the answer defaults to Yes, so rotation then proceeds silently.
			DialogResult dr = DialogResult.Yes;
			if (ask)
				{
				// Warning dialog box:
				MsgDialog msgdlg = new MsgDialog(language.Translate(MSG_ROTATION, this.Name),
					true, language);
				dr = msgdlg.ShowDialog();
				if (msgdlg.DontShowAgain)
					ask = false;
				msgdlg.Dispose();
				}

			if (dr != DialogResult.Yes)
				return;

			// The displayed bitmap is dropped before the file on disk is rewritten.
			imageBox.Clear();

			// Source and destination are the same path, so the current file is rotated in place.
			string[] sourceFileNames =
				{
				files[fileIndex]
				}; 
			string[] destinationFileNames =
				{
				files[fileIndex]
				};
			LosslessRewriterData data = new LosslessRewriterData(sourceFileNames, destinationFileNames, clockwise);
			LosslessRewriter losslessRewriter = new LosslessRewriter();
			losslessRewriter.Start(data);

			// A non-empty message from the rewriter is shown to the user; SetPicture then reloads
			// the rewritten file either way.
			if (!data.message.Equals(string.Empty))
				MessageBox.Show(data.message, this.Name,
					MessageBoxButtons.OK, MessageBoxIcon.Information);

			SetPicture();
		}

		private void Delete()
		{
			if (files == null || files.Length == 0)
				return;

			string fileName = files[fileIndex];

			try
				{
				if (!File.Exists(fileName))
					{
					MessageBox.Show(language.Translate("File does not exist.", this.Name), TITLE,
						MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
					}

				// The deletion goes through the shell; the list is changed only if the file is
				// really gone afterwards, so a cancelled or failed delete keeps it.
				ShellFileDelete sfo = new ShellFileDelete(this.Handle, new string[]{fileName});
				sfo.DoOperation();

				if (!File.Exists(fileName))
					{
					if (files.Length > 1)
						{
						// Copies every entry except the deleted one: with 4 files and fileIndex 1,
						// entries 0, 2 and 3 remain and index 1 now shows the former third file.
						string[] newFiles = new string[files.Length - 1];
						for (int n = 0; n < newFiles.Length; n++)
							{
							if (n < fileIndex)
								newFiles[n] = files[n];
							else
								newFiles[n] = files[n + 1];
							}

						// Deleting the last entry, e.g. index 3 of 4, would leave the index one
						// past the end, so it steps back to 2.
						if (fileIndex == newFiles.Length)
							fileIndex--;

						files = newFiles;
						}
					else
						{
						files = null;
						fileIndex = 0;
						}
					}
				}
			catch (Exception e)
				{
				MessageBox.Show(e.Message, TITLE,
					MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}

			SetPicture();
		}

		private void Slideshow()
		{
			if (files == null || files.Length == 0)
				return;

			// Fullscreen is left first so the slideshow dialog is not opened behind the modal
			// fullscreen form.
			if (fullscreenForm != null)
				SwitchFullscreen();

			ArrayList alFiles = new ArrayList();
			foreach (string file in files)
				alFiles.Add(file);

			SlideshowDialog slideshow = new SlideshowDialog(this.Icon, alFiles, language);
			slideshow.Minutes = slideshowMinutes;
			slideshow.Seconds = slideshowSeconds;
			slideshow.Timing = slideshowTiming;
			slideshow.Loop = slideshowLoop;
			slideshow.Order = slideshowOrder;
			slideshow.SingleSeconds = slideshowSingleSeconds;
			slideshow.ShowDialog();
			slideshowMinutes = slideshow.Minutes;
			slideshowSeconds = slideshow.Seconds;
			slideshowTiming = slideshow.Timing;
			slideshowLoop = slideshow.Loop;
			slideshowOrder = slideshow.Order;
			slideshowSingleSeconds = slideshow.SingleSeconds;
			slideshow.Dispose();
		}

		private void ImageInfo()
		{
			if (files == null || files.Length == 0)
				return;

			ImageInfoDialog imageInfo = new ImageInfoDialog(files[fileIndex], language);
			imageInfo.ShowDialog();
			imageInfo.Dispose();
		}

		/// <summary>
		/// Without an installed host application or without an open file, it opens the web page
		/// instead. Otherwise it asks whether to keep this window: Cancel aborts, Yes launches and
		/// stays, No launches and closes the viewer.
		/// </summary>
		private void OpenImagingShop()
		{
			AppInfo.AppInfo appInfo = new AppInfo.AppInfo();
			string imagingShopPath = appInfo.GetApplicationPath(globalSettings);
			appInfo = null;

			try
				{
				if (imagingShopPath == null || imagingShopPath == "" ||
					!File.Exists(imagingShopPath) || files == null ||
					files.Length == 0)
					{
					Process.Start(PATH_WEB);
					return;
					}
				}
			catch
				{
				// Mono's shell execute hands no URL to the desktop; xdg-open does.
				try
					{
					Process.Start("xdg-open", PATH_WEB);
					}
				catch
					{
					}
				return;
				}

			DialogResult result = MessageBox.Show(language.Translate("Keep this window open?", this.Name),
				TITLE, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (result == DialogResult.Cancel)
				return;

			try
				{
				// The path is quoted so a file name with spaces arrives as one argument.
				Process.Start(imagingShopPath, "\"" + files[fileIndex] + "\"");
				}
			catch (Exception e)
				{
				MessageBox.Show(e.Message, TITLE,
					MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
				}

			// The viewer closes only after a successful launch when the answer was No.
			if (result != DialogResult.Yes)
				this.Close();
		}

		private void Help()
		{
			HelpDialog helpDialog = new HelpDialog(language);
			helpDialog.ShowDialog();
			helpDialog.Dispose();
		}

		private void Associations()
		{
			AssociationsDialog associations = new AssociationsDialog(viewerIconPath, viewerExecutablePath, language);
			associations.ShowDialog();
			associations.Dispose();
		}
		#endregion

		#region HANDLERS
		/// <summary>
		/// Keys arrive here both from ProcessCmdKey, with modifiers included in the key data, and
		/// from KeyDown on the controls registered in AddHandlers.
		/// </summary>
		private void ControlOnKeyDown(object obj, KeyEventArgs kea)
		{
			if (kea.KeyCode == Keys.Left || kea.KeyCode == Keys.Up
				|| kea.KeyCode == Keys.PageUp || kea.KeyCode == Keys.Back)
				{
				PreviousPicture();
				}
			else if (kea.KeyCode == Keys.Right || kea.KeyCode == Keys.Down
				|| kea.KeyCode == Keys.Next || kea.KeyCode == Keys.Space)
				{
				NextPicture();
				}
			else if (kea.KeyCode == Keys.Add)
				{
				ZoomIn();
				}
			else if (kea.KeyCode == Keys.Subtract)
				{
				ZoomOut();
				}
			else if (kea.KeyCode == Keys.NumPad1)
				{
				OriginalSize();
				}
			else if (kea.KeyCode == Keys.Home)
				{
				// Home needs no null check because SetPicture clears the display when there is no
				// list.
				fileIndex = 0;
				SetPicture();
				}
			else if (kea.KeyCode == Keys.End)
				{
				if (files != null)
					{
					fileIndex = files.Length - 1;
					SetPicture();
					}
				}
			else if (kea.KeyCode == Keys.I)
				{
				ImageInfo();
				}
			else if (kea.KeyCode == Keys.O)
				{
				Open();
				}
			else if (kea.KeyCode == Keys.R)
				{
				Rotate(true);
				}
			else if (kea.KeyCode == Keys.Delete)
				{
				Delete();
				}
			else if (kea.KeyCode == Keys.S)
				{
				Slideshow();
				}
			else if (kea.KeyCode == Keys.F1)
				{
				Help();
				}
			else if (kea.KeyCode == Keys.Escape)
				{
				// Escape first leaves fullscreen; only in the normal window does it close the
				// form.
				if (fullscreenForm != null)
					SwitchFullscreen();
				else
					Close();
				}
			else if (kea.KeyCode == Keys.Return || (fullscreenForm != null &&
				(kea.Modifiers == Keys.Control
				|| kea.Modifiers == Keys.Shift || kea.Modifiers == Keys.Alt)))
				{
				SwitchFullscreen();
				}
		}

		private void ControlOnMouseDown(object obj, MouseEventArgs mea)
		{
			// A left click advances; other buttons are passed on to the form's own OnMouseDown.
			if (mea.Button == MouseButtons.Left)
				NextPicture();
			else
				base.OnMouseDown(mea);
		}

		private void ControlOnMouseWheel(object obj, MouseEventArgs mea)
		{
			// Scrolling down (negative delta) moves forward, scrolling up moves back; a zero delta
			// does nothing.
			if (mea.Delta < 0)
				NextPicture();
			else if (mea.Delta > 0)
				PreviousPicture();
		}

		/// <summary>
		/// Scroll bars are hidden whenever the image is stretched to fit, since nothing is then
		/// left to scroll.
		/// </summary>
		private void ImageBoxOnStretchChanged(object obj, StretchChangeReason reason)
		{
			if (imageBox.Stretched)
				imageBox.ShowScrollBars = false;
		}

		private void MenuSwitchFullscreen(object obj, EventArgs ea)
		{
			SwitchFullscreen();
		}
		#endregion

		#region TOOLS

		/// <summary>
		/// Entering fullscreen builds the form and slide panel and blocks in ShowDialog until the
		/// form is closed. Leaving copies any picture changed while fullscreen back into imageBox,
		/// then disposes the panel and form and nulls both fields so SetPicture targets imageBox
		/// again.
		/// </summary>
		private void SwitchFullscreen()
		{
			if (fullscreenForm == null)
				{
				fullscreenForm = new FullscreenForm(false);
				// Owner ties the fullscreen form to this window, so it stays in front of it and is
				// closed along with it.
				fullscreenForm.Owner = this;

				fullscreenSlidePanel = new SlidePanel(false, language);
				fullscreenSlidePanel.Dock = DockStyle.Fill;
				fullscreenSlidePanel.Parent = fullscreenForm;

				AddHandlers(fullscreenForm, fullscreenSlidePanel);

				fullscreenSlidePanel.SetSlide(imageBox.Bitmap);
				fullscreenForm.ShowDialog();
				}
			else
				{
				if (imageBox.Bitmap != fullscreenSlidePanel.Image)
					imageBox.Bitmap = (Bitmap)fullscreenSlidePanel.Image;

				fullscreenSlidePanel.Dispose();
				fullscreenSlidePanel = null;

				// When this runs from a handler inside the fullscreen form, Close ends its modal
				// loop and the ShowDialog call above returns.
				fullscreenForm.Close();
				fullscreenForm.Dispose();
				fullscreenForm = null;
				}
		}
		#endregion

		#region OVERRIDED METHODS
		/// <summary>
		/// While any ViewerCmdKey handler is attached, every command key is reported to it and
		/// marked handled, so base processing and controls never see it.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			KeyEventHandler eh = this.viewerCmdKey;
			if (eh != null)
				{
				eh(this, new KeyEventArgs(keyData));
				return true;
				}
			return base.ProcessCmdKey (ref msg, keyData);
		}

		protected override void OnDragDrop(DragEventArgs dea)
		{
			if (dea.Data.GetDataPresent(DataFormats.FileDrop))
				{
				// Dropped files replace the list as delivered, unfiltered and unsorted, starting
				// at the first.
				string[] dropFiles = (string[])dea.Data.GetData(DataFormats.FileDrop);
				files = dropFiles;
				fileIndex = 0;
				SetPicture();
				}
			else
				MessageBox.Show(language.Translate("Unsupported format.", this.Name),
					TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		protected override void OnDragOver(DragEventArgs dea)
		{
			// Bitmap and metafile data are accepted while dragging, but OnDragDrop answers
			// anything other than a file drop with a message.
			if (dea.Data.GetDataPresent(DataFormats.FileDrop)
					|| dea.Data.GetDataPresent(typeof(Metafile))
					|| dea.Data.GetDataPresent(typeof(Bitmap)))
				{
				dea.Effect = DragDropEffects.Move;
				}
		}

		protected override void OnResize(EventArgs ea)
		{
			base.OnResize(ea);

			// The toolbar takes the top FullHeight pixels at full width and the panel fills the
			// remaining height.
			int topSpace = 0;
			int workingAreaHeight = ClientSize.Height;

			// The null checks let this run before the constructor has created the toolbar and
			// panel.
			if (toolBar  != null)
				{
				toolBar.Width = ClientSize.Width;
				topSpace += toolBar.FullHeight;

				workingAreaHeight -= topSpace;
				toolBar.Height = topSpace;
				}
			if (panel  != null)
				{
				panel.Location = new Point(0, topSpace);
				panel.Size = new Size(ClientSize.Width, workingAreaHeight);
				}
		}
		#endregion
	}
}
