using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using WelmeRa.Controls;

namespace ImagingShop.Services
{
	/// <summary>
	/// Asks what to do when a copied or moved item meets an item of the same name in the target
	/// folder: overwrite (once or for all, optionally only under a condition), skip (once or for
	/// all), copy under a new name, or cancel. Closing the dialog otherwise means cancel.
	/// </summary>
	public sealed class FileExistsDialog : Form
	{
		#region Fields
		private string destination;
		private OverwriteMode overwriteMode = OverwriteMode.Cancel;

		private Label lMessage;
		private Label lSource;
		private Label lExisting;
		private Label lRestriction;
		private ComboBox cbRestriction;
		private Label lNewName;
		private TextBox tbNewName;
		private Panel[] panels;
		#endregion

		#region Properties
		public OverwriteMode OverwriteMode
		{
			get { return overwriteMode; }
		}

		/// <summary>
		/// The condition under which an overwrite happens.
		/// </summary>
		public CopyMoveRestriction Restriction
		{
			get { return (CopyMoveRestriction)cbRestriction.SelectedIndex; }
		}

		/// <summary>
		/// The name (without folder) for OverwriteMode.Rename.
		/// </summary>
		public string NewName
		{
			get { return tbNewName.Text; }
		}
		#endregion

		#region Constructor
		/// <param name="name">Name of the item being copied.</param>
		/// <param name="destination">Target folder.</param>
		/// <param name="sourceInfo">Description of the item being copied.</param>
		/// <param name="existingInfo">Description of the item already there.</param>
		/// <param name="directory">The items are folders.</param>
		public FileExistsDialog(string name, string destination, string sourceInfo, string existingInfo, bool directory)
		{
			this.destination = destination;
			InitializeComponent();

			string[] restrictions = new string[] { "always", "if older", "if newer", "if smaller", "if larger" };
			foreach (string restriction in restrictions)
				cbRestriction.Items.Add(MainClass.Language.Translate(restriction, this.Name));
			cbRestriction.SelectedIndex = (int)CopyMoveRestriction.No;

			MainClass.Language.Translate(this, this.Name);

			lMessage.Text = string.Format(MainClass.Language.Translate(directory ? "The folder \"{0}\" already exists in {1}." : "The file \"{0}\" already exists in {1}.", this.Name), name, destination);
			lSource.Text = MainClass.Language.Translate("New:", this.Name) + " " + sourceInfo;
			lExisting.Text = MainClass.Language.Translate("Existing:", this.Name) + " " + existingInfo;
			tbNewName.Text = MainClass.Language.Translate("Copy of", this.Name) + " " + name;

			string[] texts = new string[] { "Overwrite", "Overwrite All", "Skip", "Skip All", "Rename", "Cancel" };
			OverwriteMode[] modes = new OverwriteMode[] { OverwriteMode.Overwrite, OverwriteMode.OverwriteAll, OverwriteMode.Skip, OverwriteMode.SkipAll, OverwriteMode.Rename, OverwriteMode.Cancel };
			for (int i = 0; i < panels.Length; i++)
			{
				PushButton button = new PushButton(texts[i]);
				button.Dock = DockStyle.Fill;
				button.Parent = panels[i];
				button.Tag = modes[i];
				button.Click += new EventHandler(ButtonOnClick);
			}
		}
		#endregion

		#region Methods
		private void ButtonOnClick(object obj, EventArgs ea)
		{
			OverwriteMode mode = (OverwriteMode)((Control)obj).Tag;
			if (mode == OverwriteMode.Rename)
			{
				// The new name must be a plain name that is free in the target folder.
				string newName = tbNewName.Text.Trim();
				string path = destination + "\\" + newName;
				if (newName.Length == 0 || newName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || newName.IndexOf('\\') >= 0 || File.Exists(path) || Directory.Exists(path))
				{
					MainClass.Msg.Show(this, "Insert a name that is not used yet.", CommandInterface.MsgType.Warning, this.Name);
					return;
				}
				tbNewName.Text = newName;
			}
			overwriteMode = mode;
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.lMessage = new Label();
			this.lSource = new Label();
			this.lExisting = new Label();
			this.lRestriction = new Label();
			this.cbRestriction = new ComboBox();
			this.lNewName = new Label();
			this.tbNewName = new TextBox();
			this.panels = new Panel[6];
			this.SuspendLayout();
			// lMessage
			this.lMessage.FlatStyle = FlatStyle.System;
			this.lMessage.Location = new Point(8, 8);
			this.lMessage.Name = "lMessage";
			this.lMessage.Size = new Size(400, 32);
			// lSource
			this.lSource.FlatStyle = FlatStyle.System;
			this.lSource.Location = new Point(8, 44);
			this.lSource.Name = "lSource";
			this.lSource.Size = new Size(400, 32);
			// lExisting
			this.lExisting.FlatStyle = FlatStyle.System;
			this.lExisting.Location = new Point(8, 80);
			this.lExisting.Name = "lExisting";
			this.lExisting.Size = new Size(400, 32);
			// lRestriction
			this.lRestriction.FlatStyle = FlatStyle.System;
			this.lRestriction.Location = new Point(8, 122);
			this.lRestriction.Name = "lRestriction";
			this.lRestriction.Size = new Size(96, 20);
			this.lRestriction.Text = "Overwrite:";
			// cbRestriction
			this.cbRestriction.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbRestriction.Location = new Point(104, 120);
			this.cbRestriction.Name = "cbRestriction";
			this.cbRestriction.Size = new Size(160, 21);
			this.cbRestriction.TabIndex = 0;
			// lNewName
			this.lNewName.FlatStyle = FlatStyle.System;
			this.lNewName.Location = new Point(8, 152);
			this.lNewName.Name = "lNewName";
			this.lNewName.Size = new Size(96, 20);
			this.lNewName.Text = "New name:";
			// tbNewName
			this.tbNewName.Location = new Point(104, 150);
			this.tbNewName.Name = "tbNewName";
			this.tbNewName.Size = new Size(304, 20);
			this.tbNewName.TabIndex = 1;
			// the button panels: Overwrite, Overwrite All, Skip, Skip All, Rename, Cancel
			for (int i = 0; i < this.panels.Length; i++)
			{
				this.panels[i] = new Panel();
				this.panels[i].Location = new Point(8 + (i % 3) * 136, 184 + (i / 3) * 30);
				this.panels[i].Size = new Size(128, 24);
				this.panels[i].TabIndex = 2 + i;
				this.Controls.Add(this.panels[i]);
			}
			// FileExistsDialog
			this.ClientSize = new Size(416, 244);
			this.Controls.AddRange(new Control[] { this.lMessage, this.lSource, this.lExisting, this.lRestriction, this.cbRestriction, this.lNewName, this.tbNewName });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FileExistsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Confirm Overwrite";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
