using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Components;
using WelmeRa.Controls;
using CommandInterface;
using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Dialogs;


namespace ImagingShop.Forms
{
	/// <summary>
	/// Builds the View menu and owns the Tool Options and Script Log windows. Submenus are
	/// addressed by position, so the order in which the constructor adds items is a contract with
	/// UpdateView and the popup handlers.
	/// </summary>
	public sealed class MenuView : MenuItemProvider
	{
		public event EventHandler StartRecording;
		public event EventHandler StopRecording;
		public event EventHandler ScriptSaved;
		public event EventHandler ZoomIn;
		public event EventHandler ZoomOut;
		public event EventHandler ZoomCustom;
		public event EventHandler ZoomStretch;
		public event EventHandler ZoomOriginal;

		private ToolBarControl				 toolBar;
		private ImagingStatusBar			 statusBar;
		private IMenuViewCmds				 menuViewCmds;
		private IconMenuItem				 miToolBar, miStatusBar, miQuickPreview, miQuickNotes;
		private ToolOptionsForm				 toolOptionsFrm;
		private ScriptLogForm				 scriptLogFrm;

		public ToolBarControl		ToolBar		{ set { toolBar   = value; } }
		public ImagingStatusBar		StatusBar	{ set { statusBar = value; } }

		public MenuView(bool[] defaultItems, IMenuViewCmds menuViewCmds, Form ownerFrm,
			IFilterScriptProvider filterScriptProvider, ImageList menuImageList) : base()
		{
			this.menuViewCmds = menuViewCmds;

			this.menuItem = new IconMenuItem("View");

			this.miToolBar   = new IconMenuItem("&Tool Bar", 0, "Show/Hide upper bar with command buttons", new EventHandler(MenuViewToolBar));
			this.miStatusBar = new IconMenuItem("&Status Bar", 0, "Show/Hide bottom bar with information", new EventHandler(MenuViewStatusBar));
			this.menuItem.MenuItems.Add(this.miToolBar);
			this.menuItem.MenuItems.Add(this.miStatusBar);

			this.menuItem.MenuItems.Add(new IconMenuItem("-"));

			// Zoom
			this.menuItem.MenuItems.Add(new IconMenuItem("&Zoom"));
			// Index 3 is the Zoom submenu because Tool Bar, Status Bar and a separator take
			// indices 0 to 2. Inserting an item above it shifts every hard-coded index below.
			this.menuItem.MenuItems[3].MenuItems.Add(new IconMenuItem("&In", 27, "Zoom image in", new EventHandler(MenuViewZoomIn)));
			this.menuItem.MenuItems[3].MenuItems.Add(new IconMenuItem("&Out", 28, "Zoom image out", new EventHandler(MenuViewZoomOut)));
			this.menuItem.MenuItems[3].MenuItems.Add(new IconMenuItem("&Custom Zoom...", -1, "Zoom image specifying custom magnification", new EventHandler(MenuViewZoomCustom)));
			// This separator is index 3 inside Zoom, which is why UpdateView skips from 2 to 4.
			this.menuItem.MenuItems[3].MenuItems.Add(new IconMenuItem("-"));
			this.menuItem.MenuItems[3].MenuItems.Add(new IconMenuItem("&Stretch Image", 0, "Fit image on screen", new EventHandler(MenuViewZoomStretchImage)));
			this.menuItem.MenuItems[3].MenuItems.Add(new IconMenuItem("&Original Size", 29, "Show image in original size", new EventHandler(MenuViewZoomOriginalSize)));

			// Index 4, also used by the Files popup handler and by the Popup subscription in this
			// constructor.
			this.menuItem.MenuItems.Add(new IconMenuItem("&Thumbnails/Files"));
			this.menuItem.MenuItems[4].MenuItems.Add(new IconMenuItem("Show/Hide Directories", -1, "Show or hide directories", new EventHandler(MenuViewFilesShowHideDirectories)));
			this.menuItem.MenuItems[4].MenuItems.Add(new IconMenuItem("Show/Hide All Files", -1, "Show or hide all files (also non-image file types)", new EventHandler(MenuViewFilesShowHideAllFiles)));
			this.menuItem.MenuItems[4].MenuItems.Add(new IconMenuItem("Show/Hide Captions", -1, "Show or hide thumbnail captions", new EventHandler(MenuViewFilesShowHideCaptions)));

			// Index 5. After it come separator 6, Quick Preview 7, Quick Notes 8, Script Log 9,
			// Tool Options 10, separator 11 and Refresh 12.
			this.menuItem.MenuItems.Add(new IconMenuItem("&Image"));
			this.menuItem.MenuItems[5].MenuItems.Add(new IconMenuItem("&Previous Image", 30, "Show previous image in directory", new EventHandler(MenuViewPreviousImage), Shortcut.F3));
			this.menuItem.MenuItems[5].MenuItems.Add(new IconMenuItem("&Next Image", 31, "Show next image in directory", new EventHandler(MenuViewNextImage), Shortcut.F4));
			this.menuItem.MenuItems[5].MenuItems.Add(new IconMenuItem("&First Image", 32, "Show first image in directory", new EventHandler(MenuViewFirstImage)));
			this.menuItem.MenuItems[5].MenuItems.Add(new IconMenuItem("&Last Image", 33, "Show last image in directory", new EventHandler(MenuViewLastImage)));

			this.menuItem.MenuItems.Add(new IconMenuItem("-"));

			this.miQuickPreview = new IconMenuItem("&Quick Preview", 0, "Show/Hide quick image preview", new EventHandler(MenuViewQuickPreview), Shortcut.CtrlShiftQ);
			this.miQuickNotes   = new IconMenuItem("Quick &Notes", 0, "Show/Hide quick notes panel", new EventHandler(MenuViewQuickNotes), Shortcut.CtrlShiftN);
			IconMenuItem miScriptLog	= new IconMenuItem("S&cript Log", 0, "Show/Hide script log window", new EventHandler(MenuViewScriptLog), Shortcut.CtrlShiftL);
			IconMenuItem miToolOptions	= new IconMenuItem("T&ool Options", 0, "Show/Hide Tool Options window", new EventHandler(MenuViewToolOptions), Shortcut.CtrlShiftT);
			this.menuItem.MenuItems.Add(this.miQuickPreview);
			this.menuItem.MenuItems.Add(this.miQuickNotes);
			this.menuItem.MenuItems.Add(miScriptLog);
			this.menuItem.MenuItems.Add(miToolOptions);
			this.menuItem.MenuItems.Add(new IconMenuItem("-"));
			
			this.menuItem.MenuItems.Add(new IconMenuItem("Refresh &View", 0, "Refresh current view (directory tree and thumbnails)", new EventHandler(MenuViewRefresh), Shortcut.F9));

			// Update default items
			defaultItems[27] = true;
			defaultItems[28] = true;
			defaultItems[29] = true;

			this.toolOptionsFrm = new ToolOptionsForm(miToolOptions);
			this.toolOptionsFrm.Owner = ownerFrm;
			this.scriptLogFrm = new ScriptLogForm(miScriptLog, filterScriptProvider, menuImageList);
			// A fixed offset of 176 is passed to the script log form. How it is used is decided
			// inside that form.
			this.scriptLogFrm.Offset = 176;
			this.scriptLogFrm.Owner = ownerFrm;

			// Event handlers
			this.menuItem.Popup += new EventHandler(MenuOnPopup);
			this.menuItem.MenuItems[4].Popup += new EventHandler(MenuViewFilesOnPopup);
			this.menuViewCmds.UpdateView += new EventHandler(MenuViewCmdsOnUpdateView);
			// Lets the tab control open the tool options window when tool controls are requested,
			// without going through the menu.
			this.menuViewCmds.ShowHideToolOptions += new ImagingTabControl.ShowHideToolOptionsDelegate(ImagingTabControlOnShowHideToolOptions);
			// Uncheck the menu item of a tool form when the form is closed
			CancelEventHandler closingRemover = new CancelEventHandler(RemoveToolForm);
			this.toolOptionsFrm.Closing += closingRemover;
			this.scriptLogFrm.Closing += closingRemover;

			// Script log form
			this.scriptLogFrm.StartRecording += new EventHandler(ScriptLogFormOnStartRecording);
			this.scriptLogFrm.StopRecording += new EventHandler(ScriptLogFormOnStopRecording);
			this.scriptLogFrm.RunScript += new RunScriptDelegate(ScriptLogFormOnRunScript);
			this.scriptLogFrm.EditCommand += new EditCommandDelegate(ScriptLogFormOnEditCommand);
			this.scriptLogFrm.ScriptSaved += new EventHandler(ScriptLogFormOnScriptSaved);
		}

		/// <summary>
		/// Updates item availability, checkboxes, etc.
		/// </summary>
		public void UpdateView()
		{
			bool filesTabActive = this.menuViewCmds.FilesTabActive;

			// Zoom
			((IconMenuItem)this.menuItem.MenuItems[3].MenuItems[0]).Available = !filesTabActive;	// In
			((IconMenuItem)this.menuItem.MenuItems[3].MenuItems[1]).Available = !filesTabActive;	// Out
			((IconMenuItem)this.menuItem.MenuItems[3].MenuItems[2]).Available = !filesTabActive;	// Custom
			((IconMenuItem)this.menuItem.MenuItems[3].MenuItems[4]).Available = !filesTabActive;	// Stretch
			((IconMenuItem)this.menuItem.MenuItems[3].MenuItems[5]).Available = !filesTabActive;	// Original size
			// Thumbnails/Files
			((IconMenuItem)this.menuItem.MenuItems[4].MenuItems[0]).Available =  filesTabActive;
			((IconMenuItem)this.menuItem.MenuItems[4].MenuItems[1]).Available =  filesTabActive;
			((IconMenuItem)this.menuItem.MenuItems[4].MenuItems[2]).Available =  filesTabActive;
			// Image
			((IconMenuItem)this.menuItem.MenuItems[5].MenuItems[0]).Available = !filesTabActive;	// Previous
			((IconMenuItem)this.menuItem.MenuItems[5].MenuItems[1]).Available = !filesTabActive;	// Next
			((IconMenuItem)this.menuItem.MenuItems[5].MenuItems[2]).Available = !filesTabActive;	// First
			((IconMenuItem)this.menuItem.MenuItems[5].MenuItems[3]).Available = !filesTabActive;	// Last

			((IconMenuItem)this.menuItem.MenuItems[7]).Available = filesTabActive;					// Quick preview
			((IconMenuItem)this.menuItem.MenuItems[8]).Available = filesTabActive;					// Quick notes

			((IconMenuItem)this.menuItem.MenuItems[10]).Available = !filesTabActive;				// Script log
		}

		/// <summary>
		/// Translates form items.
		/// </summary>
		public void Translate()
		{
			this.scriptLogFrm.Translate();
			this.toolOptionsFrm.Translate();
		}

		/// <summary>
		/// Adds image command image to script.
		/// </summary>
		/// <param name="cmdImage"></param>
		public void AddCommand(ImageCommandSingle cmdImage)
		{
			this.scriptLogFrm.AddCommand(cmdImage);
		}

		/// <summary>
		/// Loads a filter script file with the extension .filter from a user specified location.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		public void LoadScript(object obj, EventArgs ea)
		{
			this.scriptLogFrm.LoadScript(obj, ea);
		}

		/// <summary>
		/// Saves a filter script to a file with the extension .filter.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		public void SaveScript(object obj, EventArgs ea)
		{
			this.scriptLogFrm.SaveScript(obj, ea);
		}

		/// <summary>
		/// Removes all commands from the script log.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		public void ClearScript(object obj, EventArgs ea)
		{
			this.scriptLogFrm.ClearScript(obj, ea);
		}

		/// <summary>
		/// Called from ImagingTabControl when tool controls are requested; therefore the tool options window must
		/// be shown.
		/// </summary>
		private void ImagingTabControlOnShowHideToolOptions(bool showOnly)
		{
			ShowHideToolForm(this.toolOptionsFrm, false, showOnly);
		}

		/// <summary>
		/// Called from menu popup event handler.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuOnPopup(object obj, EventArgs ea)
		{
			if (this.toolBar == null || this.statusBar == null)
			{
				return;
			}

			this.miToolBar.Checked   = this.toolBar.Visible;
			this.miStatusBar.Checked = this.statusBar.Visible;

			this.miQuickPreview.Checked = this.menuViewCmds.QuickPreviewVisible;
			this.miQuickNotes.Checked	= this.menuViewCmds.QuickNotesVisible;
		}

		/// <summary>
		/// Called from Thumbnails/Files sub menu item.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewFilesOnPopup(object obj, EventArgs ea)
		{
			this.menuItem.MenuItems[4].MenuItems[0].Checked = this.menuViewCmds.ShowThumbnailsFilesControl.ShowDirectories;
			this.menuItem.MenuItems[4].MenuItems[1].Checked = this.menuViewCmds.ShowThumbnailsFilesControl.ShowAllFiles;
			this.menuItem.MenuItems[4].MenuItems[2].Checked = this.menuViewCmds.ShowThumbnailsFilesControl.ShowCaptions;
		}

		/// <summary>
		/// Called from menu event handler to toggle visibility of tool bar.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewToolBar(object obj, EventArgs ea)
		{
			if (this.toolBar == null)
			{
				return;
			}
			this.toolBar.Visible = !this.toolBar.Visible;
		}

		/// <summary>
		/// Called from menu event handler to toggle visibility of status bar.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewStatusBar(object obj, EventArgs ea)
		{
			if (this.statusBar == null)
			{
				return;
			}
			this.statusBar.Visible = !this.statusBar.Visible;
		}

		/// <summary>
		/// Called from menu event handler to toggle visibility of directories.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewFilesShowHideDirectories(object obj, EventArgs ea)
		{
			this.menuViewCmds.ShowThumbnailsFilesControl.PerformShowDirectoriesCaptionsFiles(!this.menuViewCmds.ShowThumbnailsFilesControl.ShowDirectories,
				this.menuViewCmds.ShowThumbnailsFilesControl.ShowCaptions, this.menuViewCmds.ShowThumbnailsFilesControl.ShowAllFiles);
		}

		/// <summary>
		/// Called from menu event handler to toggle visibility of all file types.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewFilesShowHideAllFiles(object obj, EventArgs ea)
		{
			this.menuViewCmds.ShowThumbnailsFilesControl.PerformShowDirectoriesCaptionsFiles(this.menuViewCmds.ShowThumbnailsFilesControl.ShowDirectories,
				this.menuViewCmds.ShowThumbnailsFilesControl.ShowCaptions, !this.menuViewCmds.ShowThumbnailsFilesControl.ShowAllFiles);
		}
		
		/// <summary>
		/// Called from menu event handler to toggle visibility of thumbnail captions.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewFilesShowHideCaptions(object obj, EventArgs ea)
		{
			this.menuViewCmds.ShowThumbnailsFilesControl.PerformShowDirectoriesCaptionsFiles(this.menuViewCmds.ShowThumbnailsFilesControl.ShowDirectories,
				!this.menuViewCmds.ShowThumbnailsFilesControl.ShowCaptions, this.menuViewCmds.ShowThumbnailsFilesControl.ShowAllFiles);
		}

		/// <summary>
		/// Called from menu event handler to zoom image in.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewZoomIn(object obj, EventArgs ea)
		{
			if (this.ZoomIn != null)		this.ZoomIn(obj, ea);
		}

		/// <summary>
		/// Called from menu event handler to zoom image out.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewZoomOut(object obj, EventArgs ea)
		{
			if (this.ZoomOut != null)		this.ZoomOut(obj, ea);
		}

		/// <summary>
		/// Called from menu event handler to set zoom to stretch.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewZoomStretchImage(object obj, EventArgs ea)
		{
			if (this.ZoomStretch != null)	this.ZoomStretch(obj, ea);
		}

		/// <summary>
		/// Called from menu event handler to set zoom to original image size.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewZoomOriginalSize(object obj, EventArgs ea)
		{
			if (this.ZoomOriginal != null)	this.ZoomOriginal(obj, ea);
		}

		/// <summary>
		/// Called from menu event handler to zoom image with custom magnification.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewZoomCustom(object obj, EventArgs ea)
		{
			if (this.ZoomCustom != null)	this.ZoomCustom(obj, ea);
		}

		/// <summary>
		/// Called from menu event handler to select the previous image.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewPreviousImage(object obj, EventArgs ea)
		{
			this.menuViewCmds.ViewPrevious();
		}

		/// <summary>
		/// Called from menu event handler to select the next image.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewNextImage(object obj, EventArgs ea)
		{
			this.menuViewCmds.ViewNext();
		}

		/// <summary>
		/// Called from menu event handler to select the first image in directory.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewFirstImage(object obj, EventArgs ea)
		{
			this.menuViewCmds.ViewFirst();
		}

		/// <summary>
		/// Called from menu event handler to select the last image in directory.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewLastImage(object obj, EventArgs ea)
		{
			this.menuViewCmds.ViewLast();
		}

		/// <summary>
		/// Called from menu event handler to toggle filter script log window.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewScriptLog(object obj, EventArgs ea)
		{
			ShowHideToolForm(this.scriptLogFrm, false, false);
		}

		/// <summary>
		/// Called from menu event handler to toggle visibility of quick preview.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewQuickPreview(object obj, EventArgs ea)
		{
			this.menuViewCmds.ToggleQuickPreview();
		}

		/// <summary>
		/// Called from menu event handler to toggle visibility of quick notes.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewQuickNotes(object obj, EventArgs ea)
		{
			this.menuViewCmds.ToggleQuickNotes();
		}
		
		/// <summary>
		/// Called from menu event handler to toggle tool options window.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewToolOptions(object obj, EventArgs ea)
		{
			ShowHideToolForm(this.toolOptionsFrm, false, false);
		}

		/// <summary>
		/// Called from menu event handler to refresh current view.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewRefresh(object obj, EventArgs ea)
		{
			this.menuViewCmds.Renew();
		}

		/// <summary>
		/// Called from thumbnails/files control to update tool options window content.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuViewCmdsOnUpdateView(object obj, EventArgs ea)
		{
			this.toolOptionsFrm.CurrentTool = this.menuViewCmds.CurrentTool;

			if (this.menuViewCmds.ImageVisible)
			{
				if (!this.toolOptionsFrm.Visible && this.toolOptionsFrm.WasShown)
				{
					this.ShowHideToolForm(this.toolOptionsFrm, false, false);
				}
			}
			else if (this.toolOptionsFrm.Visible)
			{
				this.ShowHideToolForm(this.toolOptionsFrm, true, false);
			}
		}

		/// <summary>
		/// Unchecks the menu item of the closing tool form.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="cea"></param>
		private void RemoveToolForm(object obj, CancelEventArgs cea)
		{
			((IToolForm)obj).MenuItem.Checked = false;
		}

		/// <summary>
		/// Shows or hides the tool forms (Script Log window, Tool Options window).
		/// </summary>
		/// <param name="toolFrm">Tool form, e.g. ToolOptions or ScriptLog</param>
		/// <param name="wasShown">Whether tool form was shown/hidden when in image view.</param>
		/// <param name="showOnly">Whether tool form shall always be shown.</param>
		private void ShowHideToolForm(IToolForm toolFrm, bool wasShown, bool showOnly)
		{
			if (toolFrm.Visible && !showOnly)
			{
				toolFrm.WasShown = wasShown;
				toolFrm.Hide();
				toolFrm.MenuItem.Checked = false;
				return;
			}
			// When the tool options window is requested automatically and there are no tool
			// controls to show, it stays hidden. A menu toggle, where showOnly is false, still
			// shows it.
			if (showOnly && toolFrm is ToolOptionsForm && !((ToolOptionsForm)toolFrm).HasToolControls)
			{
				// Tool options window shall be shown but there are no tool controls; return
				return;
			}

			toolFrm.Show();
			toolFrm.MenuItem.Checked = true;
		}

		/// <summary>
		/// Called from ScriptLogForm to start recording a filter script (via menu or toolbar).
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void ScriptLogFormOnStartRecording(object obj, EventArgs ea)
		{
			if (this.StartRecording != null)	this.StartRecording(obj, ea);
		}

		/// <summary>
		/// Called from ScriptLogForm to stop recording a filter script (via menu or toolbar).
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void ScriptLogFormOnStopRecording(object obj, EventArgs ea)
		{
			if (this.StopRecording != null)		this.StopRecording(obj, ea);
		}

		/// <summary>
		/// Called from ScriptLogForm to invoke script command.
		/// </summary>
		/// <param name="cmdScript"></param>
		private void ScriptLogFormOnRunScript(ScriptCommand cmdScript)
		{
			this.menuViewCmds.DoScriptCommand(cmdScript);
		}

		/// <summary>
		/// Called from ScriptLogForm to invoke called filter editing dialog.
		/// </summary>
		/// <param name="cmdImage"></param>
		private void ScriptLogFormOnEditCommand(ImageCommand cmdImage)
		{
			this.menuViewCmds.EditCommand(cmdImage);
		}

		/// <summary>
		/// Called from ScriptLogForm to notify of the script having been saved.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void ScriptLogFormOnScriptSaved(object obj, EventArgs ea)
		{
			if (this.ScriptSaved != null)		this.ScriptSaved(obj, ea);
		}

	}
}
