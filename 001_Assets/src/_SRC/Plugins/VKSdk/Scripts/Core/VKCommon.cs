using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace VKSdk
{
    /// <summary>Helpers the screens share: money and time texts, colours, objects made from a prefab, images.</summary>
    public static class VKCommon
    {
        public const string HEX_WHITE = "#FFFFFF";
        public const string HEX_RED = "#FF3B30";
        public const string HEX_RED_LIGHT = "#FF7A73";
        public const string HEX_GREEN = "#34C759";
        public const string HEX_GREEN_LIGHT = "#8EF0A8";
        public const string HEX_BLUE = "#2F80ED";
        public const string HEX_BLUE_LIGHT = "#7DB5FF";
        public const string HEX_ORANGE = "#FF9500";
        public const string HEX_YELLOW_LIGHT = "#FFE27A";

        /// <summary>What the game last copied (the system clipboard).</summary>
        public static string clipboard = "";
        private static string[] badWords;

        #region Text
        public static string FillColorString(this string str, string hexColor)
        {
            return "<color=" + hexColor + ">" + str + "</color>";
        }

        /// <summary>1234567 as "1,234,567" (the separator between groups of three digits).</summary>
        public static string ConvertStringMoney(double money, string separator = ",")
        {
            string digits = ((long)Math.Abs(money)).ToString();
            var sb = new StringBuilder();
            for (int i = 0; i < digits.Length; i++)
            {
                if (i > 0 && (digits.Length - i) % 3 == 0) sb.Append(separator);
                sb.Append(digits[i]);
            }
            return (money < 0 ? "-" : "") + sb;
        }

        public static string ConvertStringMoney(string money)
        {
            double value;
            double.TryParse(money, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value);
            return ConvertStringMoney(value);
        }

        /// <summary>A number written with separators ("1,234,567", "1.0.2") as the number of its digits.</summary>
        public static int ConvertStringMoneyToNumber(string money)
        {
            string digits = new string((money ?? "").Where(char.IsDigit).ToArray());
            int value;
            int.TryParse(digits, out value);
            return (money ?? "").Trim().StartsWith("-") ? -value : value;
        }

        /// <summary>A large amount shortened to K, M or B with at most that many digits ("1.25M").</summary>
        public static string ConvertSubMoneyString(double money, int digits)
        {
            string[] units = { "", "K", "M", "B" };
            int unit = 0;
            double value = money;
            while (Math.Abs(value) >= 1000 && unit < units.Length - 1)
            {
                value /= 1000;
                unit++;
            }
            int whole = ((long)Math.Abs(value)).ToString().Length;
            int decimals = Math.Max(0, digits - whole);
            double factor = Math.Pow(10, decimals);
            value = Math.Floor(value * factor) / factor;
            return value.ToString("0." + new string('#', Math.Max(1, decimals)), System.Globalization.CultureInfo.InvariantCulture) + units[unit];
        }

        /// <summary>Seconds as "mm:ss", or "hh:mm:ss" from an hour on.</summary>
        public static string ConvertIntegerToTime(int seconds)
        {
            TimeSpan t = TimeSpan.FromSeconds(Math.Max(0, seconds));
            return t.TotalHours >= 1 ? string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds)
                : string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
        }

        /// <summary>A time setting as shown in a choice: in seconds ("5s") or as a time ("10:00").</summary>
        public static string ConvertIntegerToTimeString(int seconds, bool isSecond = false)
        {
            return isSecond ? seconds + "s" : ConvertIntegerToTime(seconds);
        }

        public static bool HasSpecialChar(string str, string[] allows = null)
        {
            foreach (char c in str ?? "")
            {
                if (char.IsLetterOrDigit(c) || c == ' ') continue;
                if (allows != null && allows.Contains(c.ToString())) continue;
                return true;
            }
            return false;
        }

        /// <summary>Each word of the bad-word list (the text asset "BadWords", one a line) masked with '*'.</summary>
        public static string ReplaceBadMessage(string message)
        {
            if (badWords == null)
            {
                TextAsset asset = Resources.Load<TextAsset>("BadWords");
                badWords = asset == null ? new string[0]
                    : asset.text.Split('\n').Select(a => a.Trim()).Where(a => a.Length > 0).ToArray();
            }
            foreach (string word in badWords)
            {
                message = Regex.Replace(message, Regex.Escape(word), new string('*', word.Length), RegexOptions.IgnoreCase);
            }
            return message;
        }

        public static string UnescapeString(string str)
        {
            return Regex.Unescape(str ?? "");
        }

        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var sb = new StringBuilder();
            for (int i = 0; i < length; i++) sb.Append(chars[UnityEngine.Random.Range(0, chars.Length)]);
            return sb.ToString();
        }

        public static string Base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
        }

        public static string Base64Decode(string base64)
        {
            try { return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? "")); }
            catch (FormatException) { return ""; }
        }
        #endregion

        #region System
        public static string DeviceUniqueIdentifier()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public static void OpenLink(string link)
        {
            if (!string.IsNullOrEmpty(link)) Application.OpenURL(link);
        }

        public static void CopyToClipboard(string text)
        {
            clipboard = text;
        }
        #endregion

        #region Objects
        public static GameObject CreateGameObject(GameObject prefab, GameObject parent)
        {
            GameObject go = UnityEngine.Object.Instantiate(prefab, parent.transform);
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            return go;
        }

        public static T CreateGameObject<T>(GameObject prefab, GameObject parent, bool active = true)
        {
            GameObject go = CreateGameObject(prefab, parent);
            go.SetActive(active);
            return go.GetComponent<T>();
        }

        /// <summary>Fills a choice list with the texts and selects one (raising its change event or not).</summary>
        public static void LoadDropDownMenu(List<string> options, Dropdown dropdown, int selected = 0, bool isNotify = true)
        {
            dropdown.ClearOptions();
            dropdown.AddOptions(options);
            if (isNotify) dropdown.value = selected;
            else dropdown.SetValueWithoutNotify(selected);
            dropdown.RefreshShownValue();
        }

        public static void LoadDropDownMenu(List<string> options, TMPro.TMP_Dropdown dropdown, int selected = 0, bool isNotify = true)
        {
            dropdown.ClearOptions();
            dropdown.AddOptions(options);
            if (isNotify) dropdown.value = selected;
            else dropdown.SetValueWithoutNotify(selected);
            dropdown.RefreshShownValue();
        }
        #endregion

        #region Images
        public static Sprite ConvertTexture2DSprite(Texture2D texture, string name = "")
        {
            if (texture == null) return null;
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            if (!string.IsNullOrEmpty(name)) sprite.name = name;
            return sprite;
        }

        public static string ConvertTexture2DBase64(Texture2D texture, bool isPng)
        {
            return Convert.ToBase64String(isPng ? texture.EncodeToPNG() : texture.EncodeToJPG());
        }

        /// <summary>Downloads the image; the callback gets its texture, or null when it could not be had.</summary>
        public static IEnumerator DownloadImageFromURL(string url, Action<Texture2D> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                Texture2D texture = null;
                if (request.result == UnityWebRequest.Result.Success)
                {
                    texture = new Texture2D(2, 2);
                    if (!texture.LoadImage(request.downloadHandler.data)) texture = null;
                }
                callback(texture);
            }
        }

        public static IEnumerator LoadImageFromBase64(Image image, string base64)
        {
            yield return null;
            byte[] bytes;
            try { bytes = Convert.FromBase64String(base64.Substring(base64.IndexOf(',') + 1)); }
            catch (FormatException) { yield break; }
            var texture = new Texture2D(2, 2);
            if (texture.LoadImage(bytes)) image.sprite = ConvertTexture2DSprite(texture);
        }
        #endregion
    }
}
