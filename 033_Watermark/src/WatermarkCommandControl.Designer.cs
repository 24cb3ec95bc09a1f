using System;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;

namespace Watermark
{
    /// <summary>
    /// Designer half of the watermark settings control: its controls, the command it edits and the
    /// host contract. Each change the control writes back (Invalidate) is announced through
    /// ValueChanged, so the host's preview runs again.
    /// </summary>
    public partial class WatermarkCommandControl : IImageCommandControlValues
    {
        private ImageCommand cmd;
        private EventHandler valueChanged;
        /// <summary>
        /// Set until Init has loaded the command into the controls, and while it does so.
        /// </summary>
        private Boolean loading = true;

        private System.ComponentModel.IContainer components = null;

        private Label labelFont;
        private ComboBox comboBoxFontFamily;
        private Label labelFontSizeInPoints;
        private NumericUpDown numericFontSize;
        private CheckBox checkBoxBold;
        private CheckBox checkBoxItalics;
        private CheckBox checkBoxUnderline;
        private CheckBox checkBoxStrikeout;
        private Label labelFontColor;
        private Label labelFontColorSample;
        private Button buttonFontColorSample;
        private Label labelAlpha;
        private NumericUpDown numericAlpha;
        private CheckBox checkBoxAntiAlias;
        private Label labelAlignment;
        private TableLayoutPanel tableLayoutPanelAlignment;
        private RadioButton radioButton11;
        private RadioButton radioButton21;
        private RadioButton radioButton31;
        private RadioButton radioButton12;
        private RadioButton radioButton22;
        private RadioButton radioButton32;
        private RadioButton radioButton13;
        private RadioButton radioButton23;
        private RadioButton radioButton33;
        private Label labelHorizontal;
        private NumericUpDown numericHorizontal;
        private Label labelHorizontalUnit;
        private Label labelVertical;
        private NumericUpDown numericVertical;
        private Label labelVerticalUnit;
        private Label labelText;
        private TextBox textBoxText;

        public ImageCommand Command
        {
            get { return cmd; }
        }

        public event EventHandler ValueChanged
        {
            add { valueChanged += value; }
            remove { valueChanged -= value; }
        }

        /// <summary>
        /// Loads the command into the controls. The font list is built anew each time.
        /// </summary>
        public void UpdateView()
        {
            // Clearing the list must not write back the empty selection.
            loading = true;
            comboBoxFontFamily.Items.Clear();
            Init();
        }

        /// <summary>
        /// The view already holds the command's values (the host calls UpdateView first), so only
        /// the change is announced.
        /// </summary>
        public void PerformValueChanged()
        {
            if (!loading)
            {
                Preview();
            }
        }

        /// <summary>
        /// Draws a new colour, alpha, alignment and offsets; text and font stay.
        /// </summary>
        public void RandomizeParams()
        {
            Random rand = new Random();
            RadioButton[] alignments = new RadioButton[] { radioButton11, radioButton21, radioButton31,
                radioButton12, radioButton22, radioButton32, radioButton13, radioButton23, radioButton33 };

            loading = true;
            labelFontColorSample.BackColor = Color.FromArgb(rand.Next(256), rand.Next(256), rand.Next(256));
            numericAlpha.Value = rand.Next((Int32)numericAlpha.Minimum, (Int32)numericAlpha.Maximum + 1);
            alignments[rand.Next(alignments.Length)].Checked = true;
            numericHorizontal.Value = rand.Next((Int32)numericHorizontal.Minimum, (Int32)numericHorizontal.Maximum + 1);
            numericVertical.Value = rand.Next((Int32)numericVertical.Minimum, (Int32)numericVertical.Maximum + 1);
            loading = false;

            Invalidate();
        }

        /// <summary>
        /// Tells the host that the command changed, so it previews it again.
        /// </summary>
        private void Preview()
        {
            if (valueChanged != null)
            {
                valueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.labelFont = new System.Windows.Forms.Label();
            this.comboBoxFontFamily = new System.Windows.Forms.ComboBox();
            this.labelFontSizeInPoints = new System.Windows.Forms.Label();
            this.numericFontSize = new System.Windows.Forms.NumericUpDown();
            this.checkBoxBold = new System.Windows.Forms.CheckBox();
            this.checkBoxItalics = new System.Windows.Forms.CheckBox();
            this.checkBoxUnderline = new System.Windows.Forms.CheckBox();
            this.checkBoxStrikeout = new System.Windows.Forms.CheckBox();
            this.labelFontColor = new System.Windows.Forms.Label();
            this.labelFontColorSample = new System.Windows.Forms.Label();
            this.buttonFontColorSample = new System.Windows.Forms.Button();
            this.labelAlpha = new System.Windows.Forms.Label();
            this.numericAlpha = new System.Windows.Forms.NumericUpDown();
            this.checkBoxAntiAlias = new System.Windows.Forms.CheckBox();
            this.labelAlignment = new System.Windows.Forms.Label();
            this.tableLayoutPanelAlignment = new System.Windows.Forms.TableLayoutPanel();
            this.radioButton11 = new System.Windows.Forms.RadioButton();
            this.radioButton21 = new System.Windows.Forms.RadioButton();
            this.radioButton31 = new System.Windows.Forms.RadioButton();
            this.radioButton12 = new System.Windows.Forms.RadioButton();
            this.radioButton22 = new System.Windows.Forms.RadioButton();
            this.radioButton32 = new System.Windows.Forms.RadioButton();
            this.radioButton13 = new System.Windows.Forms.RadioButton();
            this.radioButton23 = new System.Windows.Forms.RadioButton();
            this.radioButton33 = new System.Windows.Forms.RadioButton();
            this.labelHorizontal = new System.Windows.Forms.Label();
            this.numericHorizontal = new System.Windows.Forms.NumericUpDown();
            this.labelHorizontalUnit = new System.Windows.Forms.Label();
            this.labelVertical = new System.Windows.Forms.Label();
            this.numericVertical = new System.Windows.Forms.NumericUpDown();
            this.labelVerticalUnit = new System.Windows.Forms.Label();
            this.labelText = new System.Windows.Forms.Label();
            this.textBoxText = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericFontSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericAlpha)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericHorizontal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericVertical)).BeginInit();
            this.tableLayoutPanelAlignment.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelFont
            // 
            this.labelFont.Location = new System.Drawing.Point(8, 8);
            this.labelFont.Size = new System.Drawing.Size(96, 20);
            this.labelFont.Text = "Font:";
            this.labelFont.Name = "labelFont";
            this.labelFont.TabIndex = 0;
            // 
            // comboBoxFontFamily
            // 
            this.comboBoxFontFamily.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFontFamily.Location = new System.Drawing.Point(112, 8);
            this.comboBoxFontFamily.Size = new System.Drawing.Size(160, 21);
            this.comboBoxFontFamily.Name = "comboBoxFontFamily";
            this.comboBoxFontFamily.TabIndex = 1;
            this.comboBoxFontFamily.SelectedIndexChanged += new System.EventHandler(this.comboBoxFontFamily_SelectedIndexChanged);
            // 
            // labelFontSizeInPoints
            // 
            this.labelFontSizeInPoints.Location = new System.Drawing.Point(8, 36);
            this.labelFontSizeInPoints.Size = new System.Drawing.Size(96, 20);
            this.labelFontSizeInPoints.Text = "Size (points):";
            this.labelFontSizeInPoints.Name = "labelFontSizeInPoints";
            this.labelFontSizeInPoints.TabIndex = 2;
            // 
            // numericFontSize
            // 
            this.numericFontSize.DecimalPlaces = 1;
            this.numericFontSize.Location = new System.Drawing.Point(112, 36);
            this.numericFontSize.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numericFontSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericFontSize.Size = new System.Drawing.Size(64, 20);
            this.numericFontSize.Value = new decimal(new int[] { 24, 0, 0, 0 });
            this.numericFontSize.Name = "numericFontSize";
            this.numericFontSize.TabIndex = 3;
            this.numericFontSize.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
            // 
            // checkBoxBold
            // 
            this.checkBoxBold.Location = new System.Drawing.Point(8, 64);
            this.checkBoxBold.Size = new System.Drawing.Size(128, 24);
            this.checkBoxBold.Text = "Bold";
            this.checkBoxBold.Name = "checkBoxBold";
            this.checkBoxBold.TabIndex = 4;
            this.checkBoxBold.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // checkBoxItalics
            // 
            this.checkBoxItalics.Location = new System.Drawing.Point(140, 64);
            this.checkBoxItalics.Size = new System.Drawing.Size(128, 24);
            this.checkBoxItalics.Text = "Italics";
            this.checkBoxItalics.Name = "checkBoxItalics";
            this.checkBoxItalics.TabIndex = 5;
            this.checkBoxItalics.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // checkBoxUnderline
            // 
            this.checkBoxUnderline.Location = new System.Drawing.Point(8, 88);
            this.checkBoxUnderline.Size = new System.Drawing.Size(128, 24);
            this.checkBoxUnderline.Text = "Underline";
            this.checkBoxUnderline.Name = "checkBoxUnderline";
            this.checkBoxUnderline.TabIndex = 6;
            this.checkBoxUnderline.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // checkBoxStrikeout
            // 
            this.checkBoxStrikeout.Location = new System.Drawing.Point(140, 88);
            this.checkBoxStrikeout.Size = new System.Drawing.Size(128, 24);
            this.checkBoxStrikeout.Text = "Strikeout";
            this.checkBoxStrikeout.Name = "checkBoxStrikeout";
            this.checkBoxStrikeout.TabIndex = 7;
            this.checkBoxStrikeout.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // labelFontColor
            // 
            this.labelFontColor.Location = new System.Drawing.Point(8, 120);
            this.labelFontColor.Size = new System.Drawing.Size(96, 20);
            this.labelFontColor.Text = "Color:";
            this.labelFontColor.Name = "labelFontColor";
            this.labelFontColor.TabIndex = 8;
            // 
            // labelFontColorSample
            // 
            this.labelFontColorSample.BackColor = System.Drawing.Color.White;
            this.labelFontColorSample.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelFontColorSample.Location = new System.Drawing.Point(112, 120);
            this.labelFontColorSample.Size = new System.Drawing.Size(48, 20);
            this.labelFontColorSample.Name = "labelFontColorSample";
            this.labelFontColorSample.TabIndex = 9;
            this.labelFontColorSample.Click += new System.EventHandler(this.labelFontColorSample_Click);
            // 
            // buttonFontColorSample
            // 
            this.buttonFontColorSample.Location = new System.Drawing.Point(168, 118);
            this.buttonFontColorSample.Size = new System.Drawing.Size(104, 24);
            this.buttonFontColorSample.Text = "Choose...";
            this.buttonFontColorSample.Name = "buttonFontColorSample";
            this.buttonFontColorSample.TabIndex = 10;
            this.buttonFontColorSample.Click += new System.EventHandler(this.buttonFontColorSample_Click);
            // 
            // labelAlpha
            // 
            this.labelAlpha.Location = new System.Drawing.Point(8, 148);
            this.labelAlpha.Size = new System.Drawing.Size(96, 20);
            this.labelAlpha.Text = "Alpha (%):";
            this.labelAlpha.Name = "labelAlpha";
            this.labelAlpha.TabIndex = 11;
            // 
            // numericAlpha
            // 
            this.numericAlpha.Location = new System.Drawing.Point(112, 148);
            this.numericAlpha.Size = new System.Drawing.Size(64, 20);
            this.numericAlpha.Value = new decimal(new int[] { 80, 0, 0, 0 });
            this.numericAlpha.Name = "numericAlpha";
            this.numericAlpha.TabIndex = 12;
            this.numericAlpha.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
            // 
            // checkBoxAntiAlias
            // 
            this.checkBoxAntiAlias.Location = new System.Drawing.Point(8, 172);
            this.checkBoxAntiAlias.Size = new System.Drawing.Size(264, 24);
            this.checkBoxAntiAlias.Text = "Anti-alias";
            this.checkBoxAntiAlias.Name = "checkBoxAntiAlias";
            this.checkBoxAntiAlias.TabIndex = 13;
            this.checkBoxAntiAlias.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // labelAlignment
            // 
            this.labelAlignment.Location = new System.Drawing.Point(288, 8);
            this.labelAlignment.Size = new System.Drawing.Size(96, 20);
            this.labelAlignment.Text = "Alignment:";
            this.labelAlignment.Name = "labelAlignment";
            this.labelAlignment.TabIndex = 14;
            // 
            // tableLayoutPanelAlignment
            // 
            this.tableLayoutPanelAlignment.ColumnCount = 3;
            this.tableLayoutPanelAlignment.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelAlignment.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelAlignment.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelAlignment.Controls.Add(this.radioButton11, 0, 0);
            this.tableLayoutPanelAlignment.Controls.Add(this.radioButton21, 1, 0);
            this.tableLayoutPanelAlignment.Controls.Add(this.radioButton31, 2, 0);
            this.tableLayoutPanelAlignment.Controls.Add(this.radioButton12, 0, 1);
            this.tableLayoutPanelAlignment.Controls.Add(this.radioButton22, 1, 1);
            this.tableLayoutPanelAlignment.Controls.Add(this.radioButton32, 2, 1);
            this.tableLayoutPanelAlignment.Controls.Add(this.radioButton13, 0, 2);
            this.tableLayoutPanelAlignment.Controls.Add(this.radioButton23, 1, 2);
            this.tableLayoutPanelAlignment.Controls.Add(this.radioButton33, 2, 2);
            this.tableLayoutPanelAlignment.Location = new System.Drawing.Point(400, 8);
            this.tableLayoutPanelAlignment.Name = "tableLayoutPanelAlignment";
            this.tableLayoutPanelAlignment.RowCount = 3;
            this.tableLayoutPanelAlignment.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelAlignment.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelAlignment.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanelAlignment.Size = new System.Drawing.Size(72, 72);
            this.tableLayoutPanelAlignment.TabIndex = 15;
            // 
            // radioButton11
            // 
            this.radioButton11.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.radioButton11.Size = new System.Drawing.Size(16, 16);
            this.radioButton11.Name = "radioButton11";
            this.radioButton11.TabIndex = 16;
            this.radioButton11.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton21
            // 
            this.radioButton21.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.radioButton21.Size = new System.Drawing.Size(16, 16);
            this.radioButton21.Name = "radioButton21";
            this.radioButton21.TabIndex = 17;
            this.radioButton21.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton31
            // 
            this.radioButton31.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.radioButton31.Size = new System.Drawing.Size(16, 16);
            this.radioButton31.Name = "radioButton31";
            this.radioButton31.TabIndex = 18;
            this.radioButton31.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton12
            // 
            this.radioButton12.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.radioButton12.Size = new System.Drawing.Size(16, 16);
            this.radioButton12.Name = "radioButton12";
            this.radioButton12.TabIndex = 19;
            this.radioButton12.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton22
            // 
            this.radioButton22.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.radioButton22.Size = new System.Drawing.Size(16, 16);
            this.radioButton22.Name = "radioButton22";
            this.radioButton22.TabIndex = 20;
            this.radioButton22.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton32
            // 
            this.radioButton32.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.radioButton32.Size = new System.Drawing.Size(16, 16);
            this.radioButton32.Name = "radioButton32";
            this.radioButton32.TabIndex = 21;
            this.radioButton32.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton13
            // 
            this.radioButton13.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.radioButton13.Size = new System.Drawing.Size(16, 16);
            this.radioButton13.Name = "radioButton13";
            this.radioButton13.TabIndex = 22;
            this.radioButton13.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton23
            // 
            this.radioButton23.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.radioButton23.Size = new System.Drawing.Size(16, 16);
            this.radioButton23.Name = "radioButton23";
            this.radioButton23.TabIndex = 23;
            this.radioButton23.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton33
            // 
            this.radioButton33.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.radioButton33.Size = new System.Drawing.Size(16, 16);
            this.radioButton33.Name = "radioButton33";
            this.radioButton33.TabIndex = 24;
            this.radioButton33.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // labelHorizontal
            // 
            this.labelHorizontal.Location = new System.Drawing.Point(288, 92);
            this.labelHorizontal.Size = new System.Drawing.Size(112, 20);
            this.labelHorizontal.Text = "Horizontal offset:";
            this.labelHorizontal.Name = "labelHorizontal";
            this.labelHorizontal.TabIndex = 25;
            // 
            // numericHorizontal
            // 
            this.numericHorizontal.Location = new System.Drawing.Point(400, 92);
            this.numericHorizontal.Size = new System.Drawing.Size(56, 20);
            this.numericHorizontal.Name = "numericHorizontal";
            this.numericHorizontal.TabIndex = 26;
            this.numericHorizontal.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
            // 
            // labelHorizontalUnit
            // 
            this.labelHorizontalUnit.Location = new System.Drawing.Point(460, 92);
            this.labelHorizontalUnit.Size = new System.Drawing.Size(24, 20);
            this.labelHorizontalUnit.Text = "%";
            this.labelHorizontalUnit.Name = "labelHorizontalUnit";
            this.labelHorizontalUnit.TabIndex = 27;
            // 
            // labelVertical
            // 
            this.labelVertical.Location = new System.Drawing.Point(288, 120);
            this.labelVertical.Size = new System.Drawing.Size(112, 20);
            this.labelVertical.Text = "Vertical offset:";
            this.labelVertical.Name = "labelVertical";
            this.labelVertical.TabIndex = 28;
            // 
            // numericVertical
            // 
            this.numericVertical.Location = new System.Drawing.Point(400, 120);
            this.numericVertical.Size = new System.Drawing.Size(56, 20);
            this.numericVertical.Name = "numericVertical";
            this.numericVertical.TabIndex = 29;
            this.numericVertical.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
            // 
            // labelVerticalUnit
            // 
            this.labelVerticalUnit.Location = new System.Drawing.Point(460, 120);
            this.labelVerticalUnit.Size = new System.Drawing.Size(24, 20);
            this.labelVerticalUnit.Text = "%";
            this.labelVerticalUnit.Name = "labelVerticalUnit";
            this.labelVerticalUnit.TabIndex = 30;
            // 
            // labelText
            // 
            this.labelText.Location = new System.Drawing.Point(8, 204);
            this.labelText.Size = new System.Drawing.Size(96, 20);
            this.labelText.Text = "Text:";
            this.labelText.Name = "labelText";
            this.labelText.TabIndex = 31;
            // 
            // textBoxText
            // 
            this.textBoxText.Location = new System.Drawing.Point(112, 204);
            this.textBoxText.Size = new System.Drawing.Size(372, 20);
            this.textBoxText.Name = "textBoxText";
            this.textBoxText.TabIndex = 32;
            this.textBoxText.TextChanged += new System.EventHandler(this.textBoxText_TextChanged);
            // 
            // WatermarkCommandControl
            // 
            this.Controls.Add(this.labelFont);
            this.Controls.Add(this.comboBoxFontFamily);
            this.Controls.Add(this.labelFontSizeInPoints);
            this.Controls.Add(this.numericFontSize);
            this.Controls.Add(this.checkBoxBold);
            this.Controls.Add(this.checkBoxItalics);
            this.Controls.Add(this.checkBoxUnderline);
            this.Controls.Add(this.checkBoxStrikeout);
            this.Controls.Add(this.labelFontColor);
            this.Controls.Add(this.labelFontColorSample);
            this.Controls.Add(this.buttonFontColorSample);
            this.Controls.Add(this.labelAlpha);
            this.Controls.Add(this.numericAlpha);
            this.Controls.Add(this.checkBoxAntiAlias);
            this.Controls.Add(this.labelAlignment);
            this.Controls.Add(this.tableLayoutPanelAlignment);
            this.Controls.Add(this.labelHorizontal);
            this.Controls.Add(this.numericHorizontal);
            this.Controls.Add(this.labelHorizontalUnit);
            this.Controls.Add(this.labelVertical);
            this.Controls.Add(this.numericVertical);
            this.Controls.Add(this.labelVerticalUnit);
            this.Controls.Add(this.labelText);
            this.Controls.Add(this.textBoxText);
            this.Name = "WatermarkCommandControl";
            this.Size = new System.Drawing.Size(492, 232);
            ((System.ComponentModel.ISupportInitialize)(this.numericFontSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericAlpha)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericHorizontal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericVertical)).EndInit();
            this.tableLayoutPanelAlignment.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
