// Stand-in for I2 Localization (I2.Loc): the languages and terms come from the game's language source, the
// text asset "I2Languages" ({"languages":[{"name","code"}], "terms":{term:{code:text}}}); the current language
// is kept in PlayerPrefs as I2 keeps it, and is as the device's language until one is chosen, when the source has it. A term
// the source lacks has no translation (GetTranslation gives null).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string PrefKey = "I2 Language";
        static JObject source;

        static JObject Source()
        {
            if (source == null)
            {
                TextAsset asset = Resources.Load<TextAsset>("I2Languages");
                source = asset != null ? JObject.Parse(asset.text) : new JObject();
            }
            return source;
        }

        static IEnumerable<JToken> Languages() { return (Source()["languages"] as JArray) ?? new JArray(); }

        public static List<string> GetAllLanguages(bool SkipDisabled = true) { return Languages().Select(l => (string)l["name"]).ToList(); }
        public static List<string> GetAllLanguagesCode(bool allowRegions = true, bool SkipDisabled = true) { return Languages().Select(l => (string)l["code"]).ToList(); }

        public static string GetLanguageFromCode(string code, bool exactMatch = true)
        {
            JToken l = Languages().FirstOrDefault(x => (string)x["code"] == code)
                ?? (exactMatch ? null : Languages().FirstOrDefault(x => ((string)x["code"]).Split('-')[0] == code.Split('-')[0]));
            return l == null ? null : (string)l["name"];
        }

        public static string GetLanguageCode(string language)
        {
            JToken l = Languages().FirstOrDefault(x => (string)x["name"] == language || (string)x["code"] == language);
            return l == null ? "" : (string)l["code"];
        }

        public static string CurrentLanguage
        {
            get
            {
                string saved = PlayerPrefs.GetString(PrefKey, "");
                return GetAllLanguages().Contains(saved) ? saved
                    : GetAllLanguages().FirstOrDefault(n => n.StartsWith(Application.systemLanguage.ToString())) ?? GetAllLanguages().FirstOrDefault() ?? "";
            }
            set
            {
                if (!GetAllLanguages().Contains(value)) return;
                PlayerPrefs.SetString(PrefKey, value);
            }
        }

        public static string CurrentLanguageCode
        {
            get { return GetLanguageCode(CurrentLanguage); }
            set { string name = GetLanguageFromCode(value); if (name != null) CurrentLanguage = name; }
        }

        /// <summary>The term in the language (the current one by default), or null when the source lacks it.</summary>
        public static string GetTranslation(string Term, string overrideLanguage = null)
        {
            string code = GetLanguageCode(overrideLanguage ?? CurrentLanguage);
            string s = Term == null ? null : (string)Source()["terms"]?[Term]?[code];
            return string.IsNullOrEmpty(s) ? null : s;
        }
    }

    /// <summary>Shows a term's translation in the Text of its object.</summary>
    public class Localize : MonoBehaviour
    {
        public string Term;
        string customLanguage;

        /// <summary>Shows the term in the given language (name or code) rather than the current one.</summary>
        public void SetCustomLanguage(string language)
        {
            customLanguage = LocalizationManager.GetLanguageFromCode(language) ?? language;
            OnLocalize();
        }

        public void OnLocalize()
        {
            Text text = GetComponent<Text>();
            if (text == null) return;
            text.text = LocalizationManager.GetTranslation(Term, customLanguage) ?? (string.IsNullOrEmpty(Term) ? customLanguage : Term);
        }
    }
}
