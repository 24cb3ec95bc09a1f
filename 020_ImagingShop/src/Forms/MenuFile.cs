/*
 * Builds the application's File menu as a tree of IconMenuItem objects and routes each entry's
 * click to the IMenuFileCmds object given at construction, so the menu itself holds no file logic.
 * The constructor fills the inherited menuItem root and sets flags in the caller's defaultItems
 * array. UpdateView later reads FilesTabActive from the same commands object and switches entries
 * by their position in the tree. Both methods address submenus by fixed indexes, so the order in
 * which the constructor adds entries is what UpdateView depends on. Delete is raised as an event
 * instead of a command call, and Exit closes the main form directly.
 */
using AppInfo;
using WelmeRa.Components;
using ImagingShop.Commands;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImagingShop.Forms
{
	/// <summary>
	/// Holds only the two references passed to its constructor; the rest of its state lives in the
	/// inherited menuItem root and in the commands object.
	/// </summary>
	public sealed class MenuFile : MenuItemProvider
	{
		/// <summary>
		/// Raised by Operations &gt; Delete with the clicked item's sender and arguments;
		/// subscribers supply the delete behavior, and with no subscriber the click does nothing.
		/// </summary>
		public event EventHandler Delete;
		
		/// <summary>
		/// defaultItems needs at least 18 elements, because index 17 is written; a shorter array
		/// throws IndexOutOfRangeException after menuItem has already been assigned. mainForm must
		/// implement IFilterScriptProvider for the Batch entries to work.
		/// </summary>
		public MenuFile(bool[] defaultItems, IMenuFileCmds menuFileCmds, Form mainForm)
		{
			// Store related objects
			this.menuFileCmds = menuFileCmds;
			// The form is used for Exit and as the filter script provider for batch commands.
			this.mainForm = mainForm;

			// Create root menu item
			IconMenuItem rootItem = new IconMenuItem("File");

			// Create submenu entries under root item
			rootItem.MenuItems.Add(new IconMenuItem("&Open...", 1, "Open image from file", new EventHandler(MenuFileOpen), Shortcut.CtrlO));
			// Each entry takes its text, a number, a status description, its click handler and
			// optionally a shortcut; an ampersand marks the access key letter.
			rootItem.MenuItems.Add(new IconMenuItem("&Save...", 2, "Save image into file", new EventHandler(MenuFileSave), Shortcut.CtrlS));
			rootItem.MenuItems.Add(new IconMenuItem("Save &As...", 3, "Save image into specified file", new EventHandler(MenuFileSaveAs), Shortcut.F12));
			// Separators count toward the indexes, so this one takes top-level index 3 and pushes
			// Properties to index 4, the index UpdateView toggles.
			rootItem.MenuItems.Add(new IconMenuItem("-"));
			rootItem.MenuItems.Add(new IconMenuItem("Properties...", 4, "Show and edit file properties", new EventHandler(MenuFileProperties)));
			rootItem.MenuItems.Add(new IconMenuItem("-"));
			// Parent entries such as Import have text only and no handler. Their children are
			// added by reaching back through the parent's top-level index, here 6, so moving this
			// line means changing every MenuItems[6] here and in UpdateView.
			rootItem.MenuItems.Add(new IconMenuItem("&Import"));
			rootItem.MenuItems[6].MenuItems.Add(new IconMenuItem("Digital &Camera...", -1, "Import images from digital camera", new EventHandler(MenuFileImportCamera)));
			rootItem.MenuItems[6].MenuItems.Add(new IconMenuItem("&Files or Directories...", 5, "Import images from local drive, removable media or network places", new EventHandler(MenuFileImportFiles)));
			rootItem.MenuItems[6].MenuItems.Add(new IconMenuItem("&Scanner or Other Device...", 6, "Import images using Windows Image Acquistion (WIA)", new EventHandler(MenuFileImportWia)));
			rootItem.MenuItems.Add(new IconMenuItem("&Export"));
			rootItem.MenuItems[7].MenuItems.Add(new IconMenuItem("E-&Mail...", 7, "Send images via electronic mail", new EventHandler(MenuFileExportMail)));
			rootItem.MenuItems[7].MenuItems.Add(new IconMenuItem("&HTML Album...", 8, "Create an album viewable in a web browser", new EventHandler(MenuFileExportHtml)));
			rootItem.MenuItems[7].MenuItems.Add(new IconMenuItem("&Text File...", -1, "Export list of images as a text file", new EventHandler(MenuFileExportText)));
			rootItem.MenuItems[7].MenuItems.Add(new IconMenuItem("Wa&llpaper...", 9, "Set image as desktop wallpaper", new EventHandler(MenuFileExportWallpaper)));
			rootItem.MenuItems.Add(new IconMenuItem("O&perations"));
			rootItem.MenuItems[8].MenuItems.Add(new IconMenuItem("Rename...", -1, "Rename file or directory", new EventHandler(MenuFileOperationsRename), Shortcut.F2));
			rootItem.MenuItems[8].MenuItems.Add(new IconMenuItem("Create Directory...", 0, "Create a new directory at current location", new EventHandler(MenuFileOperationsCreateDirectory)));
			rootItem.MenuItems[8].MenuItems.Add(new IconMenuItem("Copy...", 0, "Copy selected item(s)", new EventHandler(MenuFileOperationsCopy)));
			rootItem.MenuItems[8].MenuItems.Add(new IconMenuItem("Move...", 0, "Move selected item(s)", new EventHandler(MenuFileOperationsMove)));
			rootItem.MenuItems[8].MenuItems.Add(new IconMenuItem("Delete", 0, "Delete selected item(s)", new EventHandler(MenuFileOperationsDelete)));
			rootItem.MenuItems.Add(new IconMenuItem("E&XIF"));
			// The EXIF submenu nests one level deeper: Rotate Image and Rotate Thumbnail become
			// indexes 0 and 1 under item 9, and each holds its own clockwise and counter-clockwise
			// children.
			rootItem.MenuItems[9].MenuItems.Add(new IconMenuItem("Rotate Image"));
			rootItem.MenuItems[9].MenuItems[0].MenuItems.Add(new IconMenuItem("Rotate Clockwise", 10, "Rotate image clockwise (lossless rotation)", new EventHandler(MenuFileExifImageRotateClockwise)));
			rootItem.MenuItems[9].MenuItems[0].MenuItems.Add(new IconMenuItem("Rotate Counter-clockwise", 11, "Rotate image counter-clockwise (lossless rotation)", new EventHandler(MenuFileExifImageRotateCounterClockwise)));
			rootItem.MenuItems[9].MenuItems.Add(new IconMenuItem("Rotate Thumbnail"));
			rootItem.MenuItems[9].MenuItems[1].MenuItems.Add(new IconMenuItem("Rotate Clockwise", -1, "Rotate image thumbnail clockwise (lossless rotation)", new EventHandler(MenuFileExifThumbnailRotateClockwise)));
			rootItem.MenuItems[9].MenuItems[1].MenuItems.Add(new IconMenuItem("Rotate Counter-clockwise", -1, "Rotate image thumbnail counter-clockwise (lossless rotation)", new EventHandler(MenuFileExifThumbnailRotateCounterClockwise)));
			rootItem.MenuItems[9].MenuItems.Add(new IconMenuItem("Insert Thumbnail", -1, "Add image thumbnail in EXIF information", new EventHandler(MenuFileExifInsertThumbnail)));
			rootItem.MenuItems[9].MenuItems.Add(new IconMenuItem("Remove Thumbnail", -1, "Remove image thumbnail from EXIF information", new EventHandler(MenuFileExifRemoveThumbnail)));
			rootItem.MenuItems[9].MenuItems.Add(new IconMenuItem("Set File Date/Time...", 0, "Set file date and time according to EXIF information", new EventHandler(MenuFileExifSetFileDate)));
			rootItem.MenuItems[9].MenuItems.Add(new IconMenuItem("Remove Data", -1, "Remove all EXIF data within image file", new EventHandler(MenuFileExifRemoveData)));
			rootItem.MenuItems.Add(new IconMenuItem("A&lbum"));
			rootItem.MenuItems[10].MenuItems.Add(new IconMenuItem("Attach...", 0, "Attach or edit album associated with current directory", new EventHandler(MenuFileAlbumAttachEdit)));
			rootItem.MenuItems[10].MenuItems.Add(new IconMenuItem("Detach...", 0, "Remove album information associated with selected directory(ies)", new EventHandler(MenuFileAlbumDetach)));
			rootItem.MenuItems.Add(new IconMenuItem("-"));
			rootItem.MenuItems.Add(new IconMenuItem("B&atch"));
			rootItem.MenuItems[12].MenuItems.Add(new IconMenuItem("Batch &Rename...", 12, "Batch rename images", new EventHandler(MenuFileBatchRename)));
			rootItem.MenuItems[12].MenuItems.Add(new IconMenuItem("Batch &Process...", 13, "Batch process images", new EventHandler(MenuFileBatchProcess)));
			rootItem.MenuItems[12].MenuItems.Add(new IconMenuItem("Convert RA&W...", 14, "Convert images from RAW image format", new EventHandler(MenuFileBatchRaw)));
			rootItem.MenuItems.Add(new IconMenuItem("-"));
			rootItem.MenuItems.Add(new IconMenuItem("O&ptimize...", 15, "Optimize image for less space requirements", new EventHandler(MenuFileOptimize), Shortcut.ShiftF12));
			rootItem.MenuItems.Add(new IconMenuItem("Slides&how...", 16, "Run image presentation", new EventHandler(MenuFileSlideshow), Shortcut.F5));
			rootItem.MenuItems.Add(new IconMenuItem("-"));
			rootItem.MenuItems.Add(new IconMenuItem("P&rint...", 17, "Print image(s)", new EventHandler(MenuFilePrint), Shortcut.CtrlP));
			rootItem.MenuItems.Add(new IconMenuItem("-"));
			rootItem.MenuItems.Add(new IconMenuItem("&Close", 0, "Close selected tab with image", new EventHandler(MenuFileClose), Shortcut.CtrlF4));
			rootItem.MenuItems.Add(new IconMenuItem("Close All...", 0, "Close more tabs", new EventHandler(MenuFileCloseAll), Shortcut.ShiftF4));
			// The final top-level layout is 0 Open, 1 Save, 2 Save As, 4 Properties, 6 Import, 7
			// Export, 8 Operations, 9 EXIF, 10 Album, 12 Batch, 14 Optimize, 15 Slideshow, 17
			// Print, 19 Close, 20 Close All and 21 Exit, with separators at 3, 5, 11, 13, 16 and
			// 18.
			rootItem.MenuItems.Add(new IconMenuItem("Exi&t", 0, "Exit application", new EventHandler(MenuFileExit)));

			// Save the created root item
			menuItem = rootItem;

			// Mark the default items
			defaultItems[1] = true;
			// Only true is written. Slots the caller already set stay set, and slots not listed
			// keep whatever value they had.
			defaultItems[3] = true;
			defaultItems[12] = true;
			defaultItems[13] = true;
			defaultItems[14] = true;
			defaultItems[15] = true;
			defaultItems[16] = true;
			defaultItems[17] = true;
		}
		
		/// <summary>
		/// Must run after the constructor, because it dereferences menuItem. It reads
		/// FilesTabActive once and applies it to every toggled entry. With a files tab active, for
		/// example, Save and Save As get Available false, while Properties, the Import, Export,
		/// Operations, EXIF and Album children, and Slideshow get true. Entries never assigned
		/// here, such as Open, Rename, Batch Process, Optimize, Print and Exit, keep their current
		/// state. Each cast to IconMenuItem holds because the constructor creates every entry as
		/// IconMenuItem.
		/// </summary>
		public void UpdateView()
		{
			// Do we need to enable (or disable) image related MenuItems
			bool filesTabActive = menuFileCmds.FilesTabActive;
			
			// Determine enabled (and/or visible) items
			((IconMenuItem) menuItem.MenuItems[1]).Available = !filesTabActive;
			((IconMenuItem) menuItem.MenuItems[2]).Available = !filesTabActive;
			((IconMenuItem) menuItem.MenuItems[4]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[6].MenuItems[0]).Available = filesTabActive;
			// Visible is set false on every call regardless of FilesTabActive, so Digital Camera
			// stays hidden even when Available is true. The same pattern below hides Text File,
			// Rotate Thumbnail and its children, Insert Thumbnail, Remove Thumbnail and Remove
			// Data.
			menuItem.MenuItems[6].MenuItems[0].Visible = false;
			((IconMenuItem) menuItem.MenuItems[6].MenuItems[1]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[6].MenuItems[2]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[7].MenuItems[0]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[7].MenuItems[1]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[7].MenuItems[2]).Available = filesTabActive;
			menuItem.MenuItems[7].MenuItems[2].Visible = false;
			((IconMenuItem) menuItem.MenuItems[8].MenuItems[1]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[8].MenuItems[2]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[8].MenuItems[3]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[8].MenuItems[4]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[9].MenuItems[0].MenuItems[0]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[9].MenuItems[0].MenuItems[1]).Available = filesTabActive;
			// Hiding the Rotate Thumbnail parent hides its submenu as well, yet its two children
			// are still assigned Available and Visible one by one.
			menuItem.MenuItems[9].MenuItems[1].Visible = false;
			((IconMenuItem) menuItem.MenuItems[9].MenuItems[1].MenuItems[0]).Available = filesTabActive;
			menuItem.MenuItems[9].MenuItems[1].MenuItems[0].Visible = false;
			((IconMenuItem) menuItem.MenuItems[9].MenuItems[1].MenuItems[1]).Available = filesTabActive;
			menuItem.MenuItems[9].MenuItems[1].MenuItems[1].Visible = false;
			((IconMenuItem) menuItem.MenuItems[9].MenuItems[2]).Available = filesTabActive;
			menuItem.MenuItems[9].MenuItems[2].Visible = false;
			((IconMenuItem) menuItem.MenuItems[9].MenuItems[3]).Available = filesTabActive;
			menuItem.MenuItems[9].MenuItems[3].Visible = false;
			((IconMenuItem) menuItem.MenuItems[9].MenuItems[4]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[9].MenuItems[5]).Available = filesTabActive;
			menuItem.MenuItems[9].MenuItems[5].Visible = false;
			((IconMenuItem) menuItem.MenuItems[10].MenuItems[0]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[10].MenuItems[1]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[12].MenuItems[0]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[12].MenuItems[2]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[15]).Available = filesTabActive;
			((IconMenuItem) menuItem.MenuItems[18]).Available = !filesTabActive;
		}
		
		/// <summary>
		/// Public entry to the same files import that Import &gt; Files triggers, so other code can
		/// start it without a menu click.
		/// </summary>
		public void DoImport()
		{
			menuFileCmds.DoImport(ImportType.Files);
		}
		
		/// <summary>
		/// Forwards the path unchanged to the commands object; the menu keeps no copy of it.
		/// </summary>
		public void SetCurrentDirectory(string path)
		{
			menuFileCmds.SetCurrentDirectory(path);
		}
		
		/// <summary>
		/// Forwards the array unchanged; the menu does no checking of the paths.
		/// </summary>
		public void OpenImages(string[] paths)
		{
			menuFileCmds.OpenImages(paths);
		}

		/// <summary>
		/// Each click handler below has the EventHandler signature the constructor's delegates
		/// require and ignores its arguments unless noted.
		/// </summary>
		private void MenuFileOpen(object obj, EventArgs ea)
		{
			menuFileCmds.OpenImage();
		}

		private void MenuFileSave(object obj, EventArgs ea)
		{
			menuFileCmds.Save();
		}
		
		private void MenuFileSaveAs(object obj, EventArgs ea)
		{
			menuFileCmds.SaveAs();
		}

		private void MenuFileProperties(object obj, EventArgs ea)
		{
			menuFileCmds.ShowProperties();
		}

		private void MenuFileImportCamera(object obj, EventArgs ea)
		{
		}
		
		/// <summary>
		/// Goes through the public DoImport, so the menu path and the external path make the same
		/// ImportType.Files call.
		/// </summary>
		private void MenuFileImportFiles(object obj, EventArgs ea)
		{
			DoImport();
		}
		
		private void MenuFileImportWia(object obj, EventArgs ea)
		{
			menuFileCmds.DoImport(ImportType.Wia);
		}

		private void MenuFileExportMail(object obj, EventArgs ea)
		{
			menuFileCmds.DoExport(ExportType.Email);
		}
		
		private void MenuFileExportHtml(object obj, EventArgs ea)
		{
			menuFileCmds.DoExport(ExportType.Html);
		}

		private void MenuFileExportText(object obj, EventArgs ea)
		{
		}

		private void MenuFileExportWallpaper(object obj, EventArgs ea)
		{
			menuFileCmds.DoExport(ExportType.Wallpaper);
		}

		private void MenuFileOperationsRename(object obj, EventArgs ea)
		{
			menuFileCmds.Rename();
		}

		private void MenuFileOperationsCreateDirectory(object obj, EventArgs ea)
		{
			menuFileCmds.CreateDirectory();
		}

		/// <summary>
		/// CopyMove takes false here for copy and true in the next handler for move.
		/// </summary>
		private void MenuFileOperationsCopy(object obj, EventArgs ea)
		{
			menuFileCmds.CopyMove(false);
		}

		private void MenuFileOperationsMove(object obj, EventArgs ea)
		{
			menuFileCmds.CopyMove(true);
		}

		/// <summary>
		/// The null check avoids a NullReferenceException when nothing is subscribed. The menu
		/// item's sender and arguments are passed on as received.
		/// </summary>
		private void MenuFileOperationsDelete(object obj, EventArgs ea)
		{
			if (Delete != null)
			{
				Delete(obj, ea);
			}
		}

		/// <summary>
		/// A new LosslessRotationCommand is built on each click, with true for clockwise here and
		/// false for counter-clockwise in the next handler.
		/// </summary>
		private void MenuFileExifImageRotateClockwise(object obj, EventArgs ea)
		{
			menuFileCmds.DoLosslessRotationCommand(new LosslessRotationCommand(true));
		}

		private void MenuFileExifImageRotateCounterClockwise(object obj, EventArgs ea)
		{
			menuFileCmds.DoLosslessRotationCommand(new LosslessRotationCommand(false));
		}

		private void MenuFileExifThumbnailRotateClockwise(object obj, EventArgs ea)
		{
		}

		private void MenuFileExifThumbnailRotateCounterClockwise(object obj, EventArgs ea)
		{
		}

		private void MenuFileExifInsertThumbnail(object obj, EventArgs ea)
		{
		}

		private void MenuFileExifRemoveThumbnail(object obj, EventArgs ea)
		{
		}

		private void MenuFileExifSetFileDate(object obj, EventArgs ea)
		{
			menuFileCmds.ExifSetFileDateTime();
		}

		private void MenuFileExifRemoveData(object obj, EventArgs ea)
		{
		}

		private void MenuFileAlbumAlbums(object obj, EventArgs ea)
		{
		}

		private void MenuFileAlbumAttachEdit(object obj, EventArgs ea)
		{
			menuFileCmds.AttachEditAlbum();
		}

		private void MenuFileAlbumDetach(object obj, EventArgs ea)
		{
			menuFileCmds.DetachAlbum();
		}

		/// <summary>
		/// The cast throws InvalidCastException unless the form given to the constructor implements
		/// IFilterScriptProvider. All three batch handlers share this cast and differ only in their
		/// BatchType.
		/// </summary>
		private void MenuFileBatchRename(object obj, EventArgs ea)
		{
			menuFileCmds.DoBatch((IFilterScriptProvider) mainForm, BatchType.Rename);
		}
		
		private void MenuFileBatchProcess(object obj, EventArgs ea)
		{
			menuFileCmds.DoBatch((IFilterScriptProvider) mainForm, BatchType.Process);
		}

		private void MenuFileBatchRaw(object obj, EventArgs ea)
		{
			menuFileCmds.DoBatch((IFilterScriptProvider) mainForm, BatchType.Raw);
		}

		private void MenuFileOptimize(object obj, EventArgs ea)
		{
			menuFileCmds.DoOptimization();
		}

		private void MenuFileSlideshow(object obj, EventArgs ea)
		{
			menuFileCmds.RunSlideshow();
		}

		private void MenuFilePrint(object obj, EventArgs ea)
		{
			menuFileCmds.DoPrint();
		}

		/// <summary>
		/// The menu supplies no tab of its own and passes null.
		/// </summary>
		private void MenuFileClose(object obj, EventArgs ea)
		{
			menuFileCmds.CloseTab(null);
		}
		
		private void MenuFileCloseAll(object obj, EventArgs ea)
		{
			menuFileCmds.CloseAllTabs();
		}
		
		/// <summary>
		/// Exit bypasses the commands object and calls Form.Close on the stored form, so any
		/// closing work runs through that form's own closing events.
		/// </summary>
		private void MenuFileExit(object obj, EventArgs ea)
		{
			mainForm.Close();
		}

		/// <summary>
		/// Set once in the constructor and never reassigned; UpdateView and almost every handler go
		/// through it.
		/// </summary>
		private IMenuFileCmds menuFileCmds;
		/// <summary>
		/// Used only by Exit and the three batch handlers.
		/// </summary>
		private Form mainForm;
	}
}
