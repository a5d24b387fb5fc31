using TMPro;
using UnityEngine;

namespace VKSdk.UI
{
    /// <summary>A running text: it enters from the right edge of its box and runs left at speed until it has left, then starts again.</summary>
    public class VKTextRun : MonoBehaviour
    {
        public TMP_Text txtRun;
        public float speed = 100f;

        bool isRunning;

        public void Init(string text)
        {
            txtRun.text = text;
            Vector3 p = txtRun.transform.localPosition;
            txtRun.transform.localPosition = new Vector3(StartX(), p.y, p.z);
            isRunning = !string.IsNullOrEmpty(text);
        }

        float StartX() { return ((RectTransform)transform).sizeDelta.x / 2f; }

        void Update()
        {
            if (!isRunning) return;
            Vector3 p = txtRun.transform.localPosition;
            float x = p.x - speed * Time.deltaTime;
            if (x < -StartX() - txtRun.preferredWidth) x = StartX();
            txtRun.transform.localPosition = new Vector3(x, p.y, p.z);
        }
    }
}
