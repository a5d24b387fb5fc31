using System;
using TMPro;
using UnityEngine;

namespace VKSdk.UI
{
    /// <summary>A time left shown in a text (h:mm:ss, or mm:ss under an hour), counting down while the object is
    /// active; in its last timeShowSpecial seconds the text takes the special colour; at zero it calls OnCountDownComplete.</summary>
    public class VKCountDownLite : MonoBehaviour
    {
        public TMP_Text txtCountDown;
        public float timeShowSpecial;
        public Color cSpecial = Color.red;
        public Action OnCountDownComplete;

        protected float seconds;
        protected bool isRunning;
        Color cNormal = Color.white;

        public float GetSeconds() { return seconds; }

        public void SetSeconds(float seconds)
        {
            this.seconds = Mathf.Max(0f, seconds);
            ShowTime();
        }

        public void SetColor(Color color)
        {
            cNormal = color;
            ShowTime();
        }

        public void StartCountDown() { isRunning = seconds > 0f; }

        public void StopCountDown() { isRunning = false; }

        /// <summary>Stops the count and shows a text in its place (in the special colour when asked).</summary>
        public void ShowTextOnly(string text, bool isSpecial = false)
        {
            isRunning = false;
            txtCountDown.text = text;
            txtCountDown.color = isSpecial ? cSpecial : cNormal;
        }

        void Update()
        {
            if (!isRunning) return;
            float before = seconds;
            seconds = Mathf.Max(0f, seconds - Time.deltaTime);
            ShowTime();
            OnTick(before);
            if (seconds > 0f) return;
            isRunning = false;
            OnDone();
        }

        protected virtual void OnTick(float before) { }

        protected virtual void OnDone() { OnCountDownComplete?.Invoke(); }

        protected virtual void ShowTime()
        {
            txtCountDown.text = Format(seconds);
            txtCountDown.color = seconds > 0f && seconds <= timeShowSpecial ? cSpecial : cNormal;
        }

        public static string Format(float seconds)
        {
            int total = Mathf.CeilToInt(seconds);
            int h = total / 3600, m = total / 60 % 60, s = total % 60;
            return h > 0 ? string.Format("{0}:{1:00}:{2:00}", h, m, s) : string.Format("{0:00}:{1:00}", m, s);
        }
    }
}
