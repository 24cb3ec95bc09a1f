/*
 * Shows a language list whose first row is a fixed "default (English)" entry, followed by the name
 * of each language pack from the given LanguageSettings. Picking a row records the choice in
 * LanguageSettings.NewLangIndex, with -1 for the default row and the pack's index otherwise, so
 * every pack sits one row below its index. Applying the tab and restoring defaults pass straight
 * to LanguageSettings; SetDefaults then reselects the row that matches the reset index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImagingShop.Controls
{

    /// <summary>
    /// Implements IInfoProviderControl so a settings host can show it as a tab and call validate,
    /// apply, cancel and default actions.
    /// </summary>
    public sealed class LanguageSettingsControl : UserControl, IInfoProviderControl
    {
        #region private constants
        private const int DEFAULT_WIDTH = 272;
        private const int DEFAULT_HEIGHT = 272;
        #endregion

        #region Designer
        //---------------------------------------------------------------
        private System.Windows.Forms.ListBox lbLanguages;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        //---------------------------------------------------------------
        #endregion
        #region private variables
        //---------------------------------------------------------------
        LanguageSettings languageSettings;
        //---------------------------------------------------------------
        #endregion
        #region public properties
        //---------------------------------------------------------------
        public string TabName
        {
            get { return MainClass.Language.Translate("Language", this.Name); }
        }

        public int DefaultWidth
        {
            get { return DEFAULT_WIDTH; }
        }

        public int DefaultHeight
        {
            get { return DEFAULT_HEIGHT; }
        }

        /// <summary>
        /// Tells the host to stretch the tab; the list box is anchored on all four sides so it
        /// grows with it.
        /// </summary>
        public bool StretchMe
        {
            get { return true; }
        }
        //---------------------------------------------------------------
        #endregion
        #region public methods
        //---------------------------------------------------------------
        public LanguageSettingsControl(LanguageSettings languageSettings)
            : base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.languageSettings = languageSettings;
            // BeginUpdate and EndUpdate bracket the adds so the list redraws once after filling.
            lbLanguages.BeginUpdate();
            //---------------------------------------------------------------
            lbLanguages.Items.Add(MainClass.Language.Translate("default (English)", this.Name));
            // A null or empty pack array leaves only the default row in the list.
            if (languageSettings.LanguagePacks != null && languageSettings.LanguagePacks.Length != 0)
            {
                foreach (Languages.LanguagePack languagePack in languageSettings.LanguagePacks)
                {
                    lbLanguages.Items.Add(languagePack.Name);
                }
            }
            lbLanguages.EndUpdate();
            //---------------------------------------------------------------
            lbLanguages.SelectedIndexChanged +=new EventHandler(ListBoxLanguagesOnSelectedIndexChanged);
            //---------------------------------------------------------------
            UpdateView();
        }

        public bool Validate(ref string message)
        {
            // Nothing here can be invalid, so validation always passes.
            return true;
        }

        public void ApplyChanges()
        {
            languageSettings.SaveChanges();
        }

        public void CancelChanges()
        {

        }

        public void SetDefaults()
        {
            // The defaults are applied to LanguageSettings first and the list is then
            // resynchronised to the reset NewLangIndex.
            languageSettings.SetDefaults();
            UpdateView();
        }
        //---------------------------------------------------------------
        #endregion
        #region private methods
        //---------------------------------------------------------------
        private void ListBoxLanguagesOnSelectedIndexChanged(object obj, EventArgs ea)
        {
            if (lbLanguages.SelectedIndex == 0)
            {
                // Row 0 is the default language, stored as -1; row 2 becomes pack index 1.
                languageSettings.NewLangIndex = -1;
            }
            else
            {
                languageSettings.NewLangIndex = lbLanguages.SelectedIndex - 1;
            }
        }

        private void UpdateView()
        {
            // With no packs nothing is selected, and NewLangIndex stays as it is.
            if (languageSettings.LanguagePacks == null || languageSettings.LanguagePacks.Length == 0)
            {
                return;
            }
            if (languageSettings.NewLangIndex == -1)
            {
                lbLanguages.SelectedIndex = 0;
            }
            else
            {
                // Pack index 0 maps to row 1, since row 0 is the default entry.
                lbLanguages.SelectedIndex = languageSettings.NewLangIndex + 1;
            }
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
            this.lbLanguages = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // lbLanguages
            // 
            this.lbLanguages.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right;
            this.lbLanguages.Location = new System.Drawing.Point(8, 8);
            this.lbLanguages.Name = "lbLanguages";
            this.lbLanguages.Size = new System.Drawing.Size(256, 251);
            this.lbLanguages.TabIndex = 0;
            // 
            // LanguageSettingsControl
            // 
            this.Controls.Add(this.lbLanguages);
            this.Name = "LanguageSettingsControl";
            this.Size = new System.Drawing.Size(272, 272);
            this.ResumeLayout(false);
        }
        #endregion
		#endregion
	}
}
