using TMPro;
using UnityEngine;

namespace VKSdk.UI
{
    /// <summary>A time counted up from the seconds set, shown in a text (mm:ss) while running.</summary>
    public class VKCountUpLite : MonoBehaviour
    {
        public TMP_Text txtCountUp;

        float seconds;
        bool isRunning;

        public void SetSeconds(float seconds)
        {
            this.seconds = seconds;
            txtCountUp.text = VKCountDownLite.Format(seconds);
        }

        public void StartCountUp() { isRunning = true; }

        public void StopCountUp() { isRunning = false; }

        void Update()
        {
            if (!isRunning) return;
            seconds += Time.deltaTime;
            txtCountUp.text = VKCountDownLite.Format(Mathf.Floor(seconds));
        }
    }
}
