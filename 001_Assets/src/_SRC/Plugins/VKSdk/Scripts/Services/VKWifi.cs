using UnityEngine;
using UnityEngine.UI;

namespace VKSdk
{
    // The connection's quality on the game screen: the ping to the game server, and the signal bars it earns.
    public class VKWifi : MonoBehaviour
    {
        public Text txtPing;
        public GameObject[] goLevels;
        public int[] pingLevels = { 100, 300, 1000 };

        public void SetPing(int ping)
        {
            txtPing.text = ping + "ms";
            int level = 0;
            while (level < pingLevels.Length && ping >= pingLevels[level])
            {
                level++;
            }
            for (int i = 0; i < goLevels.Length; i++)
            {
                goLevels[i].SetActive(i == level);
            }
        }
    }
}
