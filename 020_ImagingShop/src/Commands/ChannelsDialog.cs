/*
 * Lets the user pick a color space and a color-images flag for a split or combine channel command;
 * the window title depends on the command's type. The constructor loads the command's last preset,
 * fills the list and copies the command's values into the controls. Closing with OK copies the
 * values back and saves presets; any other close leaves the command unchanged.
 */
using System;
using WelmeRa.Forms;
using Command = CommandInterface.ImageCommand;

// ReSharper disable once CheckNamespace
namespace ImagingShop.Commands
{
    public sealed class ChannelsDialog : System.Windows.Forms.Form, CommandInterface.IImageCommandControl
    {
        private System.Windows.Forms.ComboBox cbSpace;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel pOK;
        private System.Windows.Forms.Panel pCancel;
        private System.Windows.Forms.CheckBox chbColor;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Must also be an ImageCommand, because it is cast to Command in several places and the
        /// cast throws otherwise.
        /// </summary>
        private IChannelsCommand cmd;

        public Command Command
        {
            get
            {
                return (Command)cmd;
            }
        }

        public ChannelsDialog(IChannelsCommand cmd)
        {
            InitializeComponent();
            this.cmd = cmd;
            ((Command)cmd).LoadLastPreset();
            new FenviriaForm(this, pOK, pCancel, null, null);
            Text = cmd is SplitChannelImageCommand ? "Split Channel" : "Combine Channel";
            // Entry order must match the ColorSpace values, because the selected index is cast to
            // and from ColorSpace.
            var list = new System.Collections.ArrayList();
            list.Add("RGB (Red, Green, Blue)");
            list.Add("CMY (Cyan, Magenta, Yellow)");
            list.Add("CMYK (Cyan, Magenta, Yellow, Key)");
            list.Add("HSL (Hue, Saturation, Lightness)");
            list.Add("YCbCr (luminance, chrominance)");
            list.Add("YIQ (luminance, chrominance)");
            list.Add("CIE XYZ");
            cbSpace.Items.AddRange(list.ToArray());
            // Clamped so an out-of-range Space selects the last entry: a value of 9 with seven
            // entries gives index 6.
            cbSpace.SelectedIndex = Math.Min((int)cmd.Space, cbSpace.Items.Count - 1);
            chbColor.Checked = cmd.Color;
            MainClass.Language.Translate(this, Name);
            cbSpace.SelectedIndexChanged += ComboBoxOnSelectedIndexChanged;
            UpdateView();
            // Called once by hand so the checkbox state fits the first selection, which was set
            // before the handler was attached.
            ComboBoxOnSelectedIndexChanged(this, System.EventArgs.Empty);
        }

        public void UpdateView()
        {
            cbSpace.SelectedIndex = Math.Min((int)cmd.Space, cbSpace.Items.Count - 1);
            chbColor.Checked = cmd.Color;
        }

        void ComboBoxOnSelectedIndexChanged(object obj, System.EventArgs ea)
        {
            // Only the first three entries (RGB, CMY and CMYK) enable the checkbox; HSL at index 3
            // disables it.
            chbColor.Enabled = cbSpace.SelectedIndex <= 2;
        }

        protected override void OnClosed(System.EventArgs ea)
        {
            if (DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                cmd.Space = (ColorSpace)cbSpace.SelectedIndex;
                cmd.Color = chbColor.Checked;
                ((Command)cmd).SavePresets();
            }
            base.OnClosed(ea);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.cbSpace = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pOK = new System.Windows.Forms.Panel();
            this.pCancel = new System.Windows.Forms.Panel();
            this.chbColor = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cbSpace
            // 
            this.cbSpace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSpace.Location = new System.Drawing.Point(112, 8);
            this.cbSpace.Name = "cbSpace";
            this.cbSpace.Size = new System.Drawing.Size(256, 21);
            this.cbSpace.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "Color space:";
            // 
            // pOK
            // 
            this.pOK.Location = new System.Drawing.Point(216, 64);
            this.pOK.Name = "pOK";
            this.pOK.Size = new System.Drawing.Size(74, 24);
            this.pOK.TabIndex = 2;
            // 
            // pCancel
            // 
            this.pCancel.Location = new System.Drawing.Point(296, 64);
            this.pCancel.Name = "pCancel";
            this.pCancel.Size = new System.Drawing.Size(74, 24);
            this.pCancel.TabIndex = 3;
            // 
            // chbColor
            // 
            this.chbColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbColor.Location = new System.Drawing.Point(8, 32);
            this.chbColor.Name = "chbColor";
            this.chbColor.Size = new System.Drawing.Size(360, 24);
            this.chbColor.TabIndex = 4;
            this.chbColor.Text = "color channel images";
            // 
            // ChannelsDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(376, 96);
            this.Controls.Add(this.chbColor);
            this.Controls.Add(this.pCancel);
            this.Controls.Add(this.pOK);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbSpace);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChannelsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
