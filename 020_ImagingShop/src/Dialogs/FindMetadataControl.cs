/*
 * A settings-backed panel of photo metadata search criteria: lens aperture, exposure time, ISO,
 * exposure bias, flash and focal length, each switched on by its own check box. The constructor
 * reads every value from MainClass.Settings, fills the value and comparison lists, and only then
 * selects the stored indices. UpdateQuery hands the checked flags, the selected indices and the
 * validated focal length to SearchServiceData.SetMetadataCriteria, and SaveSettings writes the
 * same values back under the same keys. A list item's position is its meaning, because the indices
 * are stored and cast to enums rather than read as text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WelmeRa.Components;

using ImagingShop.Services;
using ImagingShop.Dialogs;

namespace ImagingShop.Dialogs {
    public sealed class FindMetadataControl : System.Windows.Forms.UserControl, IFindControl {
        /// <summary>
        /// Serves as both the settings fallback in the constructor and the reset text in
        /// SetDefaults, so a reset looks the same as a first run.
        /// </summary>
        const string DEFAULT_FOCAL_LENGTH = "50.0";
        /// <summary>
        /// These two bounds feed both the validator's range text and its Minimum and Maximum, so
        /// changing one updates both.
        /// </summary>
        private const int MIN_FOCAL_LENGTH = 1;
        private const int MAX_FOCAL_LENGTH = 5000;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox cbLensAperture;
        private System.Windows.Forms.ComboBox cbLensApertureType;
        private System.Windows.Forms.ComboBox cbFlash;
        private System.Windows.Forms.ComboBox cbExposureTimeType;
        private System.Windows.Forms.ComboBox cbExposureTime;
        private System.Windows.Forms.ComboBox cbExposureBiasType;
        private System.Windows.Forms.ComboBox cbExposureBias;
        private System.Windows.Forms.ComboBox cbFocalLengthType;
        private System.Windows.Forms.ComboBox cbISOType;
        private System.Windows.Forms.ComboBox cbISO;
        private System.Windows.Forms.Panel pLensAperture;
        private System.Windows.Forms.Panel pExposureTime;
        private System.Windows.Forms.Panel pExposureBias;
        private System.Windows.Forms.Panel pFocalLength;
        private System.Windows.Forms.Panel pISO;
        private System.Windows.Forms.CheckBox chbLensAperture;
        private System.Windows.Forms.CheckBox chbExposureTime;
        private System.Windows.Forms.CheckBox chbExposureBias;
        private System.Windows.Forms.CheckBox chbFlash;
        private System.Windows.Forms.CheckBox chbFocalLength;
        private System.Windows.Forms.CheckBox chbISO;
        private System.Windows.Forms.TextBox tbFocalLength;

        /// <summary>
        /// Read once from settings in the constructor. SaveSettings stores its own parameter and
        /// never updates this field, so IsChecked keeps its construction-time value.
        /// </summary>
        private bool isChecked;
        /// <summary>
        /// One instance is shared by the text box validation, UpdateQuery and SaveSettings, so all
        /// three judge the focal length text by the same limits.
        /// </summary>
        private NumberValidator numberValidator;
        

        public bool IsChecked { get { return isChecked; } }
        /// <summary>
        /// Used as the fallback when no "IsChecked" setting exists yet.
        /// </summary>
        public bool DefaultChecked { get { return false; } }
        /// <summary>
        /// Translated on each read with this.Name as context. ToString returns it as well.
        /// </summary>
        public string Caption { get { return MainClass.Language.Translate("Advanced", this.Name); } }

        public FindMetadataControl() {
            InitializeComponent();
            isChecked = (bool)MainClass.Settings.GetItemValue(this.Name, "IsChecked", typeof(bool), DefaultChecked);

            // Each list choice is stored as a ushort index, and the default 0 selects the first
            // item of the list.
            bool showLensAperture = (bool)MainClass.Settings.GetItemValue(this.Name, "ShowLensAperture", typeof(bool), false);
            ushort lensAperture = (ushort)MainClass.Settings.GetItemValue(this.Name, "LensAperture", typeof(ushort), (ushort)0);
            ushort lensApertureType = (ushort)MainClass.Settings.GetItemValue(this.Name, "LensApertureType", typeof(ushort), (ushort)0);
            bool showExposureTime = (bool)MainClass.Settings.GetItemValue(this.Name, "ShowExposureTime", typeof(bool), false);
            ushort exposureTime = (ushort)MainClass.Settings.GetItemValue(this.Name, "ExposureTime", typeof(ushort), (ushort)0);
            ushort exposureTimeType = (ushort)MainClass.Settings.GetItemValue(this.Name, "ExposureTimeType", typeof(ushort), (ushort)0);
            bool showISO = (bool)MainClass.Settings.GetItemValue(this.Name, "ShowISO", typeof(bool), false);
            ushort iso = (ushort)MainClass.Settings.GetItemValue(this.Name, "ISO", typeof(ushort), (ushort)0);
            ushort isoType = (ushort)MainClass.Settings.GetItemValue(this.Name, "ISOType", typeof(ushort), (ushort)0);
            bool showExposureBias = (bool)MainClass.Settings.GetItemValue(this.Name, "ShowExposureBias", typeof(bool), false);
            ushort exposureBias = (ushort)MainClass.Settings.GetItemValue(this.Name, "ExposureBias", typeof(ushort), (ushort)0);
            ushort exposureBiasType = (ushort)MainClass.Settings.GetItemValue(this.Name, "ExposureBiasType", typeof(ushort), (ushort)0);
            bool showFlash = (bool)MainClass.Settings.GetItemValue(this.Name, "ShowFlash", typeof(bool), false);
            ushort flash = (ushort)MainClass.Settings.GetItemValue(this.Name, "Flash", typeof(ushort), (ushort)0);
            bool showFocalLength = (bool)MainClass.Settings.GetItemValue(this.Name, "ShowFocalLength", typeof(bool), false);
            string focalLength = (string)MainClass.Settings.GetItemValue(this.Name, "FocalLength", typeof(string), DEFAULT_FOCAL_LENGTH);
            ushort focalLengthType = (ushort)MainClass.Settings.GetItemValue(this.Name, "FocalLengthType", typeof(ushort), (ushort)0);
            
            string focalLengthRange;
            // With the current bounds this gives "1-5000".
            focalLengthRange = MIN_FOCAL_LENGTH + "-" + MAX_FOCAL_LENGTH;

            numberValidator = new NumberValidator(focalLengthRange, focalLengthRange);
            numberValidator.Minimum = MIN_FOCAL_LENGTH;
            numberValidator.Maximum = MAX_FOCAL_LENGTH;
            numberValidator.Round = 1;

            TextBoxValidator tbvalidator = new TextBoxValidator();
            // Attaches numberValidator to the focal length text box.
            tbvalidator.SetValidator(tbFocalLength, numberValidator);

            // Item order matters here: UpdateQuery casts the selected index directly to
            // NumberComparationType. Index 0 ("less") must therefore match the enum's first value,
            // and so on.
            object[] comparationItems = new object[] {"less", "less or equal", "equal", "more or equal", "more", "not equal"};
            
            // This instance only supplies the value lists, and their order gives the indices that
            // UpdateQuery passes on.
            ImagingShop.Services.SearchServiceData data = new ImagingShop.Services.SearchServiceData();
            
            foreach (double apertureValue in data.LensApertureValues)
            {
                // Rounds to one decimal place, so 5.66 shows as "5.7" and 2.8 stays "2.8".
                // Convert.ToString follows the current culture, so the decimal separator may be a
                // comma.
                cbLensAperture.Items.Add(Convert.ToString(Math.Round(apertureValue, 1)));
            }
            
            foreach (string exposureTimeName in data.ExposureTimeNames)
            {
                cbExposureTime.Items.Add(exposureTimeName);
            }

            foreach (double isoValue in data.ISOValues)
            {
                // Rounds to a whole number, so 99.6 shows as "100". Math.Round rounds halves to
                // even by default, so 12.5 shows as "12".
                cbISO.Items.Add(Convert.ToString(Math.Round(isoValue)));
            }
            
            foreach (string exposureBiasName in data.ExposureBiasNames)
            {
                cbExposureBias.Items.Add(exposureBiasName);
            }

            cbLensApertureType.Items.AddRange(comparationItems);
            cbExposureTimeType.Items.AddRange(comparationItems);
            cbISOType.Items.AddRange(comparationItems);
            cbExposureBiasType.Items.AddRange(comparationItems);
            cbFocalLengthType.Items.AddRange(comparationItems);


            // The indices are applied only after every list is filled. Setting a SelectedIndex at
            // or above a list's item count throws ArgumentOutOfRangeException, so stored indices
            // must fit the current lists.
            chbLensAperture.Checked = showLensAperture;
            cbLensAperture.SelectedIndex = lensAperture;
            cbLensApertureType.SelectedIndex = lensApertureType;
            chbExposureTime.Checked = showExposureTime;
            cbExposureTime.SelectedIndex = exposureTime;
            cbExposureTimeType.SelectedIndex = exposureTimeType;
            chbISO.Checked = showISO;
            cbISO.SelectedIndex = iso;
            cbISOType.SelectedIndex = isoType; 
            chbExposureBias.Checked = showExposureBias;
            cbExposureBias.SelectedIndex = exposureBias;
            cbExposureBiasType.SelectedIndex = exposureBiasType;
            chbFlash.Checked = showFlash;
            // cbFlash gets its four items in InitializeComponent, and UpdateQuery casts its index
            // to FlashValue.
            cbFlash.SelectedIndex = flash;
            chbFocalLength.Checked = showFocalLength;
            tbFocalLength.Text = focalLength;
            cbFocalLengthType.SelectedIndex = focalLengthType;
            MainClass.Language.Translate(this, Name);

            // One handler serves all six check boxes. It listens to Click, which setting Checked
            // in code does not raise, so the constructor and SetDefaults call UpdateView
            // themselves.
            EventHandler handler = new EventHandler(this.UpdateView);
            chbLensAperture.Click += handler;
            chbExposureTime.Click += handler;
            chbISO.Click += handler;
            chbExposureBias.Click += handler;
            chbFlash.Click += handler;
            chbFocalLength.Click += handler;
            UpdateView(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passes raw list indices together with each check box state; this method does no
        /// filtering of its own. Focal length is the one exception, counted only when its box is
        /// checked and its text passes numberValidator.
        /// </summary>
        public void UpdateQuery(ref ImagingShop.Services.SearchServiceData data) {
            bool showFocalLength = false;
            // Sent when focal length is off or its text is invalid. In that case the flag passed
            // beside it is false.
            double focalLength = 1;
            if (chbFocalLength.Checked && numberValidator.Valid(tbFocalLength.Text)) {
                showFocalLength = true;
                // Uses the validator's corrected value rather than the raw text, so
                // SetMetadataCriteria receives a number limited by the validator.
                focalLength = numberValidator.GetCorrectValue(tbFocalLength.Text);
            }

            data.SetMetadataCriteria(
                                    chbLensAperture.Checked, cbLensAperture.SelectedIndex, ((NumberComparationType)cbLensApertureType.SelectedIndex), 
                                    chbExposureTime.Checked, cbExposureTime.SelectedIndex, ((NumberComparationType)cbExposureTimeType.SelectedIndex),
                                    chbISO.Checked, cbISO.SelectedIndex, ((NumberComparationType)cbISOType.SelectedIndex),
                                    chbExposureBias.Checked, cbExposureBias.SelectedIndex, ((NumberComparationType)cbExposureBiasType.SelectedIndex), 
                                    chbFlash.Checked, ((FlashValue)cbFlash.SelectedIndex),  
                                    showFocalLength, focalLength, ((NumberComparationType)cbFocalLengthType.SelectedIndex)
                                    );
        }

        /// <summary>
        /// Turns every criterion off, selects the first item of every list and restores the default
        /// focal length text. It then refreshes which panels are enabled.
        /// </summary>
        public void SetDefaults() {
            chbLensAperture.Checked = false;
            cbLensAperture.SelectedIndex = 0;
            cbLensApertureType.SelectedIndex = 0;
            chbExposureTime.Checked = false;
            cbExposureTime.SelectedIndex = 0;
            cbExposureTimeType.SelectedIndex = 0;
            chbISO.Checked = false;
            cbISO.SelectedIndex = 0;
            cbISOType.SelectedIndex = 0;
            chbExposureBias.Checked = false;
            cbExposureBias.SelectedIndex = 0;
            cbExposureBiasType.SelectedIndex = 0;
            chbFlash.Checked = false;
            cbFlash.SelectedIndex = 0;
            chbFocalLength.Checked = false;
            tbFocalLength.Text = DEFAULT_FOCAL_LENGTH;
            cbFocalLengthType.SelectedIndex = 0;
            UpdateView(this, EventArgs.Empty);
        }
  
        /// <summary>
        /// The keys must match the ones the constructor reads. The isChecked parameter, not the
        /// field, is what gets stored.
        /// </summary>
        public void SaveSettings(bool isChecked) {
            MainClass.Settings.SetItemValue(this.Name, "IsChecked", isChecked);
            MainClass.Settings.SetItemValue(this.Name, "ShowLensAperture", chbLensAperture.Checked);
            MainClass.Settings.SetItemValue(this.Name, "LensAperture", cbLensAperture.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "LensApertureType", cbLensApertureType.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "ShowExposureTime", chbExposureTime.Checked);
            MainClass.Settings.SetItemValue(this.Name, "ExposureTime", cbExposureTime.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "ExposureTimeType", cbExposureTimeType.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "ShowISO", chbISO.Checked);
            MainClass.Settings.SetItemValue(this.Name, "ISO", cbISO.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "ISOType", cbISOType.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "ShowExposureBias", chbExposureBias.Checked);
            MainClass.Settings.SetItemValue(this.Name, "ExposureBias", cbExposureBias.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "ExposureBiasType", cbExposureBiasType.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "ShowFlash", chbFlash.Checked);
            MainClass.Settings.SetItemValue(this.Name, "Flash", cbFlash.SelectedIndex);
            MainClass.Settings.SetItemValue(this.Name, "ShowFocalLength", chbFocalLength.Checked);
            // Stores the validator-corrected number rather than the text as typed.
            MainClass.Settings.SetItemValue(this.Name, "FocalLength", numberValidator.GetCorrectValue(tbFocalLength.Text));
            MainClass.Settings.SetItemValue(this.Name, "FocalLengthType", cbFocalLengthType.SelectedIndex);
        }

        /// <summary>
        /// Disabling a panel also disables the value and comparison lists inside it. Flash has no
        /// panel, so its combo box is toggled directly.
        /// </summary>
        private void UpdateView(object obj, EventArgs ea) {
            pLensAperture.Enabled = chbLensAperture.Checked;
            pExposureTime.Enabled = chbExposureTime.Checked;
            pISO.Enabled = chbISO.Checked;
            pExposureBias.Enabled = chbExposureBias.Checked;
            cbFlash.Enabled = chbFlash.Checked;
            pFocalLength.Enabled = chbFocalLength.Checked;
        }

        /// <summary>
        /// Lets any list that shows this control display its translated caption.
        /// </summary>
        public override string ToString() {
            return Caption;
        }
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Only the components container is disposed here; base.Dispose then handles the child
            // controls.
            if( disposing ) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chbLensAperture = new System.Windows.Forms.CheckBox();
            this.pLensAperture = new System.Windows.Forms.Panel();
            this.cbLensApertureType = new System.Windows.Forms.ComboBox();
            this.cbLensAperture = new System.Windows.Forms.ComboBox();
            this.chbExposureTime = new System.Windows.Forms.CheckBox();
            this.chbExposureBias = new System.Windows.Forms.CheckBox();
            this.chbFlash = new System.Windows.Forms.CheckBox();
            this.chbFocalLength = new System.Windows.Forms.CheckBox();
            this.chbISO = new System.Windows.Forms.CheckBox();
            this.cbFlash = new System.Windows.Forms.ComboBox();
            this.pExposureTime = new System.Windows.Forms.Panel();
            this.cbExposureTimeType = new System.Windows.Forms.ComboBox();
            this.cbExposureTime = new System.Windows.Forms.ComboBox();
            this.pExposureBias = new System.Windows.Forms.Panel();
            this.cbExposureBiasType = new System.Windows.Forms.ComboBox();
            this.cbExposureBias = new System.Windows.Forms.ComboBox();
            this.pFocalLength = new System.Windows.Forms.Panel();
            this.tbFocalLength = new System.Windows.Forms.TextBox();
            this.cbFocalLengthType = new System.Windows.Forms.ComboBox();
            this.pISO = new System.Windows.Forms.Panel();
            this.cbISOType = new System.Windows.Forms.ComboBox();
            this.cbISO = new System.Windows.Forms.ComboBox();
            this.pLensAperture.SuspendLayout();
            this.pExposureTime.SuspendLayout();
            this.pExposureBias.SuspendLayout();
            this.pFocalLength.SuspendLayout();
            this.pISO.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(32, 128);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(248, 120);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // chbLensAperture
            // 
            this.chbLensAperture.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbLensAperture.Location = new System.Drawing.Point(8, 8);
            this.chbLensAperture.Name = "chbLensAperture";
            this.chbLensAperture.Size = new System.Drawing.Size(136, 24);
            this.chbLensAperture.TabIndex = 0;
            this.chbLensAperture.Text = "Lens Aperture:";
            // 
            // pLensAperture
            // 
            this.pLensAperture.Controls.Add(this.cbLensApertureType);
            this.pLensAperture.Controls.Add(this.cbLensAperture);
            this.pLensAperture.Location = new System.Drawing.Point(144, 8);
            this.pLensAperture.Name = "pLensAperture";
            this.pLensAperture.Size = new System.Drawing.Size(248, 24);
            this.pLensAperture.TabIndex = 1;
            // 
            // cbLensApertureType
            // 
            this.cbLensApertureType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLensApertureType.Location = new System.Drawing.Point(128, 0);
            this.cbLensApertureType.Name = "cbLensApertureType";
            this.cbLensApertureType.Size = new System.Drawing.Size(121, 21);
            this.cbLensApertureType.TabIndex = 1;
            // 
            // cbLensAperture
            // 
            this.cbLensAperture.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLensAperture.Location = new System.Drawing.Point(0, 0);
            this.cbLensAperture.Name = "cbLensAperture";
            this.cbLensAperture.Size = new System.Drawing.Size(121, 21);
            this.cbLensAperture.TabIndex = 0;
            // 
            // chbExposureTime
            // 
            this.chbExposureTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbExposureTime.Location = new System.Drawing.Point(8, 40);
            this.chbExposureTime.Name = "chbExposureTime";
            this.chbExposureTime.Size = new System.Drawing.Size(136, 24);
            this.chbExposureTime.TabIndex = 2;
            this.chbExposureTime.Text = "Exposure Time:";
            // 
            // chbExposureBias
            // 
            this.chbExposureBias.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbExposureBias.Location = new System.Drawing.Point(8, 104);
            this.chbExposureBias.Name = "chbExposureBias";
            this.chbExposureBias.Size = new System.Drawing.Size(136, 24);
            this.chbExposureBias.TabIndex = 3;
            this.chbExposureBias.Text = "Exposure Bias:";
            // 
            // chbFlash
            // 
            this.chbFlash.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbFlash.Location = new System.Drawing.Point(8, 136);
            this.chbFlash.Name = "chbFlash";
            this.chbFlash.Size = new System.Drawing.Size(136, 24);
            this.chbFlash.TabIndex = 4;
            this.chbFlash.Text = "Flash:";
            // 
            // chbFocalLength
            // 
            this.chbFocalLength.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbFocalLength.Location = new System.Drawing.Point(8, 168);
            this.chbFocalLength.Name = "chbFocalLength";
            this.chbFocalLength.Size = new System.Drawing.Size(136, 24);
            this.chbFocalLength.TabIndex = 5;
            this.chbFocalLength.Text = "Focal Length:";
            // 
            // chbISO
            // 
            this.chbISO.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbISO.Location = new System.Drawing.Point(8, 72);
            this.chbISO.Name = "chbISO";
            this.chbISO.Size = new System.Drawing.Size(136, 24);
            this.chbISO.TabIndex = 6;
            this.chbISO.Text = "ISO Speed:";
            // 
            // cbFlash
            // 
            this.cbFlash.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFlash.Items.AddRange(new object[] {
                                                         "did not fire",
                                                         "fired",
                                                         "strobe light not detected",
                                                         "strobe light detected"});
            this.cbFlash.Location = new System.Drawing.Point(144, 136);
            this.cbFlash.Name = "cbFlash";
            this.cbFlash.Size = new System.Drawing.Size(248, 21);
            this.cbFlash.TabIndex = 7;
            // 
            // pExposureTime
            // 
            this.pExposureTime.Controls.Add(this.cbExposureTimeType);
            this.pExposureTime.Controls.Add(this.cbExposureTime);
            this.pExposureTime.Location = new System.Drawing.Point(144, 40);
            this.pExposureTime.Name = "pExposureTime";
            this.pExposureTime.Size = new System.Drawing.Size(248, 24);
            this.pExposureTime.TabIndex = 8;
            // 
            // cbExposureTimeType
            // 
            this.cbExposureTimeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbExposureTimeType.Location = new System.Drawing.Point(128, 0);
            this.cbExposureTimeType.Name = "cbExposureTimeType";
            this.cbExposureTimeType.Size = new System.Drawing.Size(121, 21);
            this.cbExposureTimeType.TabIndex = 1;
            // 
            // cbExposureTime
            // 
            this.cbExposureTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbExposureTime.Location = new System.Drawing.Point(0, 0);
            this.cbExposureTime.Name = "cbExposureTime";
            this.cbExposureTime.Size = new System.Drawing.Size(121, 21);
            this.cbExposureTime.TabIndex = 0;
            // 
            // pExposureBias
            // 
            this.pExposureBias.Controls.Add(this.cbExposureBiasType);
            this.pExposureBias.Controls.Add(this.cbExposureBias);
            this.pExposureBias.Location = new System.Drawing.Point(144, 104);
            this.pExposureBias.Name = "pExposureBias";
            this.pExposureBias.Size = new System.Drawing.Size(248, 24);
            this.pExposureBias.TabIndex = 9;
            // 
            // cbExposureBiasType
            // 
            this.cbExposureBiasType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbExposureBiasType.Location = new System.Drawing.Point(128, 0);
            this.cbExposureBiasType.Name = "cbExposureBiasType";
            this.cbExposureBiasType.Size = new System.Drawing.Size(121, 21);
            this.cbExposureBiasType.TabIndex = 1;
            // 
            // cbExposureBias
            // 
            this.cbExposureBias.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbExposureBias.Location = new System.Drawing.Point(0, 0);
            this.cbExposureBias.Name = "cbExposureBias";
            this.cbExposureBias.Size = new System.Drawing.Size(121, 21);
            this.cbExposureBias.TabIndex = 0;
            // 
            // pFocalLength
            // 
            this.pFocalLength.Controls.Add(this.tbFocalLength);
            this.pFocalLength.Controls.Add(this.cbFocalLengthType);
            this.pFocalLength.Location = new System.Drawing.Point(144, 168);
            this.pFocalLength.Name = "pFocalLength";
            this.pFocalLength.Size = new System.Drawing.Size(248, 24);
            this.pFocalLength.TabIndex = 10;
            // 
            // tbFocalLength
            // 
            this.tbFocalLength.Location = new System.Drawing.Point(0, 0);
            this.tbFocalLength.Name = "tbFocalLength";
            this.tbFocalLength.Size = new System.Drawing.Size(88, 20);
            this.tbFocalLength.TabIndex = 2;
            this.tbFocalLength.Text = "";
            // 
            // cbFocalLengthType
            // 
            this.cbFocalLengthType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFocalLengthType.Location = new System.Drawing.Point(128, 0);
            this.cbFocalLengthType.Name = "cbFocalLengthType";
            this.cbFocalLengthType.Size = new System.Drawing.Size(121, 21);
            this.cbFocalLengthType.TabIndex = 1;
            // 
            // pISO
            // 
            this.pISO.Controls.Add(this.cbISOType);
            this.pISO.Controls.Add(this.cbISO);
            this.pISO.Location = new System.Drawing.Point(144, 72);
            this.pISO.Name = "pISO";
            this.pISO.Size = new System.Drawing.Size(248, 24);
            this.pISO.TabIndex = 11;
            // 
            // cbISOType
            // 
            this.cbISOType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbISOType.Location = new System.Drawing.Point(128, 0);
            this.cbISOType.Name = "cbISOType";
            this.cbISOType.Size = new System.Drawing.Size(121, 21);
            this.cbISOType.TabIndex = 1;
            // 
            // cbISO
            // 
            this.cbISO.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbISO.Location = new System.Drawing.Point(0, 0);
            this.cbISO.Name = "cbISO";
            this.cbISO.Size = new System.Drawing.Size(121, 21);
            this.cbISO.TabIndex = 0;
            // 
            // FindMetadataControl
            // 
            this.Controls.Add(this.pISO);
            this.Controls.Add(this.pFocalLength);
            this.Controls.Add(this.pExposureBias);
            this.Controls.Add(this.pExposureTime);
            this.Controls.Add(this.cbFlash);
            this.Controls.Add(this.chbISO);
            this.Controls.Add(this.chbFocalLength);
            this.Controls.Add(this.chbFlash);
            this.Controls.Add(this.chbExposureBias);
            this.Controls.Add(this.chbExposureTime);
            this.Controls.Add(this.pLensAperture);
            this.Controls.Add(this.chbLensAperture);
            this.Name = "FindMetadataControl";
            this.Size = new System.Drawing.Size(400, 200);
            this.pLensAperture.ResumeLayout(false);
            this.pExposureTime.ResumeLayout(false);
            this.pExposureBias.ResumeLayout(false);
            this.pFocalLength.ResumeLayout(false);
            this.pISO.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
