using UnityEngine;
using UnityEngine.Events;

namespace VKSdk.UI
{
    /// <summary>A countdown shown in whole seconds; its canvas shows once timeShowCanvas seconds are left, when the
    /// special listener is called; at zero the done listener is called.</summary>
    public class VKCountDown : VKCountDownLite
    {
        public GameObject goCanvas;
        public float timeShowCanvas;

        UnityAction onDone, onSpecial;

        public void AddListener(UnityAction onDone, UnityAction onSpecial = null)
        {
            this.onDone += onDone;
            this.onSpecial += onSpecial;
        }

        public void RemoveListener(UnityAction onDone, UnityAction onSpecial = null)
        {
            this.onDone -= onDone;
            this.onSpecial -= onSpecial;
        }

        protected override void OnTick(float before)
        {
            if (before > timeShowCanvas && seconds <= timeShowCanvas && seconds > 0f) onSpecial?.Invoke();
        }

        protected override void OnDone()
        {
            base.OnDone();
            onDone?.Invoke();
        }

        protected override void ShowTime()
        {
            txtCountDown.text = Mathf.CeilToInt(seconds).ToString();
            if (goCanvas != null) goCanvas.SetActive(seconds > 0f && seconds <= timeShowCanvas);
        }
    }
}
