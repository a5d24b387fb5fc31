using I2.Loc;
using UnityEngine;

namespace VKSdk
{
    /// <summary>The game's language, through I2 Localization.</summary>
    public static class VKLanguage
    {
        /// <summary>The term in the current language; a term without translation gives the default value when
        /// one is given, else the term itself.</summary>
        public static string GetI2LanguageTranslation(string term, string defaultValue = null)
        {
            return LocalizationManager.GetTranslation(term) ?? defaultValue ?? term;
        }

        public static bool IsLanguageVietnamese()
        {
            return LocalizationManager.CurrentLanguageCode == "vi";
        }

        public static bool IsLanguageChinese()
        {
            return LocalizationManager.CurrentLanguageCode.StartsWith("zh");
        }

        /// <summary>Sets the language and shows every localized text in it.</summary>
        public static void ChangeLanguage(string langName, string langCode)
        {
            LocalizationManager.CurrentLanguage = langName;
            foreach (Localize localize in Object.FindObjectsOfType<Localize>())
            {
                localize.OnLocalize();
            }
        }

        /// <summary>The suffix of a file name in the current language ("" for Vietnamese, "_en" for English, …).</summary>
        public static string GetLanguageCodeForLink()
        {
            return IsLanguageVietnamese() ? "" : "_" + LocalizationManager.CurrentLanguageCode;
        }
    }
}
