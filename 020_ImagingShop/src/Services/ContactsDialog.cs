/*
 * Keeps a list of name and address pairs, each ListViewItem carrying its Contact in Tag, which
 * SelectedContacts reads back. The list is loaded from one settings string when the dialog opens
 * and written back when it closes, with a tab between name and address and a newline after each
 * contact. Add checks the address only loosely, and a double-click on the list closes the dialog
 * as OK.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Controls;
using WelmeRa.Forms;

namespace ImagingShop.Services
{
	/// <summary>
	/// The address list of the e-mail export: contacts are added and removed here and kept in the
	/// program settings; OK hands back the selected ones.
	/// </summary>
	public sealed class ContactsDialog : Form
	{
		#region Fields
		/// <summary>
		/// A stored line that holds this character more than once splits into more than two parts
		/// and is dropped on the next load.
		/// </summary>
		private const char SEPARATOR = '\t';

		private ListView lvContacts;
		private ColumnHeader chName;
		private ColumnHeader chEMail;
		private Label lName;
		private Label lEMail;
		private TextBox tbName;
		private TextBox tbEMail;
		private Panel pAdd;
		private Panel pRemove;
		private Panel pOK;
		private Panel pCancel;
		private PushButton pbAdd;
		private PushButton pbRemove;
		private FenviriaForm fenviriaForm;
		#endregion

		#region Properties
		/// <summary>
		/// The contacts selected in the list (empty when none is).
		/// </summary>
		public Contact[] SelectedContacts
		{
			get
			{
				// The array follows the list's selection order and has length zero when nothing is
				// selected.
				Contact[] contacts = new Contact[lvContacts.SelectedItems.Count];
				for (int i = 0; i < contacts.Length; i++)
					contacts[i] = (Contact)lvContacts.SelectedItems[i].Tag;
				return contacts;
			}
		}
		#endregion

		#region Constructor
		public ContactsDialog()
		{
			InitializeComponent();

			fenviriaForm = new FenviriaForm(this, pOK, pCancel, null, null);
			pbAdd = new PushButton("Add");
			pbAdd.Dock = DockStyle.Fill;
			pbAdd.Parent = pAdd;
			pbRemove = new PushButton("Remove");
			pbRemove.Dock = DockStyle.Fill;
			pbRemove.Parent = pRemove;

			// One contact per line: name, tab, address.
			string stored = (string)MainClass.Settings.GetItemValue(this.Name, "Contacts", typeof(string), string.Empty);
			foreach (string line in stored.Split('\n'))
			{
				string[] parts = line.Split(SEPARATOR);
				// Lines with any other number of parts are skipped, such as the empty piece after
				// the final newline.
				if (parts.Length == 2)
					AddContact(new Contact(parts[0], parts[1]));
			}

			MainClass.Language.Translate(this, this.Name);

			pbAdd.Click += new EventHandler(ButtonAddOnClick);
			pbRemove.Click += new EventHandler(ButtonRemoveOnClick);
			lvContacts.DoubleClick += new EventHandler(ListViewOnDoubleClick);
		}
		#endregion

		#region Methods
		private void AddContact(Contact contact)
		{
			ListViewItem item = new ListViewItem(new string[] { contact.Name, contact.EMail });
			item.Tag = contact;
			lvContacts.Items.Add(item);
		}

		private void ButtonAddOnClick(object obj, EventArgs ea)
		{
			string eMail = tbEMail.Text.Trim();
			// An address needs at least a local part and a domain.
			if (eMail.IndexOf('@') < 1 || eMail.IndexOf('@') == eMail.Length - 1)
			{
				MainClass.Msg.Show(this, "Insert a valid e-mail address.", CommandInterface.MsgType.Warning, this.Name);
				return;
			}
			// Tabs in the name become spaces so the stored line keeps two parts; the name may be
			// empty.
			AddContact(new Contact(tbName.Text.Trim().Replace(SEPARATOR, ' '), eMail));
			tbName.Text = string.Empty;
			tbEMail.Text = string.Empty;
		}

		private void ButtonRemoveOnClick(object obj, EventArgs ea)
		{
			// The selection is copied first because removing items changes SelectedItems while it
			// is being walked.
			foreach (ListViewItem item in new ArrayList(lvContacts.SelectedItems))
				lvContacts.Items.Remove(item);
		}

		private void ListViewOnDoubleClick(object obj, EventArgs ea)
		{
			// Setting DialogResult closes the modal dialog as if OK had been clicked.
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The list is stored whichever button closes the dialog, so added contacts are kept.
		/// </summary>
		protected override void OnClosed(EventArgs ea)
		{
			string stored = string.Empty;
			foreach (ListViewItem item in lvContacts.Items)
			{
				Contact contact = (Contact)item.Tag;
				stored += contact.Name + SEPARATOR + contact.EMail + "\n";
			}
			MainClass.Settings.SetItemValue(this.Name, "Contacts", stored);
			base.OnClosed(ea);
		}

		private void InitializeComponent()
		{
			this.lvContacts = new ListView();
			this.chName = new ColumnHeader();
			this.chEMail = new ColumnHeader();
			this.lName = new Label();
			this.lEMail = new Label();
			this.tbName = new TextBox();
			this.tbEMail = new TextBox();
			this.pAdd = new Panel();
			this.pRemove = new Panel();
			this.pOK = new Panel();
			this.pCancel = new Panel();
			this.SuspendLayout();
			// lvContacts
			this.lvContacts.Columns.AddRange(new ColumnHeader[] { this.chName, this.chEMail });
			this.lvContacts.FullRowSelect = true;
			this.lvContacts.HideSelection = false;
			this.lvContacts.Location = new Point(8, 8);
			this.lvContacts.Name = "lvContacts";
			this.lvContacts.Size = new Size(376, 200);
			this.lvContacts.TabIndex = 0;
			this.lvContacts.View = View.Details;
			this.chName.Text = "Name";
			this.chName.Width = 170;
			this.chEMail.Text = "E-mail";
			this.chEMail.Width = 180;
			// lName
			this.lName.FlatStyle = FlatStyle.System;
			this.lName.Location = new Point(8, 220);
			this.lName.Name = "lName";
			this.lName.Size = new Size(64, 20);
			this.lName.Text = "Name:";
			// tbName
			this.tbName.Location = new Point(72, 218);
			this.tbName.Name = "tbName";
			this.tbName.Size = new Size(224, 20);
			this.tbName.TabIndex = 1;
			// lEMail
			this.lEMail.FlatStyle = FlatStyle.System;
			this.lEMail.Location = new Point(8, 248);
			this.lEMail.Name = "lEMail";
			this.lEMail.Size = new Size(64, 20);
			this.lEMail.Text = "E-mail:";
			// tbEMail
			this.tbEMail.Location = new Point(72, 246);
			this.tbEMail.Name = "tbEMail";
			this.tbEMail.Size = new Size(224, 20);
			this.tbEMail.TabIndex = 2;
			// pAdd, pRemove
			this.pAdd.Location = new Point(304, 216);
			this.pAdd.Name = "pAdd";
			this.pAdd.Size = new Size(80, 24);
			this.pAdd.TabIndex = 3;
			this.pRemove.Location = new Point(304, 244);
			this.pRemove.Name = "pRemove";
			this.pRemove.Size = new Size(80, 24);
			this.pRemove.TabIndex = 4;
			// pOK, pCancel
			this.pOK.Location = new Point(216, 284);
			this.pOK.Name = "pOK";
			this.pOK.Size = new Size(80, 24);
			this.pOK.TabIndex = 5;
			this.pCancel.Location = new Point(304, 284);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new Size(80, 24);
			this.pCancel.TabIndex = 6;
			// ContactsDialog
			this.ClientSize = new Size(392, 316);
			this.Controls.AddRange(new Control[] { this.lvContacts, this.lName, this.tbName, this.lEMail, this.tbEMail, this.pAdd, this.pRemove, this.pOK, this.pCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ContactsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Contacts";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
