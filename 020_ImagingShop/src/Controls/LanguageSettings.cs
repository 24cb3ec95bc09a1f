using System;
using System.IO;
using System.Windows.Forms;

using Languages;
using CommandInterface;

namespace ImagingShop.Controls
{
    /// <summary>
    /// Summary description for LanguageSettings.
    /// </summary>
    sealed public class LanguageSettings: IInfoProvider
    {
        /// <summary>
        /// -1 means no pack is chosen; saving it resets the application to en-US with no pack
        /// loaded, so it must never be used as an array index.
        /// </summary>
        public const int DEFAULT_LANGUAGE_INDEX = -1;

        /// <summary>
        /// Language packs
        /// </summary>
        private LanguagePack [] languagePacks;
        public LanguagePack [] LanguagePacks { get { return languagePacks; } }

        /// <summary>
        /// New language index
        /// </summary>
        private int newLangIndex = DEFAULT_LANGUAGE_INDEX;
        public int NewLangIndex { get { return newLangIndex; } set { newLangIndex = value; } }

        /// <summary>
        /// Constructor
        /// </summary>
        public LanguageSettings()
        {
            // get current language code
            string curCode = MainClass.RegSettings.appLanguage.ToLower();

            // scan language packs
            languagePacks = MainClass.Language.GetLanguagePacks(Application.StartupPath + "\\Languages\\", "ImagingShop_");
            // With no packs installed the index stays at -1 and SaveChanges does nothing at all.
            if (languagePacks == null || languagePacks.Length == 0) return;
            // The first pack whose code matches the stored language, ignoring case, wins; if none
            // matches, the index stays -1.
            for (int i = 0; i < languagePacks.Length; i++) {
                // if current code
                if (GetPackCode(languagePacks[i].Path).ToLower().Equals(curCode)) {
                    newLangIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Save changes
        /// </summary>
        public void SaveChanges()
        {
            if (languagePacks == null || languagePacks.Length == 0) return;
            // The default choice stores "en-US" and clears the loaded translation instead of
            // loading a pack.
            if (newLangIndex == DEFAULT_LANGUAGE_INDEX) {
                MainClass.RegSettings.appLanguage = "en-US";
                MainClass.Language.Clear();                
                return;
            }

            // get language pack path
            string packPath = languagePacks[newLangIndex].Path;

            // The stored code keeps the case of the file name, for example "ImagingShop_de-DE.xml"
            // gives "de-DE".
            MainClass.RegSettings.appLanguage = GetPackCode(packPath);
            MainClass.Language.Load(packPath);   
        }

        /// <summary>
        /// Set defaults
        /// </summary>
        public void SetDefaults()
        {
            newLangIndex = DEFAULT_LANGUAGE_INDEX;
        }

        /// <summary>
        /// Get language pack code
        /// </summary>
        /// <param name="packPath"></param>
        /// <returns></returns>
        private string GetPackCode(string packPath)
        {
            // Every occurrence of the prefix is removed, not only the leading one.
            return Path.GetFileNameWithoutExtension(packPath).Replace("ImagingShop_", "");
        }
    }
}
