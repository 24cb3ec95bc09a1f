using System;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;
using WelmeRa.Forms;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Shows the settings control of a command without preview; OK keeps the settings as the
	/// command's last used preset.
	/// </summary>
	public sealed class ImageCommandControlDialog : System.Windows.Forms.Form
	{
		private IImageCommandControl commandControl;
		private Panel pOK;
		private Panel pCancel;

		public ImageCommandControlDialog(IImageCommandControl commandControl)
		{
			this.commandControl = commandControl;
			Control ctrl = (Control)commandControl;

			this.Name = "ImageCommandControlDialog";
			this.Text = commandControl.Text;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;

			// the stored presets stay when the last used one is saved
			commandControl.Command.LoadPresets();
			commandControl.UpdateView();

			ctrl.Location = new Point(0, 0);
			ctrl.Parent = this;

			int width = Math.Max(ctrl.Width, 172);
			int y = ctrl.Height + 8;
			pCancel = new Panel();
			pCancel.Bounds = new Rectangle(width - 82, y, 74, 24);
			pCancel.Parent = this;
			pOK = new Panel();
			pOK.Bounds = new Rectangle(width - 164, y, 74, 24);
			pOK.Parent = this;
			this.ClientSize = new Size(width, y + 32);

			new FenviriaForm(this, pOK, pCancel, null, null);
			MainClass.Language.Translate(this, this.Name);
		}

		protected override void OnClosed(EventArgs ea)
		{
			if(this.DialogResult == DialogResult.OK)
				commandControl.Command.SavePresets();
			base.OnClosed(ea);
		}
	}
}
