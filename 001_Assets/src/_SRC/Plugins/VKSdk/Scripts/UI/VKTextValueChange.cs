using TMPro;
using UnityEngine;

namespace VKSdk.UI
{
    /// <summary>A number shown in a text with thousands separated by dots; UpdateNumber runs it to the new value over timeRun seconds.</summary>
    public class VKTextValueChange : MonoBehaviour
    {
        public TMP_Text txtNumber;
        public float timeRun = 1f;

        long number, from, to;
        float passed;
        bool isRunning;

        public void SetNumber(long number)
        {
            isRunning = false;
            this.number = number;
            Show();
        }

        public void UpdateNumber(long number)
        {
            from = this.number;
            to = number;
            passed = 0f;
            isRunning = true;
        }

        void Update()
        {
            if (!isRunning) return;
            passed += Time.deltaTime;
            float ratio = timeRun > 0f ? Mathf.Clamp01(passed / timeRun) : 1f;
            number = from + (long)((to - from) * (double)ratio);
            isRunning = ratio < 1f;
            Show();
        }

        void Show() { txtNumber.text = number.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture).Replace(',', '.'); }
    }
}
