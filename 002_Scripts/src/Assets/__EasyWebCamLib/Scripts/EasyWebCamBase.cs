/*
 * Relays Unity's application pause and quit callbacks to static events that any code can subscribe
 * to.
 */
using UnityEngine;

public class RenderListenerUtility : MonoBehaviour
{
    public static RenderListenerUtility instance;
    public static event System.Action onQuit;
    public static event System.Action<bool> onPause;
    static RenderListenerUtility()
    {
        // Runs on first use of the class, so subscribing to either event is enough to create the
        // relay object.
        instance = new GameObject("RenderUtility").AddComponent<RenderListenerUtility>();
    }
    void Start()
    {

    }
    void Update()
    {

    }

    void OnApplicationPause(bool paused)
    {
        if (onPause != null)
        {
            onPause(paused);
        }
    }
    void OnApplicationQuit()
    {
        if (onQuit != null)
        {
            onQuit();
        }
    }
}
