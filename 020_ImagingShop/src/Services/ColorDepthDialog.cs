/*
 * Modal dialog that chooses between 24-bit and 8-bit color depth. The constructor checks the radio
 * button for the given depth, and SelectedColorDepth reads the choice back. Only those two depths
 * are shown.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Datawebset = WelmeRa.Forms.FenviriaForm;


namespace ImagingShop.Services {
  public class ColorDepthDialog : System.Windows.Forms.Form {
    /// <summary>
    /// 24-bit only when rb24bpp is checked; in every other case this returns 8-bit.
    /// </summary>
    public ColorDepth SelectedColorDepth {
      get {
        if (rb24bpp.Checked) {
          return ColorDepth.Depth24Bit;
        }
        return ColorDepth.Depth8Bit;
      }
    }

    private System.Windows.Forms.RadioButton rb24bpp;
    private System.Windows.Forms.RadioButton rb8bpp;
    private System.Windows.Forms.Panel pOK;
    private System.Windows.Forms.Panel pCancel;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public ColorDepthDialog(ColorDepth colorDepth) {
      InitializeComponent();

			// Given the OK and Cancel panels only, so the dialog has no Defaults button.
			Datawebset datawebset = new Datawebset(this, pOK, pCancel, null, null);

			// Any depth other than Depth8Bit preselects 24 bpp.
			switch (colorDepth) {
				case ColorDepth.Depth8Bit :
					rb8bpp.Checked = true;
					break;
				default :
					rb24bpp.Checked = true;
					break;
			}
      MainClass.Language.Translate(this, this.Name);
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
			this.rb24bpp = new System.Windows.Forms.RadioButton();
			this.rb8bpp = new System.Windows.Forms.RadioButton();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
            this.rb24bpp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rb24bpp.Location = new System.Drawing.Point(8, 8);
			this.rb24bpp.Name = "rb24bpp";
			this.rb24bpp.Size = new System.Drawing.Size(192, 24);
			this.rb24bpp.TabIndex = 0;
			this.rb24bpp.Text = "24 bpp (Truecolor)";
            this.rb8bpp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rb8bpp.Location = new System.Drawing.Point(8, 32);
			this.rb8bpp.Name = "rb8bpp";
			this.rb8bpp.Size = new System.Drawing.Size(192, 24);
			this.rb8bpp.TabIndex = 2;
			this.rb8bpp.Text = "8 bpp (indexed colors)";
			this.pOK.Location = new System.Drawing.Point(48, 64);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 3;
			this.pCancel.Location = new System.Drawing.Point(128, 64);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 4;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(208, 96);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.rb8bpp);
			this.Controls.Add(this.rb24bpp);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ColorDepthDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Color Depth";
			this.ResumeLayout(false);
		}
	#endregion

	}
}
