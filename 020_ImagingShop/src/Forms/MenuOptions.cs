/*
 * Builds the Options menu for the main window and handles its items: a settings dialog made of six
 * tab pages, a toolbar-button customizer, a database management dialog and a hidden
 * resource-manager entry with an empty handler. Results flow back to the owner through two events:
 * UpdateTranslation after settings are applied or accepted, and UpdateButtons after button
 * customization is applied. The owner supplies the thumbnail control, window handle and main-form
 * interface at construction, and must assign Buttons, DefaultButtonState and ToolBar before the
 * customize item is used.
 */
using System;
using System.Windows.Forms;
using WelmeRa.Components;
using System.Drawing;

namespace ImagingShop.Forms
{
	/// <summary>
	/// Summary description for MenuOptions.
	/// </summary>
	public sealed class MenuOptions : MenuItemProvider
	{
		// constants
		private const string CLASS_NAME = "MenuOptions";

		// events
		public event EventHandler UpdateTranslation = null;
		public event EventHandler UpdateButtons = null;
		
		// controls
		private ImagingShop.Controls.ThumbnailControl thumbnailCtrl = null;
		private IntPtr mainFrmHandle = IntPtr.Zero;
		private IImagingMainForm imagingMainForm = null;
		private WelmeRa.Controls.ToolBarControl toolBar = null;
		private bool[] defaultButtonState;
		private WelmeRa.Controls.PushButton[] buttons;

		// properties
		public bool[] DefaultButtonState
		{
			get { return this.defaultButtonState; }
			set { this.defaultButtonState = value; }
		}

		public WelmeRa.Controls.PushButton[] Buttons
		{
			get { return this.buttons; }
			set { this.buttons = value; }
		}

		public WelmeRa.Controls.ToolBarControl ToolBar
		{
			set { this.toolBar = value; }
		}
		
		public MenuOptions(bool[] defaultItems, ImagingShop.Controls.ThumbnailControl thumbnailCtrl, IntPtr mainFrmHandle, IImagingMainForm imagingMainForm)
		{
			this.thumbnailCtrl = thumbnailCtrl;
			this.mainFrmHandle = mainFrmHandle;
			this.imagingMainForm = imagingMainForm;

			IconMenuItem menuOptions = new IconMenuItem("Options");
			menuOptions.MenuItems.Add
				(new IconMenuItem("&Settings...", 0, "Application settings", new EventHandler(MenuOptionsSettings), Shortcut.F10));
			menuOptions.MenuItems.Add
				(new IconMenuItem("&Customize Buttons...", 0, "Customize tool bar buttons", new EventHandler(MenuOptionsCustomizeButtons)));
			menuOptions.MenuItems.Add
				(new IconMenuItem("&Resource Manager...", -1, "Manage resources", new EventHandler(MenuOptionsResourceManager)));
			// Index 2 is the Resource Manager entry just added; hiding it keeps its empty handler
			// unreachable from the menu.
			menuOptions.MenuItems[2].Visible = false;
			menuOptions.MenuItems.Add
				(new IconMenuItem("&Database Management...", 0, "Manage database", new EventHandler(MenuOptionsDBManagement)));
			// Hands the finished menu to the base class through its menuItem field.
			this.menuItem = menuOptions;
		}
		
		// settings
		private void MenuOptionsSettings(object obj, EventArgs ea)
		{
			// create controls
			ViewerControls.SafeLoader loader = new ViewerControls.SafeLoader();
			Icon icon = loader.LoadIcon(Application.StartupPath + "\\Data\\" + "Dialog.Properties.ico");
			loader = null;
			// Only the thumbnails page receives the shared thumbnail control and main window
			// handle; all six pages are created anew each time the dialog opens.
			ImagingShop.Controls.IInfoProviderControl[] controls =
				{
					new ImagingShop.Controls.AppearanceSettingsControl(),
					new ImagingShop.Controls.FormatsSettingsControl(),
					new ImagingShop.Controls.LanguageSettingsControl(new ImagingShop.Controls.LanguageSettings()),
					new ImagingShop.Controls.ThumbnailsSettingsControl(thumbnailCtrl, mainFrmHandle),
					new ImagingShop.Controls.AssociationsSettingsControl(),
					new ImagingShop.Controls.UpdatesSettingsControl()
				};
			ImagingShop.Dialogs.TabInfoDialog dlg = new ImagingShop.Dialogs.TabInfoDialog
				(
				icon,
				MainClass.Language.Translate("Settings", CLASS_NAME),
				controls,
				0,
				true,
				true,
				false
				);
			dlg.SetSpecialButton(MainClass.Language.Translate("Wizard...", CLASS_NAME));
			// Apply is subscribed only when UpdateTranslation already had handlers at this point,
			// so Apply notifies only those handlers.
			if (this.UpdateTranslation != null)
			{
				dlg.Apply += new EventHandler(this.UpdateTranslation);
			}
			// The dialog's extra button runs the main form's settings wizard through the
			// IImagingMainForm reference given at construction.
			dlg.SpecialButtonOnClick += new EventHandler(this.imagingMainForm.RunSettingsWizard);
			// Accepting with OK raises UpdateTranslation once more, so its handlers may run both
			// on Apply and on OK in the same session.
			if ((dlg.ShowDialog() == DialogResult.OK) && (this.UpdateTranslation != null))
			{
				this.UpdateTranslation(this, EventArgs.Empty);
			}
			dlg.Dispose();
		}

		// customize buttons
		private void MenuOptionsCustomizeButtons(object obj, EventArgs ea)
		{
			if (this.buttons == null)
			{
				return;
			}

			// Reads toolBar.Large without a null check, so ToolBar must be assigned before this
			// item is clicked.
			ImagingShop.Dialogs.CustomizeButtonsDialog dlg = new ImagingShop.Dialogs.CustomizeButtonsDialog(
				this.defaultButtonState, this.buttons, this.toolBar.Large);
			// The Apply handler casts its sender to CustomizeButtonsDialog, so this dialog must be
			// the event's sender.
			dlg.Apply += new EventHandler(this.CustomizeButtonsDialogOnApply);
			dlg.ShowDialog();
		}

		// resource manager
		private void MenuOptionsResourceManager(object obj, EventArgs ea)
		{
		}

		// database management
		private void MenuOptionsDBManagement(object obj, EventArgs ea)
		{
			using (ImagingShop.Dialogs.DatabaseManagementDialog dlg = new ImagingShop.Dialogs.DatabaseManagementDialog())
			{
				dlg.ShowDialog();
			}
		}

		// customize buttons
		private void CustomizeButtonsDialogOnApply(object obj, EventArgs ea)
		{
			if (this.toolBar != null)
			{
				// The sender is cast back to the customize dialog to read the chosen button size;
				// the size changes only when a toolbar has been set.
				this.toolBar.Large = ((ImagingShop.Dialogs.CustomizeButtonsDialog)obj).LargeButtons;
			}
			// Forwards the dialog's sender and arguments unchanged, so UpdateButtons handlers also
			// receive the dialog.
			if (this.UpdateButtons != null)
			{
				this.UpdateButtons(obj, ea);
			}
		}

	}
}
