/*
 * Asks which file timestamps to set: creation, last write or both. The choice is remembered in the
 * settings under the form's name. The constructor loads the saved flags, which default to false.
 * UpdateView keeps OK disabled while neither box is checked; it runs on every click on either box
 * and once at startup. The flags are written back only when the dialog closes with OK, and the two
 * read-only properties let the caller read the choice.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using WelmeRa.Forms;


namespace ImagingShop.Services {
  public sealed class SetFileDateTimeDialog : Form {
    private Panel pOK;
    private Panel pCancel;

    private System.Windows.Forms.CheckBox chbCreationDateTime;
    private System.Windows.Forms.CheckBox chbLastWriteDateTime;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Kept as a field because UpdateView needs its ButtonOK.
    /// </summary>
    private FenviriaForm datawebForm;

    public bool SetCreationDateTime {
      get { return chbCreationDateTime.Checked; }
    }

    public bool SetLastWriteDateTime {
      get { return chbLastWriteDateTime.Checked; }
    }

    public SetFileDateTimeDialog() {
      InitializeComponent();

      datawebForm = new FenviriaForm(this, pOK, pCancel, null, null);

      // The settings section is this.Name, which InitializeComponent sets, so these reads must
      // come after it.
      bool bSetCreationDateTime = (bool)MainClass.Settings.GetItemValue(this.Name, "SetCreationDateTime", typeof(bool), false);
      bool bSetLastWriteDateTime = (bool)MainClass.Settings.GetItemValue(this.Name, "SetLastWriteDateTime", typeof(bool), false);

      chbCreationDateTime.Checked = bSetCreationDateTime;
      chbLastWriteDateTime.Checked = bSetLastWriteDateTime;

      MainClass.Language.Translate(this, this.Name);

      EventHandler eh = new EventHandler(UpdateView);
      // CheckBox toggles Checked before raising Click, so UpdateView sees the new state.
      chbCreationDateTime.Click += eh;
      chbLastWriteDateTime.Click += eh;

      UpdateView(this, EventArgs.Empty);
    }

    private void UpdateView(object obj, EventArgs ea) {
      // With both boxes unchecked OK is disabled, so confirming always sets at least one
      // timestamp.
      datawebForm.ButtonOK.Enabled = chbCreationDateTime.Checked || chbLastWriteDateTime.Checked;
    }

    protected override void OnClosed(EventArgs ea) {
      // Cancel leaves the stored flags untouched.
      if (this.DialogResult.Equals(DialogResult.OK)) {
        MainClass.Settings.SetItemValue(this.Name, "SetCreationDateTime", chbCreationDateTime.Checked);
        MainClass.Settings.SetItemValue(this.Name, "SetLastWriteDateTime", chbLastWriteDateTime.Checked);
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
      this.chbCreationDateTime = new System.Windows.Forms.CheckBox();
      this.chbLastWriteDateTime = new System.Windows.Forms.CheckBox();
      this.pOK = new System.Windows.Forms.Panel();
      this.pCancel = new System.Windows.Forms.Panel();
      this.SuspendLayout();
      // 
      // chbCreationDateTime
      // 
      this.chbCreationDateTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chbCreationDateTime.Location = new System.Drawing.Point(8, 8);
      this.chbCreationDateTime.Name = "chbCreationDateTime";
      this.chbCreationDateTime.Size = new System.Drawing.Size(256, 24);
      this.chbCreationDateTime.TabIndex = 0;
      this.chbCreationDateTime.Text = "set creation date/time";
      // 
      // chbLastWriteDateTime
      // 
      this.chbLastWriteDateTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chbLastWriteDateTime.Location = new System.Drawing.Point(8, 32);
      this.chbLastWriteDateTime.Name = "chbLastWriteDateTime";
      this.chbLastWriteDateTime.Size = new System.Drawing.Size(256, 24);
      this.chbLastWriteDateTime.TabIndex = 1;
      this.chbLastWriteDateTime.Text = "set last write date/time";
      // 
      // pOK
      // 
      this.pOK.Location = new System.Drawing.Point(112, 64);
      this.pOK.Name = "pOK";
      this.pOK.Size = new System.Drawing.Size(74, 24);
      this.pOK.TabIndex = 2;
      // 
      // pCancel
      // 
      this.pCancel.Location = new System.Drawing.Point(192, 64);
      this.pCancel.Name = "pCancel";
      this.pCancel.Size = new System.Drawing.Size(74, 24);
      this.pCancel.TabIndex = 3;
      // 
      // SetFileDateTimeDialog
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(272, 94);
      this.Controls.Add(this.pCancel);
      this.Controls.Add(this.pOK);
      this.Controls.Add(this.chbLastWriteDateTime);
      this.Controls.Add(this.chbCreationDateTime);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SetFileDateTimeDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Set File Date/Time";
      this.ResumeLayout(false);

    }
  #endregion
  }
}
