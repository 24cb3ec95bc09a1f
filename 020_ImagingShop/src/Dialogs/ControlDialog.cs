/*
 * Puts one IDialogControl in a modal form, with OK and Cancel in panels along the bottom and a
 * Defaults button only when the control also implements IDialogControlDefaults. The control's
 * IsValid governs every way of accepting: the Updated event turns the OK button on or off, a
 * WantClose request is followed only while valid, and OnClosing cancels an OK close that would be
 * invalid. Settings are saved in OnClosed, which runs only after OnClosing let the close go
 * through, so a blocked close never saves.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;
using WelmeRa.Forms;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Dialog that hosts one IDialogControl: caption, size, icon and validity come from the
	/// control; OK stays disabled while the control is not valid and saves its settings.
	/// </summary>
	public sealed class ControlDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Layout in pixels: one button cell is 74 by 24, with 8 between cells and around the
		/// button row.
		/// </summary>
		private const int BUTTON_WIDTH = 74;
		private const int BUTTON_HEIGHT = 24;
		private const int SPACING = 8;

		private IDialogControl control;
		private Panel pOK;
		private Panel pCancel;
		private Panel pDefaults;
		private FenviriaForm fenviriaForm;

		public ControlDialog(IDialogControl control)
		{
			this.control = control;
			// The control must also derive from Control, because it is placed and anchored as a
			// child; any other IDialogControl fails this cast.
			Control ctrl = (Control)control;

			this.Name = "ControlDialog";
			this.Text = control.Caption;
			this.Icon = control.Icon;
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.MaximizeBox = control.AllowResize;
			this.FormBorderStyle = control.AllowResize ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			// The client height is the control's height plus the button row with SPACING above and
			// below it; for a control of 300 by 200 this gives 300 by 200 + 24 + 16 = 240.
			this.ClientSize = new Size(control.DefaultWidth, control.DefaultHeight + BUTTON_HEIGHT + SPACING * 2);

			ctrl.Location = new Point(0, 0);
			ctrl.Size = new Size(control.DefaultWidth, control.DefaultHeight);
			ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			ctrl.Parent = this;

			int y = control.DefaultHeight + SPACING;
			// Cancel sits at the right edge and OK one cell further left; for a width of 300,
			// Cancel starts at 300 - 8 - 74 = 218 and OK at 300 - 164 = 136.
			pCancel = CreatePanel(control.DefaultWidth - SPACING - BUTTON_WIDTH, y);
			pOK = CreatePanel(control.DefaultWidth - (SPACING + BUTTON_WIDTH) * 2, y);
			if(control is IDialogControlDefaults)
			{
				pDefaults = CreatePanel(SPACING, y);
				pDefaults.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			}
			// This is taken after ClientSize is set, so the window can grow but never shrink below
			// the control's default size.
			this.MinimumSize = this.Size;

			// pDefaults stays null when the control offers no defaults, which is why
			// ButtonDefaults is wired only when the panel exists.
			fenviriaForm = new FenviriaForm(this, pOK, pCancel, pDefaults, null);
			if(pDefaults != null)
				fenviriaForm.ButtonDefaults.Click += new EventHandler(ButtonDefaultsOnClick);

			control.Updated += new EventHandler(ControlOnUpdated);
			if(control is IDialogControlWantClose)
				((IDialogControlWantClose)control).WantClose += new EventHandler(ControlOnWantClose);

			MainClass.Language.Translate(this, this.Name);
			// This first call sets the OK button to the control's initial validity, before any
			// Updated event has fired.
			ControlOnUpdated(this, EventArgs.Empty);
		}

		private Panel CreatePanel(int x, int y)
		{
			Panel panel = new Panel();
			panel.Bounds = new Rectangle(x, y, BUTTON_WIDTH, BUTTON_HEIGHT);
			panel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			panel.Parent = this;
			return panel;
		}

		private void ControlOnUpdated(object obj, EventArgs ea)
		{
			fenviriaForm.ButtonOK.Enabled = control.IsValid;
		}

		/// <summary>
		/// A control may close the dialog as OK (a double click on its choice).
		/// </summary>
		private void ControlOnWantClose(object obj, EventArgs ea)
		{
			// When the control is invalid the request is ignored and the dialog stays open.
			if(control.IsValid)
				this.DialogResult = DialogResult.OK;
		}

		private void ButtonDefaultsOnClick(object obj, EventArgs ea)
		{
			((IDialogControlDefaults)control).SetDefaults();
		}

		protected override void OnClosing(CancelEventArgs cea)
		{
			// This stops an OK close that would otherwise reach OnClosed and save invalid
			// settings.
			if(this.DialogResult == DialogResult.OK && !control.IsValid)
				cea.Cancel = true;
			base.OnClosing(cea);
		}

		protected override void OnClosed(EventArgs ea)
		{
			// Only an OK close saves; Cancel or the window's close box leaves the control's
			// settings unstored.
			if(this.DialogResult == DialogResult.OK)
				control.SaveSettings();
			base.OnClosed(ea);
		}
	}
}
