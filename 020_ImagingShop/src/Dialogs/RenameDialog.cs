/*
 * Hosts a RenameControl started from the given pattern and sizes the form around it, with OK and
 * Cancel right-aligned below. On an OK close the control validates first; a failure shows its
 * message and cancels the close. OnClosed therefore stores only a pattern that passed.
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
	/// Edits the rename pattern of the batch box; OK stores a valid pattern in the common settings.
	/// </summary>
	public sealed class RenameDialog : System.Windows.Forms.Form
	{
		private RenameControl renameControl;
		private Panel pOK;
		private Panel pCancel;

		public RenameDialog(string renamePattern)
		{
			this.Name = "RenameDialog";
			this.Text = "Renaming";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;

			renameControl = new RenameControl(renamePattern);
			renameControl.Location = new Point(8, 8);
			renameControl.Parent = this;

			int y = renameControl.Bottom + 8;
			pCancel = new Panel();
			// Cancel's right edge lines up with the control's right edge, and OK sits one 74-pixel
			// button plus 8 pixels further left.
			pCancel.Bounds = new Rectangle(renameControl.Right - 74, y, 74, 24);
			pCancel.Parent = this;
			pOK = new Panel();
			pOK.Bounds = new Rectangle(pCancel.Left - 82, y, 74, 24);
			pOK.Parent = this;
			// The extra 8 on the right matches the 8-pixel margin on the left.
			this.ClientSize = new Size(renameControl.Right + 8, y + 32);

			new FenviriaForm(this, pOK, pCancel, null, null);
			MainClass.Language.Translate(this, this.Name);
		}

		public string RenamePattern
		{
			// The pattern is read from the control when asked, so after Cancel it can still differ
			// from the stored setting.
			get { return renameControl.RenamePattern; }
		}

		protected override void OnClosing(CancelEventArgs cea)
		{
			if(this.DialogResult == DialogResult.OK)
			{
				string message = "";
				if(!renameControl.Valid(ref message))
				{
					MainClass.Msg.Show(this, message, MsgType.Warning);
					cea.Cancel = true;
				}
			}
			base.OnClosing(cea);
		}

		protected override void OnClosed(EventArgs ea)
		{
			if(this.DialogResult == DialogResult.OK)
				MainClass.CommonSettings.RenamePattern = renameControl.RenamePattern;
			base.OnClosed(ea);
		}
	}
}
