/*
 * Holds the file-name, extension and image-format criteria of a search dialog page. The
 * constructor reads the last saved values from MainClass.Settings, using the control's Name as the
 * key, and fills the designer panels with case-sensitive text boxes and select/deselect buttons.
 * It builds the checked format list from MainClass.ApplicationInfo.ExtensionItems, so list
 * position i always stands for ExtensionItems[i]. UpdateQuery copies the current state into the
 * search data, SaveSettings writes it back under the same keys, and SetDefaults clears it.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;

using CommandInterface;
using AppInfo;

using ImagingShop.Services;
using WelmeRa.Controls;
using Languages;

namespace ImagingShop.Dialogs
{
    public sealed class FindFilesControl : System.Windows.Forms.UserControl, IFindControl
    {
        private const bool DEFAULT_FILENAME_CASE = false;
        private const bool DEFAULT_EXTENSION_CASE = false;
        private System.Windows.Forms.Label label1;
        private Panel pFilename;
        private System.Windows.Forms.Panel pExtension;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckedListBox chlbFormats;
        private System.Windows.Forms.Panel pSelectAll;
        private System.Windows.Forms.Panel pDeselectAll;
        private CaseSensitiveBoxControl csbFilename;
        private CaseSensitiveBoxControl csbExtension;
        private System.ComponentModel.Container components = null;

        private bool isChecked;
        public bool IsChecked { get { return isChecked; } }
        public bool DefaultChecked { get { return false; } }

        public string Caption { get { return MainClass.Language.Translate("Files", this.Name); } }
        /// <summary>
        /// One flag per list row, in row order, so the flags line up with ExtensionItems by index;
        /// an empty list gives an empty array.
        /// </summary>
        private bool[] Formats 
        {
            get
            {
                bool[] formats = new bool[chlbFormats.Items.Count];
                for (int i = 0; i < chlbFormats.Items.Count; i++) formats[i] = chlbFormats.GetItemChecked(i);
                return formats;
            }
        }

        public FindFilesControl()
        {
            // Must run first, because it sets Name to "FindFilesControl", and every settings key
            // and the translation below depend on that name.
            InitializeComponent();

            isChecked = (bool)MainClass.Settings.GetItemValue(this.Name, "IsChecked", typeof(bool), this.DefaultChecked);
            string filename = (string)MainClass.Settings.GetItemValue(this.Name, "Filename", typeof(string), string.Empty);
            bool filenameCase = (bool)MainClass.Settings.GetItemValue(this.Name, "FilenameCase", typeof(bool), DEFAULT_FILENAME_CASE);
            string extension = (string)MainClass.Settings.GetItemValue(this.Name, "Extension", typeof(string), string.Empty);
            bool extensionCase = (bool)MainClass.Settings.GetItemValue(this.Name, "ExtensionCase", typeof(bool), DEFAULT_EXTENSION_CASE);
            // Null here means no selection was stored, and every format starts unchecked.
            bool[] formats = (bool[])MainClass.Settings.GetItemValue(this.Name, "Formats", typeof(bool[]), null);

            csbFilename = new CaseSensitiveBoxControl(filename, filenameCase);
            csbFilename.Dock = DockStyle.Fill;
            csbFilename.Parent = pFilename;

            csbExtension = new CaseSensitiveBoxControl(extension, extensionCase);
            csbExtension.Dock = DockStyle.Fill;
            csbExtension.Parent = pExtension;

            PushButton buttonSelectAll = new PushButton("Select All");
            buttonSelectAll.Dock = DockStyle.Fill;
            buttonSelectAll.Parent = pSelectAll;
            PushButton buttonDeselectAll = new PushButton("Deselect All");
            buttonDeselectAll.Dock = DockStyle.Fill;
            buttonDeselectAll.Parent = pDeselectAll;

            chlbFormats.BeginUpdate();
            foreach (AppInfo.ExtensionItem i in MainClass.ApplicationInfo.ExtensionItems)
            {
                // Example: an item whose ToString is "JPEG" with extensions "jpg" and "jpeg"
                // becomes the row "JPEG (jpg, jpeg)".
                StringBuilder sb = new StringBuilder(i.ToString());
                sb.Append(" (");
                for (int j = 0; j < i.Extensions.Length; j++)
                {
                    sb.Append(i.Extensions[j]);
                    // The separator is skipped after the last extension, so the list carries no
                    // trailing comma.
                    if (j < i.Extensions.Length - 1) sb.Append(", ");
                }
                sb.Append(")");
                chlbFormats.Items.Add(sb.ToString());
            }

            // Stored flags are matched to rows by position, so they are applied only when their
            // count equals the row count; for example, 5 saved flags against 6 formats are ignored
            // and every row stays unchecked.
            if (formats != null && formats.Length == chlbFormats.Items.Count)
            {
                for (int i = 0; i < formats.Length; i++)
                {
                    chlbFormats.SetItemChecked(i, formats[i]);
                }
            }
            chlbFormats.EndUpdate();

            // Runs after the rows are added, with the same Name used for the settings keys.
            MainClass.Language.Translate(this, this.Name);

            buttonSelectAll.Click  += new EventHandler(ButtonSelectAllOnClick);
            buttonDeselectAll.Click  += new EventHandler(ButtonDeselectAllOnClick);
        }

        /// <summary>
        /// When no format is checked, sif stays null, and SetFilesCriteria gets no format list.
        /// Otherwise each checked index picks the Format of the ExtensionItems entry at that index;
        /// for example, flags [true, false, true] pass the formats of items 0 and 2.
        /// </summary>
        public void UpdateQuery(ref SearchServiceData data) 
        {
            bool[] formats = Formats;
            bool isSelectedAny = false;
            foreach (bool b in formats) if (b) { isSelectedAny = true; break; }
            SupportedImageFormat[] sif = null;

            if (isSelectedAny)
            {
                ArrayList al = new ArrayList();
                for (int i = 0; i < formats.Length; i++)
                {
                    if (formats[i]) 
                        al.Add(MainClass.ApplicationInfo.ExtensionItems[i].Format);
                }
                sif = (SupportedImageFormat[])al.ToArray(typeof(SupportedImageFormat));
            }

            data.SetFilesCriteria(
                csbFilename.Text, csbFilename.CaseSensitive,
                csbExtension.Text, csbExtension.CaseSensitive,
                sif);
        }
        /// <summary>
        /// Resets only the visible criteria to the constants; isChecked and the stored settings are
        /// left as they are.
        /// </summary>
        public void SetDefaults()
        {
            csbFilename.Text = string.Empty;
            csbFilename.CaseSensitive = DEFAULT_FILENAME_CASE;
            csbExtension.Text = string.Empty;
            csbExtension.CaseSensitive = DEFAULT_EXTENSION_CASE;
            SelectDeselectAllFormats(false);
        }
        /// <summary>
        /// Writes the same keys the constructor reads, so they are restored when the control is
        /// next built; the isChecked argument is stored as given and the isChecked field is not
        /// changed.
        /// </summary>
        public void SaveSettings(bool isChecked)
        {
            MainClass.Settings.SetItemValue(this.Name, "IsChecked", isChecked);
            MainClass.Settings.SetItemValue(this.Name, "Filename", csbFilename.Text);
            MainClass.Settings.SetItemValue(this.Name, "FilenameCase", csbFilename.CaseSensitive);
            MainClass.Settings.SetItemValue(this.Name, "Extension", csbExtension.Text);
            MainClass.Settings.SetItemValue(this.Name, "ExtensionCase", csbExtension.CaseSensitive);
            MainClass.Settings.SetItemValue(this.Name, "Formats", Formats);
        }

        private void ButtonSelectAllOnClick(object obj, EventArgs ea)
        {
            SelectDeselectAllFormats(true);
        }
        private void ButtonDeselectAllOnClick(object obj, EventArgs ea)
        {
            SelectDeselectAllFormats(false);
        }

        /// <summary>
        /// BeginUpdate and EndUpdate keep the list from repainting once per row while every box is
        /// set.
        /// </summary>
        private void SelectDeselectAllFormats(bool select)
        {
            chlbFormats.BeginUpdate();
            for (int i = 0; i < chlbFormats.Items.Count; i++)
                chlbFormats.SetItemChecked(i, select);
            chlbFormats.EndUpdate();
        }

        /// <summary>
        /// Returns the translated caption, so any list that shows this control by its string shows
        /// "Files" in the current language.
        /// </summary>
        public override string ToString()
        {
            return Caption;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the child controls, including the
            // ones added in the constructor, are left to base.Dispose.
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// The four panels are empty placeholders, and the constructor fills each with a control
        /// docked to Fill.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.pFilename = new System.Windows.Forms.Panel();
            this.pExtension = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.chlbFormats = new System.Windows.Forms.CheckedListBox();
            this.pSelectAll = new System.Windows.Forms.Panel();
            this.pDeselectAll = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "File name:";
            // 
            // pFilename
            // 
            this.pFilename.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
            this.pFilename.Location = new System.Drawing.Point(104, 8);
            this.pFilename.Name = "pFilename";
            this.pFilename.Size = new System.Drawing.Size(160, 24);
            this.pFilename.TabIndex = 3;
            // 
            // pExtension
            // 
            this.pExtension.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
            this.pExtension.Location = new System.Drawing.Point(104, 40);
            this.pExtension.Name = "pExtension";
            this.pExtension.Size = new System.Drawing.Size(160, 24);
            this.pExtension.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(8, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 23);
            this.label2.TabIndex = 4;
            this.label2.Text = "Extension:";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
            this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label3.Location = new System.Drawing.Point(8, 72);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(256, 23);
            this.label3.TabIndex = 6;
            this.label3.Text = "Image format restriction:";
            // 
            // chlbFormats
            // 
            this.chlbFormats.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.chlbFormats.IntegralHeight = false;
            this.chlbFormats.Location = new System.Drawing.Point(8, 96);
            this.chlbFormats.Name = "chlbFormats";
            this.chlbFormats.Size = new System.Drawing.Size(256, 24);
            this.chlbFormats.TabIndex = 7;
            // 
            // pSelectAll
            // 
            this.pSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pSelectAll.Location = new System.Drawing.Point(8, 128);
            this.pSelectAll.Name = "pSelectAll";
            this.pSelectAll.Size = new System.Drawing.Size(88, 24);
            this.pSelectAll.TabIndex = 8;
            // 
            // pDeselectAll
            // 
            this.pDeselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pDeselectAll.Location = new System.Drawing.Point(104, 128);
            this.pDeselectAll.Name = "pDeselectAll";
            this.pDeselectAll.Size = new System.Drawing.Size(88, 24);
            this.pDeselectAll.TabIndex = 9;
            // 
            // FindFilesControl
            // 
            this.Controls.Add(this.pDeselectAll);
            this.Controls.Add(this.pSelectAll);
            this.Controls.Add(this.chlbFormats);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.pExtension);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pFilename);
            this.Controls.Add(this.label1);
            this.Name = "FindFilesControl";
            this.Size = new System.Drawing.Size(272, 160);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
