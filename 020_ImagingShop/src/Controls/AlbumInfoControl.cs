/*
 * Shows and edits the caption, author, date, description and thumbnail settings of one or more
 * albums, with a live preview of the album thumbnail. The constructor prefills a field only when
 * all given albums share its value, so mixed values start blank or unselected. Edits feed
 * UpdateView, which enables the mask and preview panels, and UpdateThumbnail, which copies the
 * fields into a single DirectoryThumbnail shown by a ThumbnailControl. ApplyChanges writes back
 * only what the user set and then saves each album.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using WelmeRa.Components;
using WelmeRa.Controls;

namespace ImagingShop.Controls
{
	public sealed class AlbumInfoControl : UserControl, IInfoProviderControl
	{
		/// <summary>
		/// Sizes reported to the host through DefaultWidth and DefaultHeight; the designer uses the
		/// same width but a height of 424.
		/// </summary>
		private const int DEFAULT_WIDTH = 352;
		private const int DEFAULT_HEIGHT = 456;

		private Label label1;
		private TextBox tbCaption;
		private TextBox tbAuthor;
		private Label label2;
		private TextBox tbDate;
		private Label label3;
		private TextBox tbDescription;
		private Label label4;
		private GroupBox groupBox1;
		private Label label6;
		private RadioButton rbNoThumbnail;
		private RadioButton rbMask;
		private CheckBox chbSpecific;
		private TextBox tbPreviewFilename;
		private Panel pPreviewBrowse;
		private TextBox tbMaskFilename;
		private Panel pMaskBrowse;
		private Panel pMask;
		private Panel pPreview;
		private RadioButton rbPreview;
		private Panel pThumbPreview;

		 // Required designer variable.
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Albums being edited; the constructor and several handlers read albumInfo[0], so the
		/// array must hold at least one album.
		/// </summary>
		private AlbumInfo[] albumInfo;
		private DateTimeValidator dateTimeValidator;
		private TextBoxValidator textBoxValidator;

		private ThumbnailControl thumbnailCtrl;
		private DirectoryThumbnail directoryThumbnail;

		/// <summary>
		/// Singular when exactly one album is edited, plural otherwise, translated for this
		/// control.
		/// </summary>
		public string TabName
		{
			get
			{ return MainClass.Language.Translate((albumInfo.Length == 1 ? "Album" : "Albums"), Name); }
		}

		public int DefaultWidth
		{ get  { return DEFAULT_WIDTH;  }  }

		public int DefaultHeight
		{ get  { return DEFAULT_HEIGHT; } }

		public bool StretchMe
		{ get  { return false;  }  }

		public AlbumInfoControl(AlbumInfo[] albumInfo)
		{
			InitializeComponent();
			this.albumInfo = albumInfo;

			// init thumbnail control
			thumbnailCtrl = new ThumbnailControl();
			thumbnailCtrl.Dock = DockStyle.Fill;
			thumbnailCtrl.Parent = pThumbPreview;
			thumbnailCtrl.SelectionMode = ThumbnailSelectionMode.None;
			thumbnailCtrl.ShowScrollBar = false;

			// init directory thumbnail
			directoryThumbnail = new DirectoryThumbnail(albumInfo[0].Path, true);
			// The preview thumbnail is built from the first album's path with info loading off;
			// its caption, date and mask come only from the form through UpdateThumbnail.
			directoryThumbnail.Enabled = false;
			directoryThumbnail.LoadInfo = false;
			directoryThumbnail.ThumbnailControl = thumbnailCtrl;

			// insert buttons for browsing files
			PushButton pb = new PushButton("...");
			pb.Dock = DockStyle.Fill;
			pb.Parent = pMaskBrowse;
			PushButton bp = new PushButton("...");
			bp.Dock = DockStyle.Fill;
			bp.Parent = pPreviewBrowse;

			// Both date messages embed today's date in short format as an example of the expected
			// input.
			string validMessage = "Insert a valid date\n(e.g. " + DateTime.Now.ToShortDateString() + ")";
			string invalidMessage = "Invalid date\n(correct is e.g. " + DateTime.Now.ToShortDateString() + ")";
			dateTimeValidator = new DateTimeValidator(validMessage, invalidMessage);
			textBoxValidator = new TextBoxValidator();
			textBoxValidator.SetValidator(tbDate, dateTimeValidator);

			// For each field the albums' values are pushed onto one stack and checked for
			// sameness; only a shared value is copied into the control, so with differing albums
			// the text box stays empty and, for MaskType, no radio button is checked.
			Services.SameValuesChecker checker = new Services.SameValuesChecker();
			Stack stk = new Stack();

			foreach (AlbumInfo album in albumInfo)
				stk.Push(album.Caption);
			if (checker.Check(stk))
				tbCaption.Text = albumInfo[0].Caption;

			foreach (AlbumInfo album in albumInfo)
				stk.Push(album.Author);
			if (checker.Check(stk))
				tbAuthor.Text = albumInfo[0].Author;

			foreach (AlbumInfo album in albumInfo)
				stk.Push(album.Date.ToShortDateString());
			if (checker.Check(stk))
				tbDate.Text = albumInfo[0].Date.ToShortDateString();

			foreach (AlbumInfo album in albumInfo)
				stk.Push(album.Description);
			if (checker.Check(stk))
				tbDescription.Text = albumInfo[0].Description;

			foreach (AlbumInfo album in albumInfo)
				stk.Push(album.MaskType);

			if (checker.Check(stk))
				switch (albumInfo[0].MaskType)
			{
				case MaskType.None:    rbNoThumbnail.Checked = true; break;
				case MaskType.Mask:    rbMask.Checked = true; break;
				case MaskType.Preview: rbPreview.Checked = true; break;
			}

			foreach (AlbumInfo album in albumInfo)
				stk.Push(album.SpecificPreview);
			// Mixed values put the three-state box into Indeterminate, which ApplyChanges treats
			// as "keep each album's own value". Only then is the box three-state: Mono's box goes
			// from unchecked to indeterminate on a click.
			if (checker.Check(stk))
				chbSpecific.Checked = albumInfo[0].SpecificPreview;
			else
				chbSpecific.CheckState = CheckState.Indeterminate;
			chbSpecific.ThreeState = chbSpecific.CheckState == CheckState.Indeterminate;

			foreach (AlbumInfo album in albumInfo)
				stk.Push(album.MaskFile);
			if (checker.Check(stk))
				tbMaskFilename.Text = albumInfo[0].MaskFile;

			// The preview file is per album, so with several albums it can't be shown or browsed;
			// bp is disabled along with the text box, and UpdateView keeps pPreview disabled.
			if (albumInfo.Length == 1)
				tbPreviewFilename.Text = albumInfo[0].PreviewFile;
			else
				tbPreviewFilename.Enabled = false;
				
			bp.Enabled = (albumInfo.Length == 1);

			MainClass.Language.Translate(this, Name);

			// add events
			rbNoThumbnail.Click   += new EventHandler(UpdateView);
			rbMask.Click          += new EventHandler(UpdateView);
			rbPreview.Click       += new EventHandler(UpdateView);
			chbSpecific.Click     += new EventHandler(UpdateView);

			rbNoThumbnail.Click   += new EventHandler(UpdateThumbnail);
			rbMask.Click          += new EventHandler(UpdateThumbnail);
			rbPreview.Click       += new EventHandler(UpdateThumbnail);
			tbCaption.TextChanged += new EventHandler(UpdateThumbnail);
			tbAuthor.TextChanged  += new EventHandler(UpdateThumbnail);
			tbDate.TextChanged    += new EventHandler(UpdateThumbnail);
			tbDescription.TextChanged += new EventHandler(UpdateThumbnail);

			pb.Click += new EventHandler(ButtonBrowseMaskOnClick);
			bp.Click += new EventHandler(ButtonBrowsePreviewOnClick);

			// update view
			UpdateView(this, EventArgs.Empty);
			// Runs once so the preview matches the prefilled values; true forces the thumbnail
			// image to load.
			UpdateThumbnail(true);
		}

		/// <summary>
		/// Runs every validator registered on textBoxValidator, here only the date check on tbDate.
		/// </summary>
		public bool Validate(ref string message)
		{
			return textBoxValidator.ValidateAll(this, ref message);
		}

		/// <summary>
		/// Text boxes overwrite only when Modified, so a field left blank because albums differed
		/// keeps each album's own value. With no radio button checked the mask type is left as is,
		/// and empty filename boxes never clear an album's file. All albums are updated first, then
		/// each is saved.
		/// </summary>
		public void ApplyChanges()
		{
			foreach (AlbumInfo album in albumInfo)
			{
				if (tbCaption.Modified)
					album.Caption = tbCaption.Text;
				if (tbAuthor.Modified)
					album.Author = tbAuthor.Text;
				if (tbDate.Modified)
					album.Date = dateTimeValidator.ParseDateTime(tbDate.Text, null);
				if (tbDescription.Modified)
					album.Description = tbDescription.Text;

				if (rbNoThumbnail.Checked)
				{
					album.MaskType = MaskType.None;
				}
				else if (rbMask.Checked)
				{
					album.MaskType = MaskType.Mask;
				}
				else if (rbPreview.Checked)
				{
					album.MaskType = MaskType.Preview;
				}

				if (chbSpecific.CheckState != CheckState.Indeterminate)
					album.SpecificPreview = chbSpecific.Checked;
				if (tbMaskFilename.Text != "")
					album.MaskFile = tbMaskFilename.Text;
				if (tbPreviewFilename.Text != "")
					album.PreviewFile = tbPreviewFilename.Text;

		}
			foreach (AlbumInfo album in albumInfo)
				album.SaveChanges();
	}

		public void CancelChanges()
		{ }

		public void SetDefaults()
		{ }

		/// <summary>
		/// The mask panel follows its radio button; the preview panel also needs exactly one album.
		/// </summary>
		private void UpdateView(object obj, EventArgs ea)
		{
			pMask.Enabled = rbMask.Checked;
			pPreview.Enabled = (albumInfo.Length == 1 && rbPreview.Checked);
		}

		/// <summary>
		/// Only clicks on the three radio buttons reload the thumbnail image; text edits just
		/// update its caption, author and date.
		/// </summary>
		private void UpdateThumbnail(object obj, EventArgs ea)
		{
			UpdateThumbnail(obj == rbNoThumbnail || obj == rbMask || obj == rbPreview);
		}

		private void UpdateThumbnail(bool image)
		{
			directoryThumbnail.IsAlbum = true;
			directoryThumbnail.Caption = tbCaption.Text;
			directoryThumbnail.Author = tbAuthor.Text;
			directoryThumbnail.HasDateAlbum = true;
			// A date that doesn't parse, such as one still being typed, falls back to the current
			// time.
			try
			{
				DateTime dt = dateTimeValidator.ParseDateTime(tbDate.Text, null);
				directoryThumbnail.DateAlbum = dt;
				directoryThumbnail.Date = dt;
			}
			catch
			{
				directoryThumbnail.DateAlbum = DateTime.Now;
				directoryThumbnail.Date = DateTime.Now;
			}

			if (rbNoThumbnail.Checked)
			{
				directoryThumbnail.MaskType = MaskType.None;
				directoryThumbnail.MaskFile = "";
			}
			else if (rbMask.Checked)
			{
				directoryThumbnail.MaskType = MaskType.Mask;
				directoryThumbnail.MaskFile = tbMaskFilename.Text;
			}
			else
			{
				// Reached for rbPreview and also when no radio button is checked.
				directoryThumbnail.MaskType = MaskType.Preview;
				directoryThumbnail.PreviewFile = tbPreviewFilename.Text;
			}

			// true refreshes and reloads the image; false only sets the state to Loaded.
			if (image)
			{
				directoryThumbnail.RefreshThumbnail();
				directoryThumbnail.LoadThumbnail();
			}
			else
				 directoryThumbnail.State = ThumbnailState.Loaded;
		}

		private void ButtonBrowseMaskOnClick(object obj, EventArgs ea)
		{
			string caption = MainClass.Language.Translate("Masks", Name);
			string path = Application.StartupPath + @"\Masks\";
			string pathImage = "";

			if (SelectImage(caption, path, ref pathImage))
			{
				// The box shows only the file name while Tag keeps the full path; ApplyChanges
				// stores the Text, so albums receive only the name.
				tbMaskFilename.Text = System.IO.Path.GetFileName(pathImage);
				tbMaskFilename.Tag = pathImage;
				UpdateThumbnail(true);
			}
		}

		private void ButtonBrowsePreviewOnClick(object obj, EventArgs ea)
		{
			string caption = MainClass.Language.Translate("Images", Name);
			string path = albumInfo[0].Path;
			string pathImage = "";

			if (SelectImage(caption, path, ref pathImage))
			{
				tbPreviewFilename.Text = System.IO.Path.GetFileName(pathImage);
				tbPreviewFilename.Tag = pathImage;
				UpdateThumbnail(true);
			}
		}

		/// <summary>
		/// Returns true and sets pathImage only when the dialog closes with OK; on any other result
		/// pathImage keeps its value. The dialog is disposed after Path is read.
		/// </summary>
		private bool SelectImage(string caption, string path, ref string pathImage)
		{
			Dialogs.ThumbnailControlDialog d = new Dialogs.ThumbnailControlDialog(caption, path, false);
			bool b = (d.ShowDialog() == DialogResult.OK);
			if (b)
				pathImage = d.Path;
			d.Dispose();
			return b;
		}

		protected override void OnHandleCreated(EventArgs ea)
		{
			base.OnHandleCreated(ea);

			// A new collection holding only directoryThumbnail is assigned once the handle exists.
			ThumbnailCollection thc = new ThumbnailCollection();
			thc.Add(directoryThumbnail);
			thumbnailCtrl.Thumbnails = thc;
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{ components.Dispose(); }
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout; pMaskBrowse and pPreviewBrowse are empty hosts for the browse buttons
		/// and pThumbPreview for the thumbnail control, all filled in the constructor. chbSpecific
		/// starts three-state here, but the constructor resets ThreeState from the loaded values.
		/// </summary>
		private void InitializeComponent()
		{
			label1 = new Label();
			tbCaption = new TextBox();
			tbAuthor = new TextBox();
			label2 = new Label();
			tbDate = new TextBox();
			label3 = new Label();
			tbDescription = new TextBox();
			label4 = new Label();
			groupBox1 = new GroupBox();
			pThumbPreview = new Panel();
			pMask = new Panel();
			tbMaskFilename = new TextBox();
			pMaskBrowse = new Panel();
			pPreview = new Panel();
			tbPreviewFilename = new TextBox();
			pPreviewBrowse = new Panel();
			chbSpecific = new CheckBox();
			label6 = new Label();
			rbPreview = new RadioButton();
			rbMask = new RadioButton();
			rbNoThumbnail = new RadioButton();
			groupBox1.SuspendLayout();
			pMask.SuspendLayout();
			pPreview.SuspendLayout();
			SuspendLayout();
			// 
			// label1
			// 
			label1.FlatStyle = FlatStyle.System;
			label1.Location = new Point(8, 8);
			label1.Name = "label1";
			label1.Size = new Size(80, 23);
			label1.TabIndex = 0;
			label1.Text = "Caption:";
			// 
			// tbCaption
			// 
			tbCaption.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			tbCaption.Location = new Point(88, 8);
			tbCaption.Name = "tbCaption";
			tbCaption.Size = new Size(256, 20);
			tbCaption.TabIndex = 1;
			tbCaption.Text = "";
			// 
			// tbAuthor
			// 
			tbAuthor.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			tbAuthor.Location = new Point(88, 32);
			tbAuthor.Name = "tbAuthor";
			tbAuthor.Size = new Size(256, 20);
			tbAuthor.TabIndex = 3;
			tbAuthor.Text = "";
			// 
			// label2
			// 
			label2.FlatStyle = FlatStyle.System;
			label2.Location = new Point(8, 32);
			label2.Name = "label2";
			label2.Size = new Size(80, 23);
			label2.TabIndex = 2;
			label2.Text = "Author:";
			// 
			// tbDate
			// 
			tbDate.Location = new Point(88, 56);
			tbDate.Name = "tbDate";
			tbDate.Size = new Size(96, 20);
			tbDate.TabIndex = 5;
			tbDate.Text = "";
			// 
			// label3
			// 
			label3.FlatStyle = FlatStyle.System;
			label3.Location = new Point(8, 56);
			label3.Name = "label3";
			label3.Size = new Size(80, 23);
			label3.TabIndex = 4;
			label3.Text = "Date:";
			// 
			// tbDescription
			// 
			tbDescription.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			tbDescription.Location = new Point(88, 80);
			tbDescription.Name = "tbDescription";
			tbDescription.Size = new Size(256, 20);
			tbDescription.TabIndex = 7;
			tbDescription.Text = "";
			// 
			// label4
			// 
			label4.FlatStyle = FlatStyle.System;
			label4.Location = new Point(8, 80);
			label4.Name = "label4";
			label4.Size = new Size(80, 23);
			label4.TabIndex = 6;
			label4.Text = "Description:";
			// 
			// groupBox1
			// 
			groupBox1.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			groupBox1.Controls.Add(pThumbPreview);
			groupBox1.Controls.Add(pMask);
			groupBox1.Controls.Add(pPreview);
			groupBox1.Controls.Add(label6);
			groupBox1.Controls.Add(rbPreview);
			groupBox1.Controls.Add(rbMask);
			groupBox1.Controls.Add(rbNoThumbnail);
			groupBox1.FlatStyle = FlatStyle.System;
			groupBox1.Location = new Point(8, 112);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new Size(336, 304);
			groupBox1.TabIndex = 10;
			groupBox1.TabStop = false;
			groupBox1.Text = "Thumbnail";
			// 
			// pThumbPreview
			// 
			pThumbPreview.BackColor = SystemColors.Control;
			pThumbPreview.BorderStyle = BorderStyle.FixedSingle;
			pThumbPreview.Location = new Point(160, 136);
			pThumbPreview.Name = "pThumbPreview";
			pThumbPreview.Size = new Size(156, 154);
			pThumbPreview.TabIndex = 13;
			// 
			// pMask
			// 
			pMask.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			pMask.Controls.Add(tbMaskFilename);
			pMask.Controls.Add(pMaskBrowse);
			pMask.Location = new Point(160, 48);
			pMask.Name = "pMask";
			pMask.Size = new Size(160, 24);
			pMask.TabIndex = 12;
			// 
			// tbMaskFilename
			// 
			tbMaskFilename.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			tbMaskFilename.Location = new Point(0, 0);
			tbMaskFilename.Name = "tbMaskFilename";
			tbMaskFilename.ReadOnly = true;
			tbMaskFilename.Size = new Size(128, 20);
			tbMaskFilename.TabIndex = 10;
			tbMaskFilename.Text = "";
			// 
			// pMaskBrowse
			// 
			pMaskBrowse.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
			pMaskBrowse.Location = new Point(136, 0);
			pMaskBrowse.Name = "pMaskBrowse";
			pMaskBrowse.Size = new Size(24, 24);
			pMaskBrowse.TabIndex = 11;
			// 
			// pPreview
			// 
			pPreview.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			pPreview.Controls.Add(tbPreviewFilename);
			pPreview.Controls.Add(pPreviewBrowse);
			pPreview.Controls.Add(chbSpecific);
			pPreview.Location = new Point(32, 96);
			pPreview.Name = "pPreview";
			pPreview.Size = new Size(288, 24);
			pPreview.TabIndex = 9;
			// 
			// tbPreviewFilename
			// 
			tbPreviewFilename.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			tbPreviewFilename.Location = new Point(128, 0);
			tbPreviewFilename.Name = "tbPreviewFilename";
			tbPreviewFilename.ReadOnly = true;
			tbPreviewFilename.Size = new Size(128, 20);
			tbPreviewFilename.TabIndex = 7;
			tbPreviewFilename.Text = "";
			// 
			// pPreviewBrowse
			// 
			pPreviewBrowse.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
			pPreviewBrowse.Location = new Point(264, 0);
			pPreviewBrowse.Name = "pPreviewBrowse";
			pPreviewBrowse.Size = new Size(24, 24);
			pPreviewBrowse.TabIndex = 8;
			// 
			// chbSpecific
			// 
			chbSpecific.FlatStyle = FlatStyle.System;
			chbSpecific.Location = new Point(0, 0);
			chbSpecific.Name = "chbSpecific";
			chbSpecific.Size = new Size(120, 24);
			chbSpecific.TabIndex = 4;
			chbSpecific.Text = "choose specific";
			chbSpecific.ThreeState = true;
			// 
			// label6
			// 
			label6.FlatStyle = FlatStyle.System;
			label6.Location = new Point(16, 136);
			label6.Name = "label6";
			label6.Size = new Size(136, 23);
			label6.TabIndex = 5;
			label6.Text = "Preview:";
			// 
			// rbPreview
			// 
			rbPreview.FlatStyle = FlatStyle.System;
			rbPreview.Location = new Point(16, 72);
			rbPreview.Name = "rbPreview";
			rbPreview.Size = new Size(136, 24);
			rbPreview.TabIndex = 2;
			rbPreview.Text = "image preview";
			// 
			// rbMask
			// 
			rbMask.FlatStyle = FlatStyle.System;
			rbMask.Location = new Point(16, 48);
			rbMask.Name = "rbMask";
			rbMask.Size = new Size(136, 24);
			rbMask.TabIndex = 1;
			rbMask.Text = "mask";
			// 
			// rbNoThumbnail
			// 
			rbNoThumbnail.FlatStyle = FlatStyle.System;
			rbNoThumbnail.Location = new Point(16, 24);
			rbNoThumbnail.Name = "rbNoThumbnail";
			rbNoThumbnail.Size = new Size(136, 24);
			rbNoThumbnail.TabIndex = 0;
			rbNoThumbnail.Text = "no thumbnail";
			// 
			// AlbumInfoControl
			// 
			Controls.Add(groupBox1);
			Controls.Add(tbDescription);
			Controls.Add(label4);
			Controls.Add(tbDate);
			Controls.Add(label3);
			Controls.Add(tbAuthor);
			Controls.Add(label2);
			Controls.Add(tbCaption);
			Controls.Add(label1);
			Name = "AlbumInfoControl";
			Size = new Size(AlbumInfoControl.DEFAULT_WIDTH, 424);
			groupBox1.ResumeLayout(false);
			pMask.ResumeLayout(false);
			pPreview.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
