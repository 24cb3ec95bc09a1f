/*
 * Builds the main window from a tab control of images, a status bar, eight menus and a toolbar
 * made from the menu items. The toolbar layout, the bars' visibility and the window bounds are
 * restored from settings and saved again on close. Menu events go to the tab control, to other
 * menus (script load, save and clear go to the View menu) or to the form's handlers for script
 * recording. The recording flag changes the caption and lets finished single commands join the
 * script. While the form's job runs, the menus, toolbar and tabs are disabled and Escape stops the
 * job; when it finishes, the form detaches it and re-enables them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;
using WelmeRa;
using WelmeRa.Components;
using WelmeRa.Controls;
using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Dialogs;
using ImagingShop.Services;
using ImagingShop.Wizards;
using ImagingShop.Wizards.Settings;
using ViewerControls;

namespace ImagingShop.Forms
{
	public sealed class MainForm : ProgressProvider, IImagingMainForm, IFilterScriptProvider
	{
		#region Fields

		public const int			OFFSET_TOOLFORM_LEFT = 44;										// Image Offset
		public const int			OFFSET_TOOLFORM_TOP = 112;										// Image Offset

		private const string		DEFAULT_DEMO_MESSAGE = "Not available in DEMO.";				// Default Text

		private const int			MINIMUM_WIDTH = 656;											// Form Size
		private const int			MINIMUM_HEIGHT = 336;											// Form Size
		private const int			DEFAULT_CLIENT_WIDTH = 800;										// Form Size
		private const int			DEFAULT_CLIENT_HEIGHT = 600;									// Form Size

		private const string		FILE_SMALL_IMAGELIST = "MenuStripe.Small.png";					// File
		private const string		FILE_SMALL_IMAGELIST_DISABLED = "MenuStripe.Small.Disabled.png";
		private const string		FILE_LARGE_IMAGELIST = "MenuStripe.Large.png";
		private const string		FILE_LARGE_IMAGELIST_DISABLED = "MenuStripe.Large.Disabled.png";

		private const string		MSG_STOP_RECORDING = "Stop recording script?";					// Messages

		/// <summary>
		/// Static, so other classes read the translated demo text through DemoMessage; Translate
		/// refreshes it.
		/// </summary>
		private static string		demoMessage						= "";							// Text

		private MenuFile			menuFile						= null;							// Menu
		private MenuEdit			menuEdit						= null;							// Menu
		private MenuView			menuView						= null;							// Menu
		private MenuImage			menuImage						= null;							// Menu
		private MenuFilter			menuFilter						= null;							// Menu
		private MenuScript			menuScript						= null;							// Menu
		private MenuOptions			menuOptions						= null;							// Menu
		private MenuHelp			menuHelp						= null;							// Menu

		private ToolBarControl		toolBar							= null;							// Controls
		private ImagingTabControl	tabControl						= null;
		private ImagingStatusBar	statusBar						= null;

		/// <summary>
		/// True while a script is recording. It adds a caption suffix, lets
		/// MenuImageOnCommandFinished record commands, and makes StopRecording ask before the form
		/// closes.
		/// </summary>
		private bool				scriptRecording					= false;						// Status

		#endregion

		#region Properties

		public static string DemoMessage
		{
			get { return demoMessage; }
		}
	
		public string[] ScriptCategories
		{
			get { return menuScript.ScriptCategories; }
		}

		public IconMenuItem[] FilterMenuItems
		{
			get
			{
				// Collects, in menu order, only the top-level Filter menu entries whose IsParent
				// is true.
				System.Collections.ArrayList	parentMenuItems = new System.Collections.ArrayList();
			
				foreach (IconMenuItem cmi in menuFilter.MenuItem.MenuItems)
				{
					if (cmi.IsParent)
					{
						parentMenuItems.Add(cmi);
					}
				}

				return (IconMenuItem[])parentMenuItems.ToArray(typeof(IconMenuItem));
			}
		}

		public Menu.MenuItemCollection ScriptMenuItems
		{
			get { return menuScript.ScriptMenuItems; }
		}

		#endregion

		#region Constructor

		public MainForm(bool enableSplash)
		{
			// Form
			this.Cursor = Cursors.Default;
			// Loaded from the resource named "App.ico" found next to the MainClass type.
			this.Icon = new Icon(typeof(MainClass), "App.ico");
			this.KeyPreview = true;
			this.MinimumSize = new Size(MINIMUM_WIDTH, MINIMUM_HEIGHT);
			this.Name = "MainForm";

			// Work
			Cursor.Current = Cursors.AppStarting;

			// SplashScreen
			SplashScreen	splash = null;

			// The splash appears only when the caller allows it and the ShowSplash setting is on.
			if (enableSplash && MainClass.CommonSettings.ShowSplash)
			{
				splash = new SplashScreen();
				splash.FadeIn();
			}

			// Controls
			tabControl = new ImagingTabControl(this, this);
			tabControl.Parent = this;
			// Renewal stays suspended until the constructor's last step, after Initialize.
			tabControl.SuspendRenew();

			statusBar = new ImagingStatusBar();
			statusBar.Parent = this;
			statusBar.Visible = (bool)MainClass.Settings.GetItemValue(Name, "StatusBarAvailable", typeof(bool), true);

			// Load ImageList
			SafeLoader	SafeLoader = new SafeLoader();

			ImageList	menuImageListSmall = SafeLoader.LoadImageList(Application.StartupPath + @"\Data\" + FILE_SMALL_IMAGELIST, 16);
			ImageList	menuImageListSmallDisabled = SafeLoader.LoadImageList(Application.StartupPath + @"\Data\" + FILE_SMALL_IMAGELIST_DISABLED, 16);
			ImageList	menuImageListLarge = SafeLoader.LoadImageList(Application.StartupPath + @"\Data\" + FILE_LARGE_IMAGELIST, 24);
			ImageList	menuImageListLargeDisabled = SafeLoader.LoadImageList(Application.StartupPath + @"\Data\" + FILE_LARGE_IMAGELIST_DISABLED, 24);

			SafeLoader = null;

			// Menu
			bool[]	ButtonStateDefault;

			// One flag per value of the MenuItems enum, all false. This one array is passed to
			// every menu and serves as the toolbar default.
			ButtonStateDefault = new bool[System.Enum.GetValues(typeof(MenuItems)).Length];

			for (int i = 0; i < ButtonStateDefault.Length; i++)
			{
				ButtonStateDefault[i] = false;
			}

			menuFile = new MenuFile(ButtonStateDefault, tabControl, this);
			menuEdit = new MenuEdit(ButtonStateDefault, tabControl, this);
			menuView = new MenuView(ButtonStateDefault, tabControl, this, this, menuImageListSmall);
			menuImage = new MenuImage(ButtonStateDefault, tabControl);
			menuFilter = new MenuFilter(ButtonStateDefault, tabControl);
			menuScript = new MenuScript(ButtonStateDefault, tabControl);
			// Reading Handle here makes WinForms create the window handle inside the constructor.
			menuOptions = new MenuOptions(ButtonStateDefault, tabControl.ThumbnailControl, Handle, this);
			menuHelp = new MenuHelp(ButtonStateDefault);
				
			// Button states saved by an earlier run, or ButtonStateDefault if none were saved.
			bool[]		buttonState = (bool[])MainClass.Settings.GetItemValue(Name, "MenuItems", typeof(bool[]), ButtonStateDefault);

			MenuItem[]	menuItemsAll =
			{
				menuFile.MenuItem,
				menuEdit.MenuItem,
				menuView.MenuItem,
				menuImage.MenuItem,
				menuFilter.MenuItem,
				menuScript.MenuItem,
				menuOptions.MenuItem,
				menuHelp.MenuItem
			};

			// The order of menuItemsAll sets the order of the menu bar.
			Menu							= new MainMenu(menuItemsAll);
						
			EventHandler ehMenuSelect		= new EventHandler(MenuOnSelect);

			// Walks every level of the menu and hooks the help-text handler to items whose
			// HelpText is non-empty.
			CreateMenuHelp(Menu.MenuItems, ehMenuSelect);

			// Toolbar
			bool						toolBarLarge = (bool)MainClass.Settings.GetItemValue(Name, "ToolBarLarge", typeof(bool), false);

			// Built from Menu.MenuItems, so the menu must exist first. The last argument is false
			// in SafeMode.
			toolBar = new ToolBarControl(toolBarLarge, Menu.MenuItems,
											menuImageListSmall,	menuImageListSmallDisabled,
											menuImageListLarge, menuImageListLargeDisabled,
											!MainClass.SafeMode);

			// A saved array whose length doesn't match the enum count is discarded. For example,
			// 40 saved flags against 42 enum values gives the all-false default.
			if (buttonState.Length == ButtonStateDefault.Length)
			{
				toolBar.ButtonState = buttonState;
			}
			else
			{
				toolBar.ButtonState = ButtonStateDefault;
			}

			toolBar.Parent = this;
			toolBar.Visible = (bool)MainClass.Settings.GetItemValue(Name, "ToolBarAvailable", typeof(bool), true);

			menuView.ToolBar = toolBar;
			menuView.StatusBar = statusBar;
			menuOptions.ToolBar = toolBar;
			menuOptions.DefaultButtonState = ButtonStateDefault;
			menuOptions.Buttons = toolBar.Buttons;

			// Runs only after the toolbar and the tab control exist, because Translate touches
			// both.
			Translate();
			UpdateCaption();

			// Work Position Size
			if ((bool)MainClass.Settings.GetItemValue(Name, "Maximized", typeof(bool), true))
			{
				// Sets a normal size and centred position for when the window is later restored
				// from maximized.
				ClientSize = new Size(DEFAULT_CLIENT_WIDTH, DEFAULT_CLIENT_HEIGHT);
				StartPosition = FormStartPosition.CenterScreen;
				WindowState = FormWindowState.Maximized;
			}
			else
			{
				int		x;
				int		y;
				int		cx;
				int		cy;
				int		mx;
				int		my;

				StartPosition = FormStartPosition.Manual;
				WindowState = FormWindowState.Normal;

				// A default of -1 fails the checks below, so a missing setting falls back to the
				// default bounds.
				x  = (int)MainClass.Settings.GetItemValue(Name, "ClientX",      typeof(int), -1);
				y  = (int)MainClass.Settings.GetItemValue(Name, "ClientY",      typeof(int), -1);
				cx = (int)MainClass.Settings.GetItemValue(Name, "ClientWidth",  typeof(int), -1);
				cy = (int)MainClass.Settings.GetItemValue(Name, "ClientHeight", typeof(int), -1);
			
				mx = SystemInformation.PrimaryMonitorMaximizedWindowSize.Width;
				my = SystemInformation.PrimaryMonitorMaximizedWindowSize.Height;

				if ((x  < 0)                || 
					(y  < 0)			    ||
					(x >= mx)				||
					(y >= my)				||
					(cx < MINIMUM_WIDTH)	||
					(cy < MINIMUM_HEIGHT)   ||
					(cx > mx)				||
					(cy > my))
				{
					// With a 1920x1040 maximized area, a saved x of 2000 fails x >= mx and gives
					// bounds (4, 4, 1904, 1024).
					DesktopBounds = new Rectangle(4, 4, mx - 16, my - 16);
				}
				else
				{
					DesktopBounds = new Rectangle(x, y, cx, cy);
				}
			}
				
			// Events
			menuFile.Delete += new EventHandler(MenuFileOnDelete);
			menuView.StartRecording += new EventHandler(MenuOnStartRecording);
			menuView.StopRecording += new EventHandler(MenuOnStopRecording);
			menuView.ScriptSaved += new EventHandler(MenuViewOnScriptSaved);
			// Zoom commands go straight to the tab control.
			menuView.ZoomIn += new EventHandler(tabControl.ZoomIn);
			menuView.ZoomOut += new EventHandler(tabControl.ZoomOut);
			menuView.ZoomCustom += new EventHandler(tabControl.ZoomCustom);
			menuView.ZoomStretch += new EventHandler(tabControl.StretchImage);
			menuView.ZoomOriginal += new EventHandler(tabControl.OriginalSize);

			menuScript.StartRecording += new EventHandler(MenuOnStartRecording);
			menuScript.StopRecording += new EventHandler(MenuOnStopRecording);
			// The Script menu raises these events, but loading, saving and clearing the script are
			// done by the View menu.
			menuScript.LoadScript += new EventHandler(menuView.LoadScript);
			menuScript.SaveScript += new EventHandler(menuView.SaveScript);
			menuScript.ClearScript += new EventHandler(menuView.ClearScript);
			
			menuImage.CommandFinished += new ImagingTabControl.CommandFinishedDelegate(MenuImageOnCommandFinished);

			menuOptions.UpdateTranslation += new EventHandler(MenuOptionsUpdateTranslation);
			menuOptions.UpdateButtons += new EventHandler(MenuOptionsOnUpdateButtons);

			tabControl.ShowProgress += new ShowProgressEventHandler(TabControlOnShowProgress);
			tabControl.WantBatch += new ImagingTabControl.WantBatchDelegate(TabControlOnWantBatch);
			tabControl.UpdateView += new EventHandler(UpdateView);

			EventHandler ehControlOnVisibleChanged = new EventHandler(ControlOnVisibleChanged);

			toolBar.VisibleChanged += ehControlOnVisibleChanged;
			statusBar.VisibleChanged += ehControlOnVisibleChanged;

			if (splash != null)
			{
				// The splash is closed before the settings wizard can open.
				splash.FadeOut();
				splash.Dispose();
			}

			// Update Menu
			UpdateView(this, EventArgs.Empty);

			if (MainClass.CommonSettings.ShowWizard)
			{
				RunSettingsWizard(this, EventArgs.Empty);
			}

			// The tabs are initialized only after the menus are refreshed and any wizard has
			// closed.
			tabControl.Initialize();
			tabControl.EnableRenew();
		}

		#endregion

		#region Public Methods

		public void RunSettingsWizard(object obj, EventArgs ea)
		{
			UserControl		page1 = new SettingsPage1_Welcome();
			WizardSheet		settingsWizard = new WizardSheet("Settings Wizard", page1);

			settingsWizard.ShowDialog();
			settingsWizard.Dispose();
		}

		public void RunParams(string[] args)
		{
			if (args == null || args.Length == 0)
			{
				return;
			}

			// "-import" ignores the other arguments. "-show" needs exactly one further argument
			// and strips its quotes. Any other first argument makes the whole array, that argument
			// included, a list of images to open.
			if (args[0] == "-import")
			{
				menuFile.DoImport();
			}
			else if (args[0] == "-show")
			{
				if (args.Length != 2)
				{
					return;
				}

				menuFile.SetCurrentDirectory(args[1].Replace("\"", ""));
			}
			else
			{
				menuFile.OpenImages(args);
			}		
		}

		public bool StopRecording()
		{
			if (!scriptRecording)
			{
				return true;
			}

			// Returns true straight away when nothing is recording. Otherwise recording goes on
			// unless the user answers Yes, and the result is true only if recording stopped.
			DialogResult	drConfirmation = MainClass.Msg.Show(this, MSG_STOP_RECORDING, MsgType.YesNoQuestion, Name);

			scriptRecording = !drConfirmation.Equals(DialogResult.Yes);
			UpdateView(this, EventArgs.Empty);

			return !scriptRecording;
		}

		#endregion

		#region Private Methods

		private void TabControlOnShowProgress(object obj, ShowProgressEventArgs spea)
		{
			if (InvokeRequired)
			{
				ShowProgressEventHandler d = new ShowProgressEventHandler(TabControlOnShowProgress);
				// BeginInvoke doesn't wait, unlike JobOnShowProgress, which blocks through Invoke.
				BeginInvoke(d, new object[] {obj, spea});
			}
			else
			{
				statusBar.Percentage = spea.Percentage;
				statusBar.TextMessage = spea.Message;
				statusBar.TextInfo = spea.Info;
				statusBar.TextPos = spea.Pos;
			}
		}

		private void TabControlOnWantBatch(BatchType batchType)
		{
			// Hands the batch back to the tab control with this form as the first argument.
			tabControl.DoBatch(this, batchType);
		}

		private void UpdateView(object obj, EventArgs ea)
		{
			// Only five menus are refreshed here; the Filter, Options and Help menus are not.
			menuFile.UpdateView();
			menuEdit.UpdateView();
			menuView.UpdateView();
			menuImage.UpdateView();
			menuScript.UpdateView();

			UpdateCaption();
		}

		private void Translate()
		{
			demoMessage = MainClass.Language.Translate(DEFAULT_DEMO_MESSAGE, Name);

			UpdateCaption();
			TranslateMenu(Menu.MenuItems);

			// The toolbar may have no buttons.
			if (toolBar.Buttons != null)
			{
				foreach (PushButton pb in toolBar.Buttons)
				{
					pb.Text = MainClass.Language.Translate(pb.Text, Name);
				}
			}

			tabControl.Translate();
			menuView.Translate();
		}

		private void UpdateCaption()
		{
			string	text = "ImagingShop";

			if (MainClass.Trial)
			{
				text += " - " + MainClass.Language.Translate("Trial Version", Name);
			}

			if (scriptRecording)
			{
				text += " - " + MainClass.Language.Translate("Recording Script", Name);
			}

			Text = text;
		}

		private void TranslateMenu(Menu.MenuItemCollection menuItems)
		{
			foreach (IconMenuItem cmi in menuItems)
			{
				// The children of non-translatable items are still visited.
				if (cmi.Translatable)
				{
					cmi.Text = MainClass.Language.Translate(cmi.Text, Name);
					cmi.HelpText = MainClass.Language.Translate(cmi.HelpText, Name);
				}

				if (cmi.MenuItems.Count > 0)
				{
					TranslateMenu(cmi.MenuItems);
				}
			}
		}

		private void CreateMenuHelp(Menu.MenuItemCollection menuItems,
									EventHandler ehMenuSelect)
		{
			foreach (IconMenuItem cmi in menuItems)
			{
				if (cmi.HelpText != "")
				{
					cmi.Select += ehMenuSelect;
				}

				if (cmi.MenuItems.Count > 0)
				{
					CreateMenuHelp(cmi.MenuItems, ehMenuSelect);
				}
			}
		}

		private void MenuOnSelect(object obj, EventArgs ea)
		{
			// While the item is selected its THelpText shows in the status bar; OnMenuStart and
			// OnMenuComplete clear it.
			statusBar.TextMessage = ((IconMenuItem)obj).THelpText;
		}

		private void MenuFileOnDelete(object obj, EventArgs ea)
		{
			tabControl.DoDelete();
		}

		private void MenuOnStartRecording(object obj, EventArgs ea)
		{
			scriptRecording = true;
			UpdateView(obj, ea);
		}

		private void MenuOnStopRecording(object obj, EventArgs ea)
		{
			scriptRecording = false;
			UpdateView(obj, ea);
		}

		private void MenuViewOnScriptSaved(object obj, EventArgs ea)
		{
			menuScript.CreateScriptMenu();
		}

		private void MenuImageOnCommandFinished(ImageCommand cmdImage)
		{
			// Commands are recorded only while recording is on, and only if they are an
			// ImageCommandSingle.
			if (!scriptRecording || !(cmdImage is ImageCommandSingle))
			{
				return;
			}

			menuView.AddCommand((ImageCommandSingle)cmdImage);
		}

		private void MenuOptionsUpdateTranslation(object obj, EventArgs ea)
		{
			Translate();
			// The filter menu is rebuilt after the texts are translated.
			menuFilter.CreateFilterMenu();
		}

		private void MenuOptionsOnUpdateButtons(object obj, EventArgs ea)
		{
			// A change of buttons can change the toolbar's height, so the layout is redone.
			toolBar.PerformResize();
			OnResize(ea);
		}
	
		private void StatusInfoProviderOnStatusChanged(string message, int percentage)
		{
		}

		private void ControlOnVisibleChanged(object obj, EventArgs ea)
		{
			// Showing or hiding a bar changes how much height the tabs get.
			OnResize(ea);
		}

		private delegate void EnableControlsDelegate();

		/// <summary>
		/// Undoes JobOnStarted, and uses BeginInvoke when it is called off the UI thread.
		/// </summary>
		private void EnableControls()
		{
			if (InvokeRequired)
			{
				EnableControlsDelegate	ecd = new EnableControlsDelegate(EnableControls);
				BeginInvoke(ecd);
			}
			else
			{
				for (int i = 0; i < Menu.MenuItems.Count; i++)
				{
					Menu.MenuItems[i].Enabled = true;
				}

				toolBar.Enabled = true;
				tabControl.Enabled = true;
			}
		}

		#endregion

		#region Protected Override Methods

		protected override void JobOnShowProgress(object obj, ShowProgressEventArgs spea)
		{
			if (IsHandleDestroyed)
			{
				return;
			}

			if (InvokeRequired)
			{
				ShowProgressEventHandler d = new ShowProgressEventHandler(JobOnShowProgress);
				Invoke(d, new object[] {obj, spea});
			}
			else
			{
				// BeginUpdate and EndUpdate group the three field changes into one update of the
				// bar.
				statusBar.BeginUpdate();

				statusBar.TextMessage = spea.Message;
				statusBar.Percentage = spea.Percentage;
				// For example, 42 shows as "42 %".
				statusBar.TextPos = spea.Percentage.ToString() + " %";

				statusBar.EndUpdate();
			}
		}

		protected override void JobOnStarted(object obj, EventArgs ea)
		{
			for (int i = 0; i < Menu.MenuItems.Count; i++)
			{
				Menu.MenuItems[i].Enabled = false;
			}

			toolBar.Enabled = false;
			tabControl.Enabled = false;

			statusBar.TextInfo = MainClass.Language.Translate("Press ESC to cancel", Name);

			// Moves focus to the form, whose OnKeyDown stops the job on Escape.
			Focus();
		}

		protected override void JobOnFinished(object obj, ShowProgressEventArgs spea)
		{
			statusBar.Clear();

			// Detached before re-enabling, so CurrentJob is null and Escape no longer tries to
			// stop a job.
			DetachJob();
			EnableControls();
		}

		protected override void OnMenuStart(EventArgs ea)
		{
			statusBar.Clear();
		}

		protected override void OnMenuComplete(EventArgs ea)
		{
			statusBar.Clear();
		}

		protected override void OnKeyDown(KeyEventArgs kea)
		{
			// Escape is taken only while a job is attached; other keys, and Escape without a job,
			// go to the tab control.
			if (kea.KeyCode == Keys.Escape && CurrentJob != null)
			{
				CurrentJob.Stop();
				kea.Handled = true;
			}

			if (!kea.Handled)
			{
				tabControl.PerformKeyDown(kea);
			}

			base.OnKeyDown(kea);
		}

		protected override void OnResize(EventArgs ea)
		{
			base.OnResize(ea);

			int		height = 0;
			int		clientHeight = ClientSize.Height;

			// For example, a client area of 800x600, a toolbar FullHeight of 30 and a status bar
			// of 22 give the tabs (0, 30, 800, 548).
			if (toolBar != null && toolBar.Available && toolBar.Visible)
			{
				toolBar.Width = ClientSize.Width;
				height += toolBar.FullHeight;
				clientHeight -= height;
				toolBar.Height = height;
			}

			if (statusBar != null && statusBar.Available && statusBar.Visible)
			{
				clientHeight -= statusBar.Height;
			}

			if (tabControl != null)
			{
				tabControl.Bounds = new Rectangle(0, height, ClientSize.Width, clientHeight);
			}
		}

		protected override void OnClosing(CancelEventArgs cea)
		{
			if (!StopRecording())
			{
				cea.Cancel = true;
			}

			// The tabs are closed only if recording has stopped and closing isn't already
			// cancelled.
			if (!cea.Cancel && !tabControl.CloseAllTabs())
			{
				cea.Cancel = true;
			}

			// Clear Temporary Files
			TempService		tempService = new TempService();

			tempService.ClearTemp(false);

			tempService = null;

			base.OnClosing(cea);
		}

		protected override void OnClosed(EventArgs ea)
		{
			// Save state
			tabControl.SaveState();

			// Save settings
			MainClass.Settings.SetItemValue(Name, "MenuItems", toolBar.ButtonState);					// MenuItems
			MainClass.Settings.SetItemValue(Name, "ToolBarLarge", toolBar.Large);						// ToolBarLarge
			MainClass.Settings.SetItemValue(Name, "ToolBarAvailable", toolBar.Visible);					// ToolBar
			MainClass.Settings.SetItemValue(Name, "StatusBarAvailable", statusBar.Visible);				// Status
			// The bounds are saved even when the window is maximized; the constructor ignores them
			// in that case.
			MainClass.Settings.SetItemValue(Name, "Maximized", (WindowState == FormWindowState.Maximized));	// Work Position Size
			MainClass.Settings.SetItemValue(Name, "ClientX", DesktopBounds.X);							// Work Position Size
			MainClass.Settings.SetItemValue(Name, "ClientY", DesktopBounds.Y);							// Work Position Size
			MainClass.Settings.SetItemValue(Name, "ClientWidth", DesktopBounds.Width);					// Work Position Size
			MainClass.Settings.SetItemValue(Name, "ClientHeight", DesktopBounds.Height);				// Work Position Size
		}

		#endregion
	}
}
