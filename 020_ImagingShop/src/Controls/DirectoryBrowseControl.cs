/*
 * Shows one folder path and reports the folders the user picks. A typed path is taken with Enter,
 * or a folder is chosen in a FolderBrowserDialog; in both cases an existing folder goes to
 * PerformDirectoryChanged, which stores it through the Directory property and then raises
 * DirectoryChanged. Setting Directory from outside only updates the field and the text box, so a
 * caller can show a folder without getting its own change back as an event.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using WelmeRa.Controls;

namespace ImagingShop.Controls
{
	/// <summary>
	/// The address line of the Files tab: the current folder, typed (Enter) or chosen with the
	/// browse button (stripe icon 0).
	/// </summary>
	public sealed class DirectoryBrowseControl : UserControl
	{
		private const int STRIPE_INDEX_BROWSE = 0;

		private TextBox tbDirectory;
		private PushButton bBrowse;
		private string directory = "";

		public event FilesTab.DirectoryChangedDelegate DirectoryChanged;

		/// <summary>
		/// The shown folder; setting it raises no event.
		/// </summary>
		public string Directory
		{
			get { return directory; }
			set
			{
				// A null value is stored as an empty string, so the getter and the
				// Directory.Exists checks never see null.
				directory = (value == null) ? "" : value;
				tbDirectory.Text = directory;
			}
		}

		public DirectoryBrowseControl(ImageList imageList)
		{
			this.Name = "DirectoryBrowseControl";
			this.Size = new Size(256, 22);

			// The button starts with empty text and stripe icon 0; Translate fills in its caption
			// later.
			bBrowse = new PushButton("", imageList, STRIPE_INDEX_BROWSE, false);
			bBrowse.Dock = DockStyle.Right;
			bBrowse.Width = 24;
			bBrowse.Parent = this;

			tbDirectory = new TextBox();
			tbDirectory.Dock = DockStyle.Fill;
			tbDirectory.Parent = this;
			// WinForms docks controls from the back of the z-order to the front. Bringing the
			// Fill-docked text box to the front makes the Right-docked 24-pixel button take its
			// place first, and the text box gets the width that is left.
			tbDirectory.BringToFront();

			tbDirectory.KeyDown += new KeyEventHandler(TextBoxOnKeyDown);
			bBrowse.Click += new EventHandler(ButtonBrowseOnClick);
		}

		public void Translate()
		{
			bBrowse.Text = MainClass.Language.Translate("Browse...", Name);
		}

		private void TextBoxOnKeyDown(object obj, KeyEventArgs kea)
		{
			if(kea.KeyCode != Keys.Enter)
				return;
			// Enter is marked handled so it goes no further, whether or not the typed folder
			// exists.
			kea.Handled = true;
			// Spaces around the typed path are dropped, so " pics " is checked as "pics".
			string path = tbDirectory.Text.Trim();
			if(System.IO.Directory.Exists(path))
				PerformDirectoryChanged(path);
			else
			{
				// an unknown folder gives the shown one back
				tbDirectory.Text = directory;
				tbDirectory.SelectAll();
			}
		}

		private void ButtonBrowseOnClick(object obj, EventArgs ea)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.ShowNewFolderButton = true;
			// Only an existing folder is preselected; an empty or stale value leaves the dialog at
			// its default start folder.
			if(System.IO.Directory.Exists(directory))
				dlg.SelectedPath = directory;
			if(dlg.ShowDialog() == DialogResult.OK)
				PerformDirectoryChanged(dlg.SelectedPath);
			dlg.Dispose();
		}

		private void PerformDirectoryChanged(string path)
		{
			// The new path is stored before the event is raised, so handlers that read Directory
			// already see it.
			Directory = path;
			if(DirectoryChanged != null)
				DirectoryChanged(this, path);
		}
	}
}
