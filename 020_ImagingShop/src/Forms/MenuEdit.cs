using System;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Components;
using ImagingShop.Dialogs;

namespace ImagingShop.Forms
{
	/// <summary>
	/// Builds the Edit menu and forwards each item to IMenuEditCmds. As in the View menu,
	/// UpdateView refers to items by their position.
	/// </summary>
	public sealed class MenuEdit : MenuItemProvider
	{
		private const string CLASS_NAME = "MenuEdit";

		private IconMenuItem			miUndo, miRedo;

		private IMenuEditCmds			menuEditCmds;
		private IImagingMainForm		imagingMainForm;

		public MenuEdit(bool[] defaultItems, IMenuEditCmds menuEditCmds, IImagingMainForm imagingMainForm) : base()
		{
			this.menuEditCmds		= menuEditCmds;
			this.imagingMainForm	= imagingMainForm;

			// Create menu items
			this.menuItem = new IconMenuItem("Edit");

			this.miUndo	= new IconMenuItem("&Undo", 18, "Undo action", new EventHandler(MenuEditUndo), Shortcut.CtrlZ);
			this.miRedo	= new IconMenuItem("&Redo", 19, "Redo action", new EventHandler(MenuEditRedo), Shortcut.CtrlY);
			this.menuItem.MenuItems.Add(this.miUndo);
			this.menuItem.MenuItems.Add(this.miRedo);

			this.menuItem.MenuItems.Add(new IconMenuItem("-"));

			// Cut is index 3, Copy 4, Paste 5, Select All 6, separator 7, Paste New Image 8,
			// separator 9, Find 10 and Sort 11.
			this.menuItem.MenuItems.Add(new IconMenuItem("&Cut", 20, "Cut items into internal clipboard", new EventHandler(MenuEditCut), Shortcut.CtrlX));
			this.menuItem.MenuItems.Add(new IconMenuItem("C&opy", 21, "Copy items into internal clipboard", new EventHandler(MenuEditCopy), Shortcut.CtrlC));
			this.menuItem.MenuItems.Add(new IconMenuItem("&Paste", 22, "Paste items from internal clipboard", new EventHandler(MenuEditPaste), Shortcut.CtrlV));
			this.menuItem.MenuItems.Add(new IconMenuItem("&Select All", 23, "Select all items", new EventHandler(MenuEditSelectAll), Shortcut.CtrlA));

			this.menuItem.MenuItems.Add(new IconMenuItem("-"));

			this.menuItem.MenuItems.Add(new IconMenuItem("Paste New &Image", 24, "Paste image into new tab", new EventHandler(MenuEditPasteNewImage)));

			this.menuItem.MenuItems.Add(new IconMenuItem("-"));

			this.menuItem.MenuItems.Add(new IconMenuItem("&Find...", 25, "Find items", new EventHandler(MenuEditFind), Shortcut.CtrlF));
			this.menuItem.MenuItems.Add(new IconMenuItem("S&ort...", 26, "Sort items in current view", new EventHandler(MenuEditSort)));

			// Update default items
			defaultItems[18] = true;
			defaultItems[19] = true;
			defaultItems[20] = true;
			defaultItems[21] = true;
			defaultItems[22] = true;
			defaultItems[23] = true;
			defaultItems[25] = true;
		}


		/// <summary>
		/// Updates item availability, checkboxes, etc.
		/// </summary>
		public void UpdateView()
		{
			// With no undo performer, the items are disabled but keep their availability.
			// Otherwise availability follows CanUndo and CanRedo, and Enabled is left untouched.
			if (this.menuEditCmds.UndoRedoPerformer == null)
			{
				this.miUndo.Enabled = false;
				this.miRedo.Enabled = false;
			}
			else
			{
				this.miUndo.Available	= this.menuEditCmds.UndoRedoPerformer.CanUndo;
				// The tooltip is only set when a toolbar button is attached and a command exists.
				// When the stack empties, the previous text is kept.
				if (this.miUndo.Button != null && this.menuEditCmds.UndoRedoPerformer.FirstUndoCommand != null)
				{	// Update tool tip text of first undo command
					this.miUndo.Button.SetToolTipText(this.menuEditCmds.UndoRedoPerformer.FirstUndoCommand.Text);
				}
				this.miRedo.Available	= this.menuEditCmds.UndoRedoPerformer.CanRedo;
				if (this.miRedo.Button != null && this.menuEditCmds.UndoRedoPerformer.FirstRedoCommand != null)
				{	// Update tool tip text of first redo command
					this.miRedo.Button.SetToolTipText(this.menuEditCmds.UndoRedoPerformer.FirstRedoCommand.Text);
				}
			}

			bool filesTabActive = this.menuEditCmds.FilesTabActive;
			((IconMenuItem)this.menuItem.MenuItems[3]).Available  = filesTabActive;
			((IconMenuItem)this.menuItem.MenuItems[5]).Available  = filesTabActive;
			((IconMenuItem)this.menuItem.MenuItems[10]).Available = filesTabActive;
			((IconMenuItem)this.menuItem.MenuItems[11]).Available = filesTabActive;
		}

		/// <summary>
		/// Called from menu event handler to perform undo action.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuEditUndo(object obj, EventArgs ea)
		{
			// UpdateView is called again right away so that availability and tooltips match the
			// new stack state.
			this.menuEditCmds.Undo();
			this.UpdateView();
		}

		/// <summary>
		/// Called from menu event handler to perform redo action.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuEditRedo(object obj, EventArgs ea)
		{
			// Unlike Undo, this calls the performer directly. It assumes the performer is not
			// null, which holds while UpdateView keeps Redo available only when a performer
			// exists.
			this.menuEditCmds.UndoRedoPerformer.Redo();
			this.UpdateView();
		}

		/// <summary>
		/// Called from menu event handler to cut files to internal clipboard.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuEditCut(object obj, EventArgs ea)
		{
			this.menuEditCmds.Cut();
		}

		/// <summary>
		/// Called from menu event handler to copy files to internal clipboard.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuEditCopy(object obj, EventArgs ea)
		{
			this.menuEditCmds.Copy();
		}

		/// <summary>
		/// Called from menu event handler to paste files into current view.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuEditPaste(object obj, EventArgs ea)
		{
			this.menuEditCmds.Paste();
		}

		/// <summary>
		/// Called from menu event handler to select all files.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuEditSelectAll(object obj, EventArgs ea)
		{
			this.menuEditCmds.SelectAll();
		}

		/// <summary>
		/// Called from menu event handler to paste image into new tab.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuEditPasteNewImage(object obj, EventArgs ea)
		{
			this.menuEditCmds.PasteNewImage();
		}

		/// <summary>
		/// Called from menu event handler to find files.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuEditFind(object obj, EventArgs ea)
		{
			this.menuEditCmds.Find(this.imagingMainForm);
		}

		/// <summary>
		/// Called from menu event handler to sort files in current view.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void MenuEditSort(object obj, EventArgs ea)
		{
			SortDialog sortDlg = new SortDialog();
			// The dialog stores its choices in the common settings, and these are read back only
			// when the result is OK. Dispose is not in a finally block, so an exception in Sort
			// skips it.
			if ((sortDlg.ShowDialog()).Equals(DialogResult.OK))
			{
				this.menuEditCmds.Sort(MainClass.CommonSettings.SortKey, MainClass.CommonSettings.SortDescending, MainClass.CommonSettings.SortNumeric);
			}
			sortDlg.Dispose();
		}
	}
}
