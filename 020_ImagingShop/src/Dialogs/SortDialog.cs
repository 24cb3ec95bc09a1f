/*
 * Lets the user choose the metadata tag to sort by, plus descending and numeric options, and
 * writes them to the common settings only when the dialog closes with OK. The constructor fills
 * the list from the metadata translation table, skips BLOB tags, sorts the entries and preselects
 * the stored sort key. UpdateView enables numeric sorting only for TEXT tags and runs on every
 * selection change. Defaults selects the FileName entry and clears both check boxes; a
 * double-click on an entry closes the dialog with OK.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Datawebset = WelmeRa.Forms.FenviriaForm;

using AppInfo;
using ImagingShop.Services;

namespace ImagingShop.Dialogs {
	public class SortDialog : System.Windows.Forms.Form {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ListBox lbItems;
    private System.Windows.Forms.CheckBox chbDescending;
    private System.Windows.Forms.CheckBox chbNumeric;
    private System.Windows.Forms.Panel pOK;
    private System.Windows.Forms.Panel pCancel;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private System.Windows.Forms.Panel pDefaults;

    public SortDialog() {
      InitializeComponent();
      // Receives the OK, Cancel and Defaults panels; its ButtonDefaults is wired below.
      Datawebset dwForm = new Datawebset(this, pOK, pCancel, pDefaults, null);

      lbItems.BeginUpdate();
      ArrayList ar = new ArrayList();
      ListBoxItem myKeyItem = null;
      foreach (int key in MetadataService.TranslationTable.SupportedTags) {
        MetadataTranslationItem mti = (MetadataTranslationItem)MetadataService.TranslationTable[key];
        // BLOB tags are not offered as sort keys.
        if (!mti.DBType.Equals(TagDBType.BLOB)) {
          ListBoxItem item = new ListBoxItem(mti.Name, key);
          if (key.Equals((int)MainClass.CommonSettings.SortKey)) {
            myKeyItem = item;
          }
          ar.Add(item);
        }
      }
      // ArrayList.Sort compares the ListBoxItem entries themselves, so they must be comparable.
      ar.Sort();
      lbItems.Items.AddRange(ar.ToArray());
      // If the stored key is absent from the list, nothing is selected and UpdateView leaves the
      // numeric box as it is.
      if (myKeyItem != null) {
        lbItems.SelectedItem = myKeyItem;
      }
      lbItems.EndUpdate();

      chbDescending.Checked = MainClass.CommonSettings.SortDescending;
      chbNumeric.Checked = MainClass.CommonSettings.SortNumeric;

      MainClass.Language.Translate(this, this.Name);

      dwForm.ButtonDefaults.Click += new System.EventHandler(this.ButtonDefaultsOnClick);
      lbItems.SelectedIndexChanged += new System.EventHandler(UpdateView);
      lbItems.DoubleClick += new System.EventHandler(ListBoxItemsOnDoubleClick);

      // Run once so the numeric box matches the preselected entry.
      UpdateView(this, EventArgs.Empty);
    }

    private void ButtonDefaultsOnClick(object obj, System.EventArgs ea) {
      for (int i = 0; i < lbItems.Items.Count; i++) {
        // Defaults select the FileName entry. Setting SelectedIndex raises
        // SelectedIndexChanged, which refreshes the numeric box. If the entry is absent, the
        // selection stays as it was.
        if ((TagKey)((ListBoxItem)lbItems.Items[i]).Tag == (TagKey)TagKey.FileName) {
          lbItems.SelectedIndex = i;
          break;
        }
      }
      chbDescending.Checked = false;
      chbNumeric.Checked = false;
    }

    private void UpdateView(object ojb, EventArgs ea) {
      if (lbItems.SelectedItem == null) {
        return;
      }
      MetadataTranslationItem mti = (MetadataTranslationItem)MetadataService.TranslationTable[(int)((ListBoxItem)lbItems.SelectedItem).Tag];
      // Numeric sorting only applies to tags stored as TEXT.
      chbNumeric.Enabled = mti.DBType.Equals(TagDBType.TEXT);
    }

    private void ListBoxItemsOnDoubleClick(object obj, EventArgs ea) {
      // Setting DialogResult closes a modally shown form, and OnClosed then saves the choice.
      DialogResult = DialogResult.OK;
    }

    protected override void OnClosed(EventArgs ea) {
      // Cancel discards all changes; with no selection the stored sort key is kept while both
      // options are still saved.
      if (this.DialogResult.Equals(DialogResult.OK)) {
        if (lbItems.SelectedItem != null) {
          MainClass.CommonSettings.SortKey = (TagKey)((ListBoxItem)lbItems.SelectedItem).Tag;
        }
        MainClass.CommonSettings.SortDescending = chbDescending.Checked;
        MainClass.CommonSettings.SortNumeric = chbNumeric.Checked;
      }
      base.OnClosed(ea);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.label1 = new System.Windows.Forms.Label();
      this.lbItems = new System.Windows.Forms.ListBox();
      this.chbDescending = new System.Windows.Forms.CheckBox();
      this.chbNumeric = new System.Windows.Forms.CheckBox();
      this.pOK = new System.Windows.Forms.Panel();
      this.pCancel = new System.Windows.Forms.Panel();
      this.pDefaults = new System.Windows.Forms.Panel();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.label1.Location = new System.Drawing.Point(8, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(256, 23);
      this.label1.TabIndex = 0;
      this.label1.Text = "Sort by:";
      // 
      // lbItems
      // 
      this.lbItems.Location = new System.Drawing.Point(8, 32);
      this.lbItems.Name = "lbItems";
      this.lbItems.ScrollAlwaysVisible = true;
      this.lbItems.Size = new System.Drawing.Size(256, 251);
      this.lbItems.TabIndex = 1;
      // 
      // chbDescending
      // 
      this.chbDescending.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chbDescending.Location = new System.Drawing.Point(8, 296);
      this.chbDescending.Name = "chbDescending";
      this.chbDescending.Size = new System.Drawing.Size(256, 24);
      this.chbDescending.TabIndex = 2;
      this.chbDescending.Text = "descending";
      // 
      // chbNumeric
      // 
      this.chbNumeric.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chbNumeric.Location = new System.Drawing.Point(8, 320);
      this.chbNumeric.Name = "chbNumeric";
      this.chbNumeric.Size = new System.Drawing.Size(256, 24);
      this.chbNumeric.TabIndex = 3;
      this.chbNumeric.Text = "numeric sort";
      // 
      // pOK
      // 
      this.pOK.Location = new System.Drawing.Point(112, 352);
      this.pOK.Name = "pOK";
      this.pOK.Size = new System.Drawing.Size(74, 24);
      this.pOK.TabIndex = 4;
      // 
      // pCancel
      // 
      this.pCancel.Location = new System.Drawing.Point(192, 352);
      this.pCancel.Name = "pCancel";
      this.pCancel.Size = new System.Drawing.Size(74, 24);
      this.pCancel.TabIndex = 5;
      // 
      // pDefaults
      // 
      this.pDefaults.Location = new System.Drawing.Point(32, 352);
      this.pDefaults.Name = "pDefaults";
      this.pDefaults.Size = new System.Drawing.Size(74, 24);
      this.pDefaults.TabIndex = 6;
      // 
      // SortDialog
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(272, 382);
      this.Controls.Add(this.pDefaults);
      this.Controls.Add(this.pCancel);
      this.Controls.Add(this.pOK);
      this.Controls.Add(this.chbNumeric);
      this.Controls.Add(this.chbDescending);
      this.Controls.Add(this.lbItems);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SortDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Sort";
      this.ResumeLayout(false);
    }
    #endregion
  }
}
