namespace ImagingShop.Commands
{
    partial class ThumbnailImageCommandDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.CheckBox chbFixedWidth;
        private System.Windows.Forms.Panel pFixedWidth;
        private System.Windows.Forms.Panel pFixedHeight;
        private System.Windows.Forms.CheckBox chbFixedHeight;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel pColor;
        private System.Windows.Forms.CheckBox chbUpscale;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbFilter;
        private System.Windows.Forms.Panel pOK;
        private System.Windows.Forms.Panel pCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chbFixedWidth = new System.Windows.Forms.CheckBox();
            this.pFixedWidth = new System.Windows.Forms.Panel();
            this.pFixedHeight = new System.Windows.Forms.Panel();
            this.chbFixedHeight = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pColor = new System.Windows.Forms.Panel();
            this.chbUpscale = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbFilter = new System.Windows.Forms.ComboBox();
            this.pOK = new System.Windows.Forms.Panel();
            this.pCancel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // chbFixedWidth
            // 
            this.chbFixedWidth.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbFixedWidth.Location = new System.Drawing.Point(8, 8);
            this.chbFixedWidth.Name = "chbFixedWidth";
            this.chbFixedWidth.Size = new System.Drawing.Size(160, 24);
            this.chbFixedWidth.TabIndex = 0;
            this.chbFixedWidth.Text = "fixed width";
            // 
            // pFixedWidth
            // 
            this.pFixedWidth.Location = new System.Drawing.Point(176, 8);
            this.pFixedWidth.Name = "pFixedWidth";
            this.pFixedWidth.Size = new System.Drawing.Size(56, 20);
            this.pFixedWidth.TabIndex = 1;
            // 
            // pFixedHeight
            // 
            this.pFixedHeight.Location = new System.Drawing.Point(176, 32);
            this.pFixedHeight.Name = "pFixedHeight";
            this.pFixedHeight.Size = new System.Drawing.Size(56, 20);
            this.pFixedHeight.TabIndex = 3;
            // 
            // chbFixedHeight
            // 
            this.chbFixedHeight.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbFixedHeight.Location = new System.Drawing.Point(8, 32);
            this.chbFixedHeight.Name = "chbFixedHeight";
            this.chbFixedHeight.Size = new System.Drawing.Size(160, 24);
            this.chbFixedHeight.TabIndex = 2;
            this.chbFixedHeight.Text = "fixed height";
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(8, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(160, 23);
            this.label1.TabIndex = 4;
            this.label1.Text = "background color";
            // 
            // pColor
            // 
            this.pColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pColor.Location = new System.Drawing.Point(176, 64);
            this.pColor.Name = "pColor";
            this.pColor.Size = new System.Drawing.Size(64, 24);
            this.pColor.TabIndex = 5;
            // 
            // chbUpscale
            // 
            this.chbUpscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbUpscale.Location = new System.Drawing.Point(8, 96);
            this.chbUpscale.Name = "chbUpscale";
            this.chbUpscale.Size = new System.Drawing.Size(256, 24);
            this.chbUpscale.TabIndex = 6;
            this.chbUpscale.Text = "upscale smaller images";
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(8, 128);
            this.label2.Name = "label2";
            this.label2.TabIndex = 7;
            this.label2.Text = "Filter:";
            // 
            // cbFilter
            // 
            this.cbFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFilter.Items.AddRange(new object[] {
            "Nearest Neighbor",
            "Low Quality",
            "High Quality",
            "Bilinear",
            "High Quality Bilinear",
            "Bicubic",
            "High Quality Bicubic"});
            this.cbFilter.Location = new System.Drawing.Point(120, 128);
            this.cbFilter.Name = "cbFilter";
            this.cbFilter.Size = new System.Drawing.Size(144, 21);
            this.cbFilter.TabIndex = 8;
            // 
            // pOK
            // 
            this.pOK.Location = new System.Drawing.Point(112, 168);
            this.pOK.Name = "pOK";
            this.pOK.Size = new System.Drawing.Size(74, 24);
            this.pOK.TabIndex = 9;
            // 
            // pCancel
            // 
            this.pCancel.Location = new System.Drawing.Point(192, 168);
            this.pCancel.Name = "pCancel";
            this.pCancel.Size = new System.Drawing.Size(74, 24);
            this.pCancel.TabIndex = 10;
            // 
            // ThumbnailImageCommandDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(272, 198);
            this.Controls.Add(this.pCancel);
            this.Controls.Add(this.pOK);
            this.Controls.Add(this.cbFilter);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.chbUpscale);
            this.Controls.Add(this.pColor);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pFixedHeight);
            this.Controls.Add(this.chbFixedHeight);
            this.Controls.Add(this.pFixedWidth);
            this.Controls.Add(this.chbFixedWidth);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ThumbnailImageCommandDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Thumbnail";
            this.ResumeLayout(false);
        }
    }
}
