using UnityEngine;
using UnityEngine.UI;

namespace VKSdk.UI
{
    /// <summary>A progress bar: a filled image and its percentage text.</summary>
    public class VKProgressBar : MonoBehaviour
    {
        public Image imgProgress;
        public Text txtProgress;

        public void SetProgress(float percent)
        {
            percent = Mathf.Clamp(percent, 0f, 100f);
            imgProgress.fillAmount = percent / 100f;
            txtProgress.text = Mathf.FloorToInt(percent) + "%";
        }
    }
}
