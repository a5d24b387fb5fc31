using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VKSdk.Notify
{
    // The notifications shown on top of every screen: a short text, one at a time, in the order they came;
    // and the running text of the server's announcements.
    public class VKNotifyController : VKSingleton<VKNotifyController>
    {
        public enum TypeNotify { Normal, Success, Error, Other }

        public CanvasScaler canvasScaler;
        public GameObject goNotify;
        public Text txtNotify;
        public GameObject goNotifyRun;
        public Text txtNotifyRun;
        public float timeShow = 2f;
        public float timeShowRun = 10f;
        public Color[] typeColors = { Color.white, Color.green, Color.red, Color.yellow };

        private readonly Queue<KeyValuePair<string, Color>> notifies = new Queue<KeyValuePair<string, Color>>();
        private readonly Queue<KeyValuePair<string, Color>> notifyRuns = new Queue<KeyValuePair<string, Color>>();

        void Awake()
        {
            goNotify.SetActive(false);
            goNotifyRun.SetActive(false);
        }

        public void AddNotify(string content, TypeNotify type = TypeNotify.Normal)
        {
            Show(notifies, goNotify, txtNotify, timeShow, content, typeColors[(int)type]);
        }

        public void ShowNotifyRun(string content)
        {
            Show(notifyRuns, goNotifyRun, txtNotifyRun, timeShowRun, content, Color.white);
        }

        // The size of the screen in the canvas's units, as the canvas scaler scales it.
        public Vector2 GetRectSize()
        {
            Vector2 reference = canvasScaler.referenceResolution;
            float match = canvasScaler.matchWidthOrHeight;
            float scale = Mathf.Pow(Screen.width / reference.x, 1f - match) * Mathf.Pow(Screen.height / reference.y, match);
            return new Vector2(Screen.width / scale, Screen.height / scale);
        }

        private void Show(Queue<KeyValuePair<string, Color>> queue, GameObject goShow, Text txtShow, float time, string content, Color color)
        {
            queue.Enqueue(new KeyValuePair<string, Color>(VKLanguage.GetI2LanguageTranslation(content), color));
            if (queue.Count == 1)
            {
                StartCoroutine(IEShow(queue, goShow, txtShow, time));
            }
        }

        IEnumerator IEShow(Queue<KeyValuePair<string, Color>> queue, GameObject goShow, Text txtShow, float time)
        {
            while (queue.Count > 0)
            {
                KeyValuePair<string, Color> item = queue.Peek();
                txtShow.text = item.Key;
                txtShow.color = item.Value;
                goShow.SetActive(true);
                yield return new WaitForSeconds(time);
                queue.Dequeue();
            }
            goShow.SetActive(false);
        }
    }
}
