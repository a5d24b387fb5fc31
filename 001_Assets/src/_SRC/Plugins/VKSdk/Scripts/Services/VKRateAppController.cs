using UnityEngine;
using VKSdk.UI;

namespace VKSdk
{
    // Asks the player to rate the game once they have won a few games, until they rate it or say no.
    public class VKRateAppController : VKSingleton<VKRateAppController>
    {
        private const string KEY_COUNT = "vk_rate_count";
        private const int IGNORED = int.MinValue;

        public int winsToAsk = 3;

        public void ShowRate()
        {
            int count = PlayerPrefs.GetInt(KEY_COUNT, 0);
            if (count == IGNORED)
            {
                return;
            }
            count++;
            if (count >= winsToAsk)
            {
                count = 0;
                VKLayerController.Instance.ShowLayer("LRateApp");
            }
            PlayerPrefs.SetInt(KEY_COUNT, count);
        }

        // The count of wins from which the next ones are counted (a negative count puts the question off).
        public void ShowRateSuccess(int count)
        {
            PlayerPrefs.SetInt(KEY_COUNT, count);
        }

        public void IgnoreRate()
        {
            PlayerPrefs.SetInt(KEY_COUNT, IGNORED);
        }
    }
}
