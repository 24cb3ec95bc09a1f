/*
 * Builds a fixed dialog whose two-column list shows the KEYS table, one row per entry. Only the
 * action column is passed through the language; key names are shown as written. The single OK
 * button serves as both accept and cancel button, so Enter, Esc and a click all close it with
 * DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Languages;

namespace ViewerControls
{
	/// <summary>
	/// Lists the viewer's keys and mouse actions.
	/// </summary>
	public sealed class HelpDialog : Form
	{
		/// <summary>
		/// Each row is {keys, action}, and rows appear in this order. Only the second column is
		/// looked up through the language, under the dialog's Name.
		/// </summary>
		private static readonly string[,] KEYS =
			{
			{"Left, Up, Page Up, Backspace, wheel up", "Previous image"},
			{"Right, Down, Page Down, Space, wheel down, click", "Next image"},
			{"Home", "First image"},
			{"End", "Last image"},
			{"+ (numeric)", "Zoom In"},
			{"- (numeric)", "Zoom Out"},
			{"1 (numeric)", "Original Size"},
			{"O", "Open image"},
			{"R", "Rotate clockwise"},
			{"Delete", "Delete image"},
			{"S", "Run slideshow"},
			{"I", "Image information"},
			{"Enter", "Switch Fullscreen"},
			{"Esc", "Leave full screen or close"},
			{"F1", "Help"}
			};

		public HelpDialog(Language language)
		{
			Name = "HelpDialog";
			Text = "Help";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(520, 328);

			ListView lvKeys = new ListView();
			lvKeys.View = View.Details;
			lvKeys.FullRowSelect = true;
			lvKeys.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			lvKeys.Columns.Add("Key", 300, HorizontalAlignment.Left);
			lvKeys.Columns.Add("Action", 196, HorizontalAlignment.Left);
			lvKeys.Bounds = new Rectangle(8, 8, 504, 280);
			lvKeys.Parent = this;

			Button bOK = new Button();
			bOK.Text = "OK";
			bOK.DialogResult = DialogResult.OK;
			bOK.Bounds = new Rectangle(436, 296, 76, 24);
			bOK.Parent = this;
			AcceptButton = bOK;
			CancelButton = bOK;

			for (int n = 0; n < KEYS.GetLength(0); n++)
				{
				// Without a language the English action text is used as it stands.
				string action = (language == null) ? KEYS[n, 1] : language.Translate(KEYS[n, 1], Name);
				lvKeys.Items.Add(new ListViewItem(new string[] {KEYS[n, 0], action}));
				}

			// This pass over the form's own controls comes after the list is filled.
			if (language != null)
				language.Translate(this, Name);
		}
	}
}
