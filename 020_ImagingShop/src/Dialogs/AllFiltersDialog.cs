/*
 * Shows a dialog that lists, as preview thumbnails, every plugin whose command is an
 * ImageCommandSingle, each rendered from a small copy of the given picture. Thumbnails are grouped
 * in a list box by their translated category, sorted by category, and followed by a combined "All
 * Filters" group. Picking a group swaps the control's thumbnail collection, and picking a
 * thumbnail enables OK, Set and About and stores it in FilterThumbnail for the caller. Set opens
 * the plugin's settings and refreshes the preview on OK, and opening a thumbnail closes the dialog
 * with OK. The dialog owns the sample bitmap and disposes it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Controls;
using WelmeRa.Forms;
using ImagingShop.Controls;
using ImagingShop.Services;
using Languages;
using Pictures;
using ViewerControls;

namespace ImagingShop.Dialogs {
	public sealed class AllFiltersDialog : Form {
		private const string FILE_ICON = "Dialog.AllFilters.ico";

		private ListBox lbGroups;
		private Panel pThumbnails;

		private Panel pSet;
		private Panel pOK;
		private Panel pCancel;
		private Panel pAbout;

		private Container components;

		// Controls

		private FenviriaForm fenviriaForm;

		private ThumbnailControl thumbnailCtrl;

		// Tools

		private Bitmap sample;

		// Controls

		private PushButton bSet;
		private PushButton bAbout;

		// ################################################################
		//
		// Properties
		//
		// ################################################################

		public FilterThumbnail FilterThumbnail {
			get {
				return filterThumbnail;
			}
		}
		/// <summary>
		/// UpdateState sets this to the first selected thumbnail, or to null when nothing is
		/// selected, so after OK the caller reads the current choice.
		/// </summary>
		private FilterThumbnail filterThumbnail;
		
		// ################################################################
		//
		// Constructors & Destructors
		//
		// ################################################################

		public AllFiltersDialog(Picture picture) {
			InitializeComponent();

			SafeLoader loader = new SafeLoader();
			Icon = loader.LoadIcon(System.Windows.Forms.Application.StartupPath + "\\Data\\" + FILE_ICON);
			loader = null;

			// UpdateState enables and disables the ButtonOK that this helper provides.
			fenviriaForm = new FenviriaForm(this, pOK, pCancel, null, null);

			// Thumbnails
			this.thumbnailCtrl = new ThumbnailControl();
			// The same FilterThumbnail objects sit both in their category group and in the All
			// Filters group, and they are swapped in and out of the control as groups change.
			thumbnailCtrl.AutoDisposeThumbnails = false;
			thumbnailCtrl.Dock = DockStyle.Fill;
			thumbnailCtrl.Parent = pThumbnails;
			thumbnailCtrl.SelectionMode = ThumbnailSelectionMode.Single;

			// Others
			bSet = new PushButton("Set...");
			bSet.Dock = DockStyle.Fill;
			bSet.Parent = pSet;

			bAbout = new PushButton("About Plugin...");
			bAbout.Dock = DockStyle.Fill;
			bAbout.Parent = pAbout;

			// Copy image thumbnail...
			Size iso_size = IsotropicSize.GetIsotropicSize(picture.Bitmap.Size, new Size(thumbnailCtrl.ThumbnailPainter.ThumbnailImageWidth, thumbnailCtrl.ThumbnailPainter.ThumbnailImageHeight), false);
			sample = new Bitmap(iso_size.Width, iso_size.Height, PixelFormat.Format32bppPArgb);

			ImageAttributes ia = new ImageAttributes();
			// TileFlipXY mirrors edge pixels when bicubic sampling reaches past the source border,
			// which keeps the edges of the scaled sample from fading.
			ia.SetWrapMode(WrapMode.TileFlipXY);

			Graphics graphics = Graphics.FromImage(sample);

			graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
			graphics.DrawImage(picture.Bitmap, new Rectangle(0, 0, sample.Width, sample.Height), 0, 0, picture.Bitmap.Width, picture.Bitmap.Height, GraphicsUnit.Pixel, ia);
			
			graphics.Dispose();
			ia.Dispose();

			// Rellenar los grupos...
			ArrayList groups = new ArrayList();

			Language lang;
			Stream stream;
			string _name, _category;
			bool isFilter;

			// Name and category start untranslated; if the language stream is missing or loading
			// fails, the exception is swallowed and the untranslated strings are kept.
			foreach (Plugin plugin in PluginService.Plugins) {
				lang = new Language();
				stream = null;
				_name = plugin.Instance.Name;
				_category = plugin.Instance.Category;

				try {
					stream = plugin.Instance.GetLanguageStream(MainClass.RegSettings.appLanguage);

					if ((stream != null) && (!stream.Equals(Stream.Null))) {
						lang.Load(stream);
						_name = lang.Translate(_name, plugin.Instance.GroupName);
						_category = lang.Translate(_category, plugin.Instance.GroupName);
					}
				} catch {
				} finally {
					if ((stream != null) && (!stream.Equals(Stream.Null))) {
						stream.Close();
					}
				}

				// A command is created only to test its type; plugins whose command is not an
				// ImageCommandSingle are left out.
				ImageCommand cmd = plugin.Instance.CreateCommand(lang);
				isFilter = cmd is ImageCommandSingle;
				cmd = null;

				if (isFilter) {
					// Groups are re-sorted after every insertion, so BinarySearch always runs on a
					// sorted list; a non-negative index means the category already has a group.
					int index = groups.BinarySearch(_category);
					FilterThumbnail thumbnail = new FilterThumbnail(plugin, _name, lang, sample);

					if ((index < 0) || (index >= groups.Count)) {
						// Agregar el nuevo grupo...

						FilterListBoxItem item = new FilterListBoxItem(_category);
						item.thumbnails.Add(thumbnail);

						groups.Add(item);
						groups.Sort();
					} else {
						// Agregar nombre al grupo existente...
						((FilterListBoxItem) groups[index]).thumbnails.Add(thumbnail);
					}
				}
			}

			foreach (FilterListBoxItem item in groups) {
				item.thumbnails.Sort();
			}

			lbGroups.Items.AddRange(groups.ToArray());

			// The combined group is appended after the sorted categories, so it is last; it is
			// built only when at least one category exists. Index 0 selects the first category
			// before the handlers are attached, so OnHandleCreated loads its thumbnails.
			if (lbGroups.Items.Count > 0) {
				FilterListBoxItem item = new FilterListBoxItem(MainClass.Language.Translate("All Filters", Name));

				foreach (FilterListBoxItem item2 in lbGroups.Items) {
					item.thumbnails.AddRange(item2.thumbnails);
				}

				lbGroups.Items.Add(item);
				lbGroups.SelectedIndex = 0;
			}

			MainClass.Language.Translate(this, Name);

			// Handlers run in the order they are added, so the thumbnails are swapped before
			// UpdateState reads the selection.
			lbGroups.SelectedIndexChanged += new EventHandler(ListBoxGroupsOnSelectedIndexChanged);
			lbGroups.SelectedIndexChanged += new EventHandler(UpdateState);

			this.thumbnailCtrl.OpenImage += new ImagingShop.Controls.ThumbnailControl.OpenFileDelegate(ThumbnailControlOnOpenImage);
			this.thumbnailCtrl.SelectionChanged += new EventHandler(UpdateState);

			bSet.Click += new EventHandler(ButtonSetOnClick);
			bAbout.Click += new EventHandler(ButtonAboutOnClick);

			// This first call, with no selection yet, starts OK, Set and About disabled.
			UpdateState(this, EventArgs.Empty);
		}
		
		// ################################################################
		//
		// Implementation
		//
		// ################################################################

		private void UpdateState(object obj, EventArgs ea) {
			ThumbnailCollection sel = this.thumbnailCtrl.SelectedThumbnails;

			if ((sel == null) || (sel.Count == 0)) {
				this.filterThumbnail = null;

				this.fenviriaForm.ButtonOK.Enabled = false;
				this.bAbout.Enabled = false;
				this.bSet.Enabled = false;
			} else {
				this.filterThumbnail = (FilterThumbnail) sel[0];
                
				this.fenviriaForm.ButtonOK.Enabled = true;
				// About is enabled only when the plugin reports that it has an about box.
				this.bAbout.Enabled = this.filterThumbnail.Plugin.Instance.AboutBox;
				this.bSet.Enabled = true;
			}
		}
		
		/// <summary>
		/// Cambian los nombres de filtros disponibles.
		/// </summary>
		private void ListBoxGroupsOnSelectedIndexChanged(object obj, EventArgs ea) {
			if (this.lbGroups.SelectedItem == null) {
				return;
			}

			FilterListBoxItem item = ((FilterListBoxItem) this.lbGroups.SelectedItem);
			this.thumbnailCtrl.Thumbnails = item.thumbnails;
		}

		/// <summary>
		/// The path is ignored; the chosen filter is whatever UpdateState stored for the current
		/// selection.
		/// </summary>
		private void ThumbnailControlOnOpenImage(string path) {
			this.DialogResult = DialogResult.OK;
		}

		private void ButtonSetOnClick(object obj, EventArgs ea) {
			ThumbnailCollection sel = this.thumbnailCtrl.SelectedThumbnails;

			if ((sel == null) || (sel.Count == 0)) {
				return;
			}

			IImageCommandControl control = null;
			FilterThumbnail thumbnail = ((FilterThumbnail) sel[0]);
			
			// A fresh language is loaded for the command, separate from the thumbnail's own
			// PluginLanguage, and load failures leave it empty.
			Language lang = new Language();
			Stream stream = null;

			try {
				stream = thumbnail.Plugin.Instance.GetLanguageStream(MainClass.RegSettings.appLanguage);

				if ((stream != null) && (!stream.Equals(Stream.Null))) {
					lang.Load(stream);
				}
			} catch {
			} finally {
				if ((stream != null) && (!stream.Equals(Stream.Null))) {
					stream.Close();
				}
			}

			// A false result from CreateControl means no settings and shows a warning; a control
			// that is a Form is shown as is, and any other control is wrapped in
			// ImageCommandControlDialog. Only OK re-renders the preview.
			if (!thumbnail.Plugin.Instance.CreateCommand(lang).CreateControl(ref control)) {
				MainClass.Msg.Show(this, "This plugin does not have any settings.", MsgType.Warning, this.Name);
			} else if (control is Form) {
				if (((Form) control).ShowDialog() == DialogResult.OK) {
					thumbnail.RefreshThumbnail();
				}

				((Form) control).Dispose();
			} else {
				ImageCommandControlDialog dialog = new ImageCommandControlDialog(control);

				if (dialog.ShowDialog() == DialogResult.OK) {
					thumbnail.RefreshThumbnail();
				}

				dialog.Dispose();
			}
		}

		private void ButtonAboutOnClick(object obj, EventArgs ea) {
			ThumbnailCollection sel = this.thumbnailCtrl.SelectedThumbnails;

			if ((sel == null) || (sel.Count == 0)) {
				return;
			}

			FilterThumbnail thumbnail = ((FilterThumbnail) sel[0]);

			if (thumbnail.Plugin.Instance.AboutBox) {
				Form form = thumbnail.Plugin.Instance.CreateAboutBox(thumbnail.PluginLanguage);
				form.ShowDialog();
				form.Dispose();
			}
		}

		protected override void OnHandleCreated(EventArgs ea) {
			base.OnHandleCreated(ea);
			// This loads the group selected in the constructor, which was set before the
			// SelectedIndexChanged handlers existed.
			ListBoxGroupsOnSelectedIndexChanged(this, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// The thumbnails are not disposed here, only the shared sample they were rendered
				// from.
				if (this.sample != null) {
					this.sample.Dispose();
				}

				if (this.components != null) {
					this.components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.lbGroups = new System.Windows.Forms.ListBox();
			this.pThumbnails = new System.Windows.Forms.Panel();
			this.pSet = new System.Windows.Forms.Panel();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.pAbout = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// lbGroups
			// 
			this.lbGroups.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left));
			this.lbGroups.IntegralHeight = false;
			this.lbGroups.Location = new System.Drawing.Point(8, 8);
			this.lbGroups.Name = "lbGroups";
			this.lbGroups.Size = new System.Drawing.Size(128, 384);
			this.lbGroups.TabIndex = 0;
			// 
			// pThumbnails
			// 
			this.pThumbnails.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.pThumbnails.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pThumbnails.Location = new System.Drawing.Point(144, 8);
			this.pThumbnails.Name = "pThumbnails";
			this.pThumbnails.Size = new System.Drawing.Size(512, 384);
			this.pThumbnails.TabIndex = 1;
			// 
			// pSet
			// 
			this.pSet.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.pSet.Location = new System.Drawing.Point(424, 400);
			this.pSet.Name = "pSet";
			this.pSet.Size = new System.Drawing.Size(74, 24);
			this.pSet.TabIndex = 2;
			// 
			// pOK
			// 
			this.pOK.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.pOK.Location = new System.Drawing.Point(504, 400);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 3;
			// 
			// pCancel
			// 
			this.pCancel.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.pCancel.Location = new System.Drawing.Point(584, 400);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 4;
			// 
			// pAbout
			// 
			this.pAbout.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.pAbout.Location = new System.Drawing.Point(144, 400);
			this.pAbout.Name = "pAbout";
			this.pAbout.Size = new System.Drawing.Size(148, 24);
			this.pAbout.TabIndex = 5;
			// 
			// AllFiltersDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(664, 430);
			this.Controls.Add(this.pAbout);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.pSet);
			this.Controls.Add(this.pThumbnails);
			this.Controls.Add(this.lbGroups);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(320, 240);
			this.Name = "AllFiltersDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "All Filters";
			this.ResumeLayout(false);
		}
	}
}
