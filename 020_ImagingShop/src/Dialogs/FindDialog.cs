/*
 * Builds a modal search dialog where the user picks a folder, chooses whether to include
 * subdirectories, and ticks any of several criteria pages shown in a checked list box. Each
 * criterion is both an IFindControl and a Control. All of them are docked into one group box, and
 * only the selected one is shown, enabled according to its check mark. CreateSearchData starts
 * from the place and subdirectory flag, then lets each checked criterion add to the query in list
 * order. Closing with OK saves the subdirectory flag and every criterion's checked state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Forms;

using ImagingShop.Services;

namespace ImagingShop.Dialogs
{
	public sealed class FindDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox   tbPlace;
		private System.Windows.Forms.Panel pBrowse;
		private System.Windows.Forms.CheckBox chbSubdirectories;
		private System.Windows.Forms.CheckedListBox chlbCriteria;
		private System.Windows.Forms.Panel pCancel;
		private System.Windows.Forms.GroupBox gbOptions;
		private System.Windows.Forms.Panel pFind;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel pDefaults;
		private System.ComponentModel.Container components = null;

		public FindDialog(string path)
		{
			InitializeComponent();

			bool allowSubdirectories = (bool)MainClass.Settings.GetItemValue(this.Name,
				"AllowSubdirectories", typeof(System.Boolean), true);

			FenviriaForm form = new FenviriaForm(this, pFind, pCancel, pDefaults, null);
			form.ButtonOK.Text = MainClass.Language.Translate("Find", this.Name);

			// The array order becomes the list order, so list index i always matches fcontrols[i];
			// each entry must implement IFindControl and derive from Control, since later loops
			// cast items to both.
			IFindControl[] fcontrols = new IFindControl[] 
			{
				new FindFilesControl(),
				new FindFilePropertiesControl(),
				new FindNotesControl(),
				new FindMetadataControl()
			};

			chlbCriteria.BeginUpdate();
			for (int i = 0; i < fcontrols.Length; i++)
			{
				IFindControl fc = fcontrols[i];
				Control control = (Control)fc;

				control.Dock    = DockStyle.Fill;
				control.Parent  = gbOptions;
				control.Visible = false;

				chlbCriteria.Items.Add(fc);
				// Setting the check by index works because the list starts empty, so the item just
				// added sits at index i.
				chlbCriteria.SetItemChecked(i, fc.IsChecked);
			}
			// No handlers are attached yet, so this selection does not run UpdateView; the
			// explicit call at the end of the constructor does that instead.
			chlbCriteria.SelectedIndex = 0;
			chlbCriteria.EndUpdate();

			ViewerControls.SafeLoader loader = new ViewerControls.SafeLoader();
			ImageList il = loader.LoadImageList(Application.StartupPath + @"\Data\NavigationStripe.png", 16);
			loader = null;

			// If the image list fails to load, a plain "..." button is used instead of the icon
			// button.
			WelmeRa.Controls.PushButton buttonBrowse = (il == null) ? new WelmeRa.Controls.PushButton("...") : new WelmeRa.Controls.PushButton("Browse...", il, 0, false);
			buttonBrowse.Dock = DockStyle.Fill;
			buttonBrowse.Parent = pBrowse;

			tbPlace.Text = path;
			chbSubdirectories.Checked = allowSubdirectories;

			MainClass.Language.Translate(this, Name);
			form.ButtonDefaults.Click += new EventHandler(ButtonDefaultsOnClick);
			buttonBrowse.Click        += new EventHandler(ButtonBrowseOnClick);
			chlbCriteria.SelectedIndexChanged += new EventHandler(CheckedListBoxCriteriaOnSelectedIndexChanged);
			chlbCriteria.ItemCheck += new ItemCheckEventHandler(CheckedListBoxCriteriaOnItemCheck);

			chlbCriteria.DoubleClick += new EventHandler(UpdateView);

			UpdateView(this, EventArgs.Empty);
		}

		public SearchServiceData CreateSearchData()
		{
			SearchServiceData ssd = new SearchServiceData(tbPlace.Text, chbSubdirectories.Checked);

			for (int i = 0; i < chlbCriteria.Items.Count; i++)
			{
				if (chlbCriteria.GetItemChecked(i))
				{
					IFindControl fc = (IFindControl)chlbCriteria.Items[i];
					// The query is passed by reference, so a criterion may replace the instance
					// rather than only modify it; later criteria receive whatever the earlier ones
					// left.
					fc.UpdateQuery(ref ssd);
				}
			}

			return ssd;
		}

		private void ButtonDefaultsOnClick(object obj, EventArgs ea)
		{
			chlbCriteria.BeginUpdate();
			for (int i = 0; i < chlbCriteria.Items.Count; i++)
			{
				IFindControl fc = (IFindControl)chlbCriteria.Items[i];
				fc.SetDefaults();
				// Checking items here can raise ItemCheck, which refreshes the view and the
				// enabled state of the page.
				chlbCriteria.SetItemChecked(i, fc.DefaultChecked);
			}
			chlbCriteria.EndUpdate();
		}

		private void ButtonBrowseOnClick(object obj, EventArgs ea)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.SelectedPath      = tbPlace.Text;
			dialog.ShowNewFolderButton = true;
			if(dialog.ShowDialog().Equals(DialogResult.OK))
			{
				tbPlace.Text = dialog.SelectedPath;
			}
			dialog.Dispose();
		}

		private void CheckedListBoxCriteriaOnSelectedIndexChanged(object obj, EventArgs ea)
		{
			UpdateView(this, EventArgs.Empty);
		}

		/// <summary>
		/// ItemCheck fires before the new state is stored, so UpdateView still reads the old check
		/// mark for this item; the next line corrects Enabled using the new value.
		/// </summary>
		private void CheckedListBoxCriteriaOnItemCheck(object obj, ItemCheckEventArgs icea)
		{
			UpdateView(this, EventArgs.Empty);
			((Control)chlbCriteria.Items[icea.Index]).Enabled = (icea.NewValue == CheckState.Checked);
		}

		private void UpdateView(object obj, EventArgs ea)
		{
			for (int i = 0; i < chlbCriteria.Items.Count; i++)
			{
				Control control = (Control)chlbCriteria.Items[i];
				control.Enabled = chlbCriteria.GetItemChecked(i);
				// Pages share the same docked area, so only the selected page may be visible.
				control.Visible = control.Equals(chlbCriteria.SelectedItem);

				if (i == chlbCriteria.SelectedIndex)
				{
					gbOptions.Text = ((IFindControl)control).Caption;
				}
			}
		}

		protected override void OnClosed(EventArgs ea)
		{
			// A cancelled dialog leaves the stored settings unchanged.
			if (DialogResult.Equals(DialogResult.OK))
			{
				MainClass.Settings.SetItemValue(Name, "AllowSubdirectories",
					chbSubdirectories.Checked);

				for (int i = 0; i < chlbCriteria.Items.Count; i++)
				{
					IFindControl fc = (IFindControl)chlbCriteria.Items[i];
					fc.SaveSettings(chlbCriteria.GetItemChecked(i));
				}
			}
			base.OnClosed(ea);
		}
	
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.tbPlace = new System.Windows.Forms.TextBox();
			this.pBrowse = new System.Windows.Forms.Panel();
			this.chbSubdirectories = new System.Windows.Forms.CheckBox();
			this.chlbCriteria = new System.Windows.Forms.CheckedListBox();
			this.pFind = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.gbOptions = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.pDefaults = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.TabIndex = 0;
			this.label1.Text = "Place:";
			// 
			// tbPlace
			// 
			this.tbPlace.Location = new System.Drawing.Point(120, 8);
			this.tbPlace.Name = "tbPlace";
			this.tbPlace.Size = new System.Drawing.Size(304, 20);
			this.tbPlace.TabIndex = 1;
			this.tbPlace.Text = "";
			// 
			// pBrowse
			// 
			this.pBrowse.Location = new System.Drawing.Point(432, 8);
			this.pBrowse.Name = "pBrowse";
			this.pBrowse.Size = new System.Drawing.Size(22, 22);
			this.pBrowse.TabIndex = 2;
			// 
			// chbSubdirectories
			// 
			this.chbSubdirectories.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbSubdirectories.Location = new System.Drawing.Point(464, 8);
			this.chbSubdirectories.Name = "chbSubdirectories";
			this.chbSubdirectories.Size = new System.Drawing.Size(160, 24);
			this.chbSubdirectories.TabIndex = 3;
			this.chbSubdirectories.Text = "allow subdirectories";
			// 
			// chlbCriteria
			// 
			this.chlbCriteria.Location = new System.Drawing.Point(8, 64);
			this.chlbCriteria.Name = "chlbCriteria";
			this.chlbCriteria.Size = new System.Drawing.Size(128, 214);
			this.chlbCriteria.TabIndex = 7;
			// 
			// pFind
			// 
			this.pFind.Location = new System.Drawing.Point(472, 296);
			this.pFind.Name = "pFind";
			this.pFind.Size = new System.Drawing.Size(74, 24);
			this.pFind.TabIndex = 8;
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(552, 296);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 9;
			// 
			// gbOptions
			// 
			this.gbOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbOptions.Location = new System.Drawing.Point(144, 40);
			this.gbOptions.Name = "gbOptions";
			this.gbOptions.Size = new System.Drawing.Size(480, 248);
			this.gbOptions.TabIndex = 10;
			this.gbOptions.TabStop = false;
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(8, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(128, 23);
			this.label3.TabIndex = 11;
			this.label3.Text = "Criteria:";
			// 
			// pDefaults
			// 
			this.pDefaults.Location = new System.Drawing.Point(392, 296);
			this.pDefaults.Name = "pDefaults";
			this.pDefaults.Size = new System.Drawing.Size(74, 24);
			this.pDefaults.TabIndex = 12;
			// 
			// FindDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(632, 328);
			this.Controls.Add(this.pDefaults);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.gbOptions);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pFind);
			this.Controls.Add(this.chlbCriteria);
			this.Controls.Add(this.chbSubdirectories);
			this.Controls.Add(this.pBrowse);
			this.Controls.Add(this.tbPlace);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Find";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
