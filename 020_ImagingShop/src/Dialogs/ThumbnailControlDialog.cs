/*
 * Shows the images of one folder as thumbnails in a single-selection ThumbnailControl, with its
 * subfolders as well when showDirectories is set, and lets the user pick one image file. Path
 * follows the selection and holds a file only while exactly one image thumbnail is selected; OK is
 * enabled only then. Opening an image sets Path and closes with OK. A directory change reloads the
 * view through ShowDirectory, which builds a new ThumbnailCollection each time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using WelmeRa.Forms;

using ImagingShop.Controls;
using ImagingShop.Services;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Picks one image of a folder from its thumbnails; Path is the chosen file after OK.
	/// </summary>
	public sealed class ThumbnailControlDialog : System.Windows.Forms.Form
	{
		private ThumbnailControl thumbnailCtrl;
		private Panel pThumbnails;
		private Panel pOK;
		private Panel pCancel;
		private FenviriaForm fenviriaForm;
		private bool showDirectories;
		/// <summary>
		/// Path is set on selection, not on OK, so after Cancel it can still hold the last selected
		/// file; callers need to check DialogResult.
		/// </summary>
		private string path = "";

		/// <summary>
		/// The chosen image file.
		/// </summary>
		public string Path
		{
			get { return path; }
		}

		/// <summary>
		/// showDirectories lists the subfolders too; a double click on one opens it.
		/// </summary>
		public ThumbnailControlDialog(string caption, string directory, bool showDirectories)
		{
			this.showDirectories = showDirectories;
			this.Name = "ThumbnailControlDialog";
			this.Text = caption;
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(560, 400);
			this.MinimumSize = new Size(320, 240);

			pThumbnails = new Panel();
			pThumbnails.BorderStyle = BorderStyle.Fixed3D;
			pThumbnails.Bounds = new Rectangle(8, 8, 544, 352);
			pThumbnails.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			pThumbnails.Parent = this;

			pOK = new Panel();
			pOK.Bounds = new Rectangle(396, 368, 74, 24);
			pOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			pOK.Parent = this;
			pCancel = new Panel();
			pCancel.Bounds = new Rectangle(478, 368, 74, 24);
			pCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			pCancel.Parent = this;
			fenviriaForm = new FenviriaForm(this, pOK, pCancel, null, null);

			thumbnailCtrl = new ThumbnailControl();
			thumbnailCtrl.SelectionMode = ThumbnailSelectionMode.Single;
			thumbnailCtrl.Dock = DockStyle.Fill;
			thumbnailCtrl.Parent = pThumbnails;

			MainClass.Language.Translate(this, this.Name);

			thumbnailCtrl.SelectionChanged += new EventHandler(ThumbnailControlOnSelectionChanged);
			thumbnailCtrl.OpenImage += new ThumbnailControl.OpenFileDelegate(ThumbnailControlOnOpenImage);
			thumbnailCtrl.DirectoryChanged += new FilesTab.DirectoryChangedDelegate(ThumbnailControlOnDirectoryChanged);

			// The folder is loaded last, after the event handlers are attached.
			ShowDirectory(directory);
		}

		private void ShowDirectory(string directory)
		{
			ThumbnailCollection thumbnails = new ThumbnailCollection();
			// A folder that does not exist yields an empty view instead of an exception.
			if(Directory.Exists(directory))
			{
				if(showDirectories)
				{
					string[] dirs = Directory.GetDirectories(directory);
					// Subfolders come before the files, and both are sorted ordinally without
					// regard to case.
					Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
					foreach(string dir in dirs)
						thumbnails.Add(new DirectoryThumbnail(dir, true));
				}
				string[] files = null;
				new ImageFileService().GetImageFiles(directory, false, ref files);
				// The service can leave files null, which leaves only the folders in the view.
				if(files != null)
				{
					Array.Sort(files, StringComparer.OrdinalIgnoreCase);
					foreach(string file in files)
						thumbnails.Add(new ImageThumbnail(file, true));
				}
			}
			thumbnailCtrl.Thumbnails = thumbnails;
		}

		private void ThumbnailControlOnSelectionChanged(object obj, EventArgs ea)
		{
			ThumbnailCollection sel = thumbnailCtrl.SelectedThumbnails;
			// A selected folder, or no selection at all, clears Path and so turns OK off.
			path = (sel.Count == 1 && sel[0] is ImageThumbnail) ? sel[0].Path : "";
			fenviriaForm.ButtonOK.Enabled = path != "";
		}

		private void ThumbnailControlOnOpenImage(string file)
		{
			path = file;
			this.DialogResult = DialogResult.OK;
		}

		private void ThumbnailControlOnDirectoryChanged(object obj, string directory)
		{
			ShowDirectory(directory);
		}
	}
}
