using AbFlexTrans;

namespace Schirmfoto.Utils
{
    /// <summary>
    /// The application's texts in its languages.
    /// </summary>
    public class Language
    {
        /// <summary>
        /// Writes a language file per language through AbFlexTrans. Unless overwrite is set, texts
        /// already in a file (e.g. corrected by a translator) stay and only new keys are added.
        /// </summary>
        public void WriteLanguageFiles(bool overwrite)
        {
            AbFlexTrans.AbFlexTrans flexTrans = new AbFlexTrans.AbFlexTrans();
            foreach (LanguageInfo language in GetLanguages())
            {
                flexTrans.WriteLanguageFile(language, overwrite);
            }
        }

        private static LanguageInfo[] GetLanguages()
        {
            LanguageInfo german = new LanguageInfo("Deutsch", "de");
            german.Texts["Schirmfoto.Title"] = "Schirmfoto";
            german.Texts["Schirmfoto.TakeScreenshot"] = "Bildschirmfoto aufnehmen";
            german.Texts["Schirmfoto.Saved"] = "Bildschirmfoto gespeichert";

            LanguageInfo english = new LanguageInfo("English", "en");
            english.Texts["Schirmfoto.Title"] = "Schirmfoto";
            english.Texts["Schirmfoto.TakeScreenshot"] = "Take screenshot";
            english.Texts["Schirmfoto.Saved"] = "Screenshot saved";

            return new[] { german, english };
        }
    }
}
