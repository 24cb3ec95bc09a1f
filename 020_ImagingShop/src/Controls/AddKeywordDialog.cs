/*
 * Builds a small fixed-size dialog entirely in code. It has a group combo box that lists the given
 * groups but also takes typed text, a keyword text box, and two panels that are passed to
 * FenviriaForm together with the form. After the dialog closes, the caller reads the answers
 * through TextGroup and TextKeyword. An OK close is refused until both answers are non-empty.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;
using WelmeRa.Forms;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Asks for a new keyword and its group (an existing one or a new name).
	/// </summary>
	public sealed class AddKeywordDialog : System.Windows.Forms.Form
	{
		private ComboBox cbGroup;
		private TextBox tbKeyword;
		private Panel pOK;
		private Panel pCancel;

		public string TextGroup
		{
			// Trimmed, so a group typed as spaces only reads as empty and fails the check in
			// OnClosing.
			get { return cbGroup.Text.Trim(); }
		}

		public string TextKeyword
		{
			get { return tbKeyword.Text.Trim(); }
		}

		/// <summary>
		/// initialGroup selects a group; -1 leaves the first one.
		/// </summary>
		public AddKeywordDialog(ImageList imageList, ArrayList groups, int initialGroup)
		{
			this.Name = "AddKeywordDialog";
			this.Text = "Add Keyword";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(272, 136);
			if(imageList != null && imageList.Images.Count > 0)
				this.Icon = Icon.FromHandle(((Bitmap)imageList.Images[0]).GetHicon());

			Label lGroup = new Label();
			lGroup.Name = "lGroup";
			lGroup.Text = "Group:";
			lGroup.Bounds = new Rectangle(8, 8, 256, 16);
			lGroup.Parent = this;

			cbGroup = new ComboBox();
			// DropDown style lets the user type a new group name as well as pick an existing one.
			cbGroup.DropDownStyle = ComboBoxStyle.DropDown;
			cbGroup.Bounds = new Rectangle(8, 26, 256, 21);
			// The foreach casts each element to string, so a non-string item throws here, and so
			// does a null list.
			foreach(string group in groups)
				cbGroup.Items.Add(group);
			cbGroup.Parent = this;
			if(cbGroup.Items.Count > 0)
				cbGroup.SelectedIndex = (initialGroup >= 0 && initialGroup < cbGroup.Items.Count) ? initialGroup : 0;

			Label lKeyword = new Label();
			lKeyword.Name = "lKeyword";
			lKeyword.Text = "Keyword:";
			lKeyword.Bounds = new Rectangle(8, 54, 256, 16);
			lKeyword.Parent = this;

			tbKeyword = new TextBox();
			tbKeyword.Bounds = new Rectangle(8, 72, 256, 20);
			tbKeyword.Parent = this;

			pOK = new Panel();
			pOK.Bounds = new Rectangle(108, 104, 74, 24);
			pOK.Parent = this;
			pCancel = new Panel();
			pCancel.Bounds = new Rectangle(190, 104, 74, 24);
			pCancel.Parent = this;
			new FenviriaForm(this, pOK, pCancel, null, null);

			MainClass.Language.Translate(this, this.Name);
		}

		protected override void OnActivated(EventArgs ea)
		{
			base.OnActivated(ea);
			// Runs on every activation, not only on the first show, so returning to the dialog
			// puts the cursor back in the keyword box.
			tbKeyword.Focus();
		}

		protected override void OnClosing(CancelEventArgs cea)
		{
			// Only an OK close is checked; Cancel or the close box closes without a check. Setting
			// Cancel keeps the dialog open with its inputs.
			if(this.DialogResult == DialogResult.OK && (TextGroup == "" || TextKeyword == ""))
			{
				MainClass.Msg.Show(this, "Insert the group and the keyword.", MsgType.Warning, this.Name);
				cea.Cancel = true;
			}
			base.OnClosing(cea);
		}
	}
}
