/*
 * Builds the settings page for JPEG file optimization: it loads saved choices from
 * MainClass.Settings into resize and compression controls, keeps enabled states and the "cost per
 * image" label in step with edits, and on SaveSettings writes the choices back to settings and
 * into the FileOptimizerData given to the constructor. Width, height and target size are free text
 * checked by a TextBoxValidator, and their numbers are always read back through the
 * NumberValidator found in each box's Tag. Edits to those three boxes raise Updated for the host.
 * Radio, combo and target-size edits run UpdateView, which also pushes the target size in bytes
 * into the shared FileOptimizerData before any save.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WelmeRa.Components;
using WelmeRa.Controls;
using ImagingShop.Dialogs;
using ImagingShop.Services;
using ViewerControls;

namespace ImagingShop.Controls
{
    /// <summary>
    /// Implements IDialogControl so a host dialog can read its caption, fixed size and validity,
    /// and call SaveSettings to commit the user's choices.
    /// </summary>
    public sealed class FileOptimizerControl : UserControl, IDialogControl
    {
        #region private constants
        /// <summary>
        /// Matches the Size (400, 448) set in InitializeComponent, so the host gets the designed
        /// layout.
        /// </summary>
        private const int DEFAULT_WIDTH = 400;
        private const int DEFAULT_HEIGHT = 448;
        #endregion

        #region Designer
        //---------------------------------------------------------------
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox chbKeepExif;
        private System.Windows.Forms.RadioButton rbResize;
        private System.Windows.Forms.RadioButton rbDontResize;
        private System.Windows.Forms.ComboBox cbAspect;
        private System.Windows.Forms.ComboBox cbUnits;
        private System.Windows.Forms.ComboBox cbFilter;
        private System.Windows.Forms.RadioButton rbVariableQuality;
        private System.Windows.Forms.Panel pFixedQuality;
        private System.Windows.Forms.RadioButton rbFixedQuality;
        private System.Windows.Forms.Panel pVariableQuality;
        private System.Windows.Forms.ComboBox cbMemory;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Panel pCommonSizes;
        private TrackBox tbQuality;
        private System.Windows.Forms.TextBox tbWidth;
        private System.Windows.Forms.TextBox tbHeight;
        private System.Windows.Forms.Label lCost;
        private System.Windows.Forms.TextBox tbTargetSize;
        private System.Windows.Forms.Panel pResize;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        //---------------------------------------------------------------
        #endregion
        #region private variables
        //---------------------------------------------------------------
        private FileOptimizerData optimizerData = null;
        private PushButton bCommonSizes;
        private TextBoxValidator textBoxValidator;
        //---------------------------------------------------------------
        #endregion
        #region public properties
        //---------------------------------------------------------------
        public string Caption
        {
            get { return MainClass.Language.Translate("File Optimizer", this.Name); }
        }

        public int DefaultWidth
        {
            get { return FileOptimizerControl.DEFAULT_WIDTH; }
        }

        public int DefaultHeight
        {
            get { return FileOptimizerControl.DEFAULT_HEIGHT; }
        }

        public bool AllowResize
        {
            // The layout uses fixed coordinates, so the host must not resize it.
            get { return false; }
        }

        public Icon Icon
        {
            get { return null; }
        }

        public bool IsValid
        {
            get
            {
                string message = "";
                // The validation message is thrown away; only the pass or fail result of checking
                // every registered text box is returned.
                return textBoxValidator.ValidateAll(this, ref message);
            }
        }
        private Size CurrentSize
        {
            get 
            {
                // Rounds the validator's number to whole pixels, e.g. "640" gives 640; the result
                // seeds the common sizes dialog.
                int width = (int)Math.Round(((NumberValidator)this.tbWidth.Tag).GetCorrectValue(this.tbWidth.Text));
                int height = (int)Math.Round(((NumberValidator)this.tbHeight.Tag).GetCorrectValue(this.tbHeight.Text));
                return new Size(width, height);
            }
        }
        //---------------------------------------------------------------
        #endregion
        #region public events
        //---------------------------------------------------------------
        public event EventHandler Updated;
        //---------------------------------------------------------------
        #endregion
        #region public methods
        //---------------------------------------------------------------
        public FileOptimizerControl(FileOptimizerData optimizerData)
            : base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            //----------
            this.optimizerData = optimizerData;
            //---------------------------------------------------------------
            UInt16 quality = (UInt16)MainClass.Settings.GetItemValue(
                this.Name, "Quality", typeof(UInt16), (UInt16)65
            );
            // Every setting is keyed by this.Name, and the last argument is the fallback when
            // nothing is stored: quality 65, target size 50, no resize, filter index 2 ("High
            // Quality"), fixed quality, memory index 2 ("MB") and EXIF kept.
            long targetSize = (long)MainClass.Settings.GetItemValue(
                this.Name, "TargetSize", typeof(Int64), 50L
            );
            bool resize = (bool)MainClass.Settings.GetItemValue(
                this.Name, "Resize", typeof(bool), false
            );
            int sizeUnits = (int)MainClass.Settings.GetItemValue(
                this.Name, "SizeUnits", typeof(int), 0
            );
            int aspect = (int)MainClass.Settings.GetItemValue(
                this.Name, "Aspect", typeof(int), 0
            );
            int filter = (int)MainClass.Settings.GetItemValue(
                this.Name, "Filter", typeof(int), 2
            );
            bool variableQuality = (bool)MainClass.Settings.GetItemValue(
                this.Name, "VariableQuality", typeof(bool), false
            );
            int memoryUnits = (int)MainClass.Settings.GetItemValue(
                this.Name, "MemoryUnits", typeof(int), 2
            );
            bool keepExif = (bool)MainClass.Settings.GetItemValue(
                this.Name, "KeepExif", typeof(bool), true
            );
            //----
            bCommonSizes = new PushButton("Common Sizes...");
            // The button is built in code rather than in the designer, so it fills the empty
            // placeholder panel laid out for it.
            bCommonSizes.Dock = DockStyle.Fill;
            bCommonSizes.Parent = pCommonSizes;
            //----
            tbQuality = new TrackBox();
            tbQuality.DisplayMode = TrackBoxDisplayMode.Value;
            tbQuality.Dock = DockStyle.Fill;
            // Quality runs 0 to 99 in whole steps; the saved value is applied after the range, so
            // it falls inside it.
            tbQuality.Minimum = 0;
            tbQuality.Maximum = 99;
            tbQuality.Round = 0;
            tbQuality.Value = quality;
            tbQuality.Parent = pFixedQuality;
            //----
            tbTargetSize.Text = targetSize.ToString();
            //----
            string messageChecking = MainClass.Language.Translate(
                "Insert valid number", this.Name
            );
            string messageIncorrect = MainClass.Language.Translate(
                "Invalid number. Should be in range", this.Name
            );
            // Both halves of the message carry the same range the validator enforces, so the text
            // shown matches the check.
            string messageSize = messageChecking + " (1-8192)";
            string messageRangeSize = messageIncorrect + " (1-8192)";
            // One validator instance serves both width and height, so both boxes share the 1 to
            // 8192 limit.
            NumberValidator sizeValidator = new NumberValidator(messageSize, messageRangeSize);
            sizeValidator.Minimum = 1;
            sizeValidator.Maximum = 8192;
            sizeValidator.Round = 0;
            //----
            messageSize = messageChecking + " (0-10000000)";
            messageRangeSize = messageIncorrect + " (0-10000000)";
            NumberValidator fileSizeValidator = new NumberValidator(messageSize, messageRangeSize);
            fileSizeValidator.Minimum = 0;
            // The target size is a count in the unit picked in cbMemory, so 10000000 MB is allowed
            // as well as 10000000 B.
            fileSizeValidator.Maximum = 10000000;
            fileSizeValidator.Round = 0;
            //----
            textBoxValidator = new TextBoxValidator();
            // The Tag casts elsewhere expect each box's Tag to hold its NumberValidator after
            // these calls, so these must run before the first UpdateView.
            textBoxValidator.SetValidator(this.tbWidth, sizeValidator);
            textBoxValidator.SetValidator(this.tbHeight, sizeValidator);
            textBoxValidator.SetValidator(this.tbTargetSize, fileSizeValidator);
            //----
            if (resize)
            {
                // Only one button of each pair is checked; the pair shares a container, so the
                // other is cleared automatically.
                this.rbResize.Checked = true;
            }
            else
            {
                this.rbDontResize.Checked = true;
            }
            // Stored indexes go straight into SelectedIndex; a value outside the item list makes
            // the ComboBox throw ArgumentOutOfRangeException.
            this.cbUnits.SelectedIndex = sizeUnits;
            this.cbAspect.SelectedIndex = aspect;
            this.cbFilter.SelectedIndex = filter;
            if (variableQuality)
            {
                this.rbVariableQuality.Checked = true;
            }
            else
            {
                this.rbFixedQuality.Checked = true;
            }
            this.cbMemory.SelectedIndex = memoryUnits;
            this.chbKeepExif.Checked = keepExif;
            //----
            MainClass.Language.Translate((Control)this, this.Name);
            MainClass.Language.Translate((Control)this.cbFilter, "ResamplingFilters");
            //---------------------------------------------------------------
            EventHandler updateView = new EventHandler(this.UpdateView);
            // Click is used for the radio buttons, so checking them in code above does not run
            // UpdateView; the explicit call at the end covers that.
            this.rbDontResize.Click += updateView;
            this.rbResize.Click += updateView;
            this.rbFixedQuality.Click += updateView;
            this.rbVariableQuality.Click += updateView;
            this.cbFilter.SelectedIndexChanged += updateView;
            this.cbMemory.SelectedIndexChanged += updateView;
            // tbTargetSize gets both handlers; multicast delegates run in subscription order, so
            // the cost label is refreshed before Updated is raised.
            this.tbTargetSize.TextChanged += updateView;
            EventHandler onUpdate = new EventHandler(this.OnUpdate);
            this.tbWidth.TextChanged += onUpdate;
            this.tbHeight.TextChanged += onUpdate;
            this.tbTargetSize.TextChanged += onUpdate;
            this.cbAspect.SelectedIndexChanged += updateView;
            this.bCommonSizes.Click +=new EventHandler(ButtonCommonSizesOnClick);
            // Brings enabled states and the cost label in line with the loaded values before the
            // control is shown.
            UpdateView(null, EventArgs.Empty);
        }

        public void SaveSettings()
        {
            MainClass.Settings.SetItemValue(this.Name, "Quality", (object)this.tbQuality.Value);
            // Target size is stored as the typed count, not in bytes; SetTargetSize below does the
            // byte conversion for the data object.
            long targetSize = (long)((NumberValidator)this.tbTargetSize.Tag).GetCorrectValue(this.tbTargetSize.Text);
            MainClass.Settings.SetItemValue(this.Name, "TargetSize", (object)targetSize);
            MainClass.Settings.SetItemValue(this.Name, "Resize", (object)this.rbResize.Checked);
            //----
            MainClass.Settings.SetItemValue(this.Name, "SizeUnits", (object)this.cbUnits.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "Aspect", (object)this.cbAspect.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "Filter", (object)this.cbFilter.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "VariableQuality", (object)this.rbVariableQuality.Checked);
            MainClass.Settings.SetItemValue(this.Name, "MemoryUnits", (object)this.cbMemory.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "KeepExif", (object)this.chbKeepExif.Checked);
            //----
            this.optimizerData.Resize = this.rbResize.Checked;
            // Index 1 is "percent"; any other index means pixels.
            this.optimizerData.Percent = this.cbUnits.SelectedIndex ==1 ? true : false;
            // The item index is cast straight to the enum, so the combo order must match
            // AspectRatioMode's numeric values.
            this.optimizerData.AspectRatioMode = (AspectRatioMode) this.cbAspect.SelectedIndex;
            this.optimizerData.Width = ((NumberValidator)this.tbWidth.Tag).GetCorrectValue(this.tbWidth.Text);
            this.optimizerData.Height = ((NumberValidator)this.tbHeight.Tag).GetCorrectValue(this.tbHeight.Text);
            // Maps the list order to GDI+ interpolation modes; an index outside 0 to 6 leaves the
            // previous Filter unchanged.
            switch (this.cbFilter.SelectedIndex)
            {
                case 0:
                    this.optimizerData.Filter = InterpolationMode.NearestNeighbor;
                    break;
                case 1:
                    this.optimizerData.Filter = InterpolationMode.Low;
                    break;
                case 2:
                    this.optimizerData.Filter = InterpolationMode.High;
                    break;
                case 3:
                    this.optimizerData.Filter = InterpolationMode.Bilinear;
                    break;
                case 4:
                    this.optimizerData.Filter = InterpolationMode.HighQualityBilinear;
                    break;
                case 5:
                    this.optimizerData.Filter = InterpolationMode.Bicubic;
                    break;
                case 6:
                    this.optimizerData.Filter = InterpolationMode.HighQualityBicubic;
                    break;
                default:
                    break;
            }
            this.optimizerData.VariableQuality = this.rbVariableQuality.Checked;
            this.optimizerData.Quality = (long)this.tbQuality.Value;
            SetTargetSize();
            this.optimizerData.KeepExif = chbKeepExif.Checked;
        }


        private void UpdateView(object obj, EventArgs ea)
        {
            // The button and the whole resize panel follow the resize radio button together.
            this.bCommonSizes.Enabled = this.pResize.Enabled = this.rbResize.Checked;
            // When resizing is off the width and height boxes keep their last enabled state, but
            // the disabled panel makes them unusable anyway.
            if (this.rbResize.Checked)
            {
                switch (this.cbAspect.SelectedIndex)
                {
                    // Index 0 keeps aspect from width, so only width is editable; index 1 keeps it
                    // from height; "custom size" enables both.
                    case 0:
                        this.tbWidth.Enabled = true;
                        this.tbHeight.Enabled = false;
                        break;
                    case 1:
                        this.tbWidth.Enabled = false;
                        this.tbHeight.Enabled = true;
                        break;
                    default:
                        this.tbWidth.Enabled = true;
                        this.tbHeight.Enabled = true;
                        break;
                }
            }
            this.pFixedQuality.Enabled = this.rbFixedQuality.Checked;
            this.pVariableQuality.Enabled = this.rbVariableQuality.Checked;
            // The target size is converted only when its text is valid, so the cost label never
            // reflects unparsable input and shows "-" instead.
            if (((NumberValidator)this.tbTargetSize.Tag).Valid(this.tbTargetSize.Text))
            {
                // This writes TargetSize into the shared data object on every edit, not only on
                // save.
                SetTargetSize();
                this.lCost.Text = RawSize.GetRawSize(optimizerData.CostPerImage);
            }
            else
            {
                this.lCost.Text = "-";
            }
        }

        private void OnUpdate(object obj, EventArgs ea)
        {
            // Checked against null because no handler may be attached.
            if(Updated != null)
            {
                Updated(obj, ea);
            }
        }
        private void ButtonCommonSizesOnClick(object obj, EventArgs ea)
        {
            // The dialog opens on the size currently typed, rounded to whole pixels.
            CommonSizesDialog commonSizesDialog = new CommonSizesDialog(
                this.CurrentSize
            );
            if (commonSizesDialog.ShowDialog() == DialogResult.OK)
            {
                Size newSize = commonSizesDialog.SelectedSize;
                // A zero width or height from the dialog is ignored and leaves the fields
                // untouched.
                if(newSize.Width != 0 && newSize.Height !=0)
                {
                    // Switches to "custom size" so both boxes are editable before the exact size
                    // is written into them.
                    this.cbAspect.SelectedIndex = 2;
                    // Setting Text raises TextChanged, so Updated fires once for width and once
                    // for height.
                    this.tbWidth.Text = newSize.Width.ToString();
                    this.tbHeight.Text = newSize.Height.ToString();
                    // Called directly because SelectedIndexChanged does not fire when the aspect
                    // was already "custom size".
                    this.UpdateView(obj, ea);
                }
            }
            // The dialog is disposed after every close, whatever the result.
            commonSizesDialog.Dispose();
        }
        private void SetTargetSize()
        {
            // Index 0, 1, 2 (B, KB, MB) gives 1, 1024 and 1048576, so 50 with MB selected becomes
            // 52428800 bytes; the long cast drops any fraction.
            double exp = Math.Pow(1024, cbMemory.SelectedIndex);
            this.optimizerData.TargetSize = (long)(
                ((NumberValidator)this.tbTargetSize.Tag).GetCorrectValue(this.tbTargetSize.Text) * exp
            );
        }
        //---------------------------------------------------------------
        #endregion

        #region Designer
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify.
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbResize = new System.Windows.Forms.RadioButton();
            this.rbDontResize = new System.Windows.Forms.RadioButton();
            this.pResize = new System.Windows.Forms.Panel();
            this.cbAspect = new System.Windows.Forms.ComboBox();
            this.cbUnits = new System.Windows.Forms.ComboBox();
            this.cbFilter = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbWidth = new System.Windows.Forms.TextBox();
            this.tbHeight = new System.Windows.Forms.TextBox();
            this.pCommonSizes = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.chbKeepExif = new System.Windows.Forms.CheckBox();
            this.rbVariableQuality = new System.Windows.Forms.RadioButton();
            this.pFixedQuality = new System.Windows.Forms.Panel();
            this.rbFixedQuality = new System.Windows.Forms.RadioButton();
            this.pVariableQuality = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.lCost = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cbMemory = new System.Windows.Forms.ComboBox();
            this.tbTargetSize = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.pResize.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.pVariableQuality.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbResize);
            this.groupBox1.Controls.Add(this.rbDontResize);
            this.groupBox1.Controls.Add(this.pResize);
            this.groupBox1.Controls.Add(this.pCommonSizes);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(384, 168);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Resize";
            // 
            // rbResize
            // 
            this.rbResize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbResize.Location = new System.Drawing.Point(16, 48);
            this.rbResize.Name = "rbResize";
            this.rbResize.Size = new System.Drawing.Size(240, 24);
            this.rbResize.TabIndex = 2;
            this.rbResize.Text = "resize images";
            // 
            // rbDontResize
            // 
            this.rbDontResize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbDontResize.Location = new System.Drawing.Point(16, 24);
            this.rbDontResize.Name = "rbDontResize";
            this.rbDontResize.Size = new System.Drawing.Size(360, 24);
            this.rbDontResize.TabIndex = 1;
            this.rbDontResize.Text = "don\'t resize images";
            // 
            // pResize
            // 
            this.pResize.Controls.Add(this.cbAspect);
            this.pResize.Controls.Add(this.cbUnits);
            this.pResize.Controls.Add(this.cbFilter);
            this.pResize.Controls.Add(this.label4);
            this.pResize.Controls.Add(this.label2);
            this.pResize.Controls.Add(this.label1);
            this.pResize.Controls.Add(this.tbWidth);
            this.pResize.Controls.Add(this.tbHeight);
            this.pResize.Location = new System.Drawing.Point(32, 80);
            this.pResize.Name = "pResize";
            this.pResize.Size = new System.Drawing.Size(256, 72);
            this.pResize.TabIndex = 2;
            // 
            // cbAspect
            // 
            this.cbAspect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAspect.Items.AddRange(new object[] {
            "keep aspect (W)",
            "keep aspect (H)",
            "custom size"});
            this.cbAspect.Location = new System.Drawing.Point(128, 24);
            this.cbAspect.Name = "cbAspect";
            this.cbAspect.Size = new System.Drawing.Size(128, 21);
            this.cbAspect.TabIndex = 15;
            // 
            // cbUnits
            // 
            this.cbUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbUnits.Items.AddRange(new object[] {
            "pixels",
            "percent"});
            this.cbUnits.Location = new System.Drawing.Point(128, 0);
            this.cbUnits.Name = "cbUnits";
            this.cbUnits.Size = new System.Drawing.Size(128, 21);
            this.cbUnits.TabIndex = 11;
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
            this.cbFilter.Location = new System.Drawing.Point(128, 48);
            this.cbFilter.Name = "cbFilter";
            this.cbFilter.Size = new System.Drawing.Size(128, 21);
            this.cbFilter.TabIndex = 10;
            // 
            // label4
            // 
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label4.Location = new System.Drawing.Point(0, 48);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(128, 23);
            this.label4.TabIndex = 9;
            this.label4.Text = "Filter:";
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(0, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 23);
            this.label2.TabIndex = 5;
            this.label2.Text = "Height:";
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 23);
            this.label1.TabIndex = 3;
            this.label1.Text = "Width:";
            // 
            // tbWidth
            // 
            this.tbWidth.Location = new System.Drawing.Point(56, 0);
            this.tbWidth.Name = "tbWidth";
            this.tbWidth.Size = new System.Drawing.Size(48, 20);
            this.tbWidth.TabIndex = 3;
            this.tbWidth.Text = "100";
            // 
            // tbHeight
            // 
            this.tbHeight.Location = new System.Drawing.Point(56, 24);
            this.tbHeight.Name = "tbHeight";
            this.tbHeight.Size = new System.Drawing.Size(48, 20);
            this.tbHeight.TabIndex = 4;
            this.tbHeight.Text = "100";
            // 
            // pCommonSizes
            // 
            this.pCommonSizes.Location = new System.Drawing.Point(256, 48);
            this.pCommonSizes.Name = "pCommonSizes";
            this.pCommonSizes.Size = new System.Drawing.Size(112, 24);
            this.pCommonSizes.TabIndex = 2;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.groupBox3);
            this.groupBox2.Controls.Add(this.rbVariableQuality);
            this.groupBox2.Controls.Add(this.pFixedQuality);
            this.groupBox2.Controls.Add(this.rbFixedQuality);
            this.groupBox2.Controls.Add(this.pVariableQuality);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox2.Location = new System.Drawing.Point(8, 184);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(384, 256);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Compression (JPEG)";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.chbKeepExif);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox3.Location = new System.Drawing.Point(8, 192);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(368, 56);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            // 
            // chbKeepExif
            // 
            this.chbKeepExif.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbKeepExif.Location = new System.Drawing.Point(16, 24);
            this.chbKeepExif.Name = "chbKeepExif";
            this.chbKeepExif.Size = new System.Drawing.Size(344, 24);
            this.chbKeepExif.TabIndex = 3;
            this.chbKeepExif.Text = "keep EXIF tags";
            // 
            // rbVariableQuality
            // 
            this.rbVariableQuality.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbVariableQuality.Location = new System.Drawing.Point(16, 88);
            this.rbVariableQuality.Name = "rbVariableQuality";
            this.rbVariableQuality.Size = new System.Drawing.Size(360, 24);
            this.rbVariableQuality.TabIndex = 2;
            this.rbVariableQuality.Text = "variable quality";
            // 
            // pFixedQuality
            // 
            this.pFixedQuality.Location = new System.Drawing.Point(32, 56);
            this.pFixedQuality.Name = "pFixedQuality";
            this.pFixedQuality.Size = new System.Drawing.Size(320, 20);
            this.pFixedQuality.TabIndex = 1;
            // 
            // rbFixedQuality
            // 
            this.rbFixedQuality.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbFixedQuality.Location = new System.Drawing.Point(16, 24);
            this.rbFixedQuality.Name = "rbFixedQuality";
            this.rbFixedQuality.Size = new System.Drawing.Size(360, 24);
            this.rbFixedQuality.TabIndex = 0;
            this.rbFixedQuality.Text = "fixed quality";
            // 
            // pVariableQuality
            // 
            this.pVariableQuality.Controls.Add(this.label3);
            this.pVariableQuality.Controls.Add(this.lCost);
            this.pVariableQuality.Controls.Add(this.label5);
            this.pVariableQuality.Controls.Add(this.cbMemory);
            this.pVariableQuality.Controls.Add(this.tbTargetSize);
            this.pVariableQuality.Location = new System.Drawing.Point(32, 120);
            this.pVariableQuality.Name = "pVariableQuality";
            this.pVariableQuality.Size = new System.Drawing.Size(232, 56);
            this.pVariableQuality.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 23);
            this.label3.TabIndex = 3;
            this.label3.Text = "Target size:";
            // 
            // lCost
            // 
            this.lCost.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lCost.Location = new System.Drawing.Point(104, 32);
            this.lCost.Name = "lCost";
            this.lCost.Size = new System.Drawing.Size(128, 23);
            this.lCost.TabIndex = 10;
            this.lCost.Text = "lCost";
            // 
            // label5
            // 
            this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label5.Location = new System.Drawing.Point(0, 32);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(104, 23);
            this.label5.TabIndex = 9;
            this.label5.Text = "Cost per image:";
            // 
            // cbMemory
            // 
            this.cbMemory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMemory.Items.AddRange(new object[] {
            "B",
            "KB",
            "MB"});
            this.cbMemory.Location = new System.Drawing.Point(184, 0);
            this.cbMemory.Name = "cbMemory";
            this.cbMemory.Size = new System.Drawing.Size(48, 21);
            this.cbMemory.TabIndex = 8;
            // 
            // tbTargetSize
            // 
            this.tbTargetSize.Location = new System.Drawing.Point(80, 0);
            this.tbTargetSize.Name = "tbTargetSize";
            this.tbTargetSize.Size = new System.Drawing.Size(80, 20);
            this.tbTargetSize.TabIndex = 5;
            this.tbTargetSize.Text = "";
            // 
            // FileOptimizerControl
            // 
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "FileOptimizerControl";
            this.Size = new System.Drawing.Size(400, 448);
            this.groupBox1.ResumeLayout(false);
            this.pResize.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.pVariableQuality.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        //---------------------------------------------------------------
        #endregion
    }
}
