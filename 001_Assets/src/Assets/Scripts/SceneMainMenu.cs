using System.Collections;
using UnityEngine;
using VKSdk.UI;

/// <summary>The MainGame scene: it holds the web service and the game server's client, opens the sign-in, and
/// its splash covers the screen until the first sign-in has an answer.</summary>
public class SceneMainMenu : MonoBehaviour
{
    public static SceneMainMenu Instance;

    public GameObject goSplash;

    void Awake()
    {
        Instance = this;
        _ = ThisGameManager.Instance; // the game's manager listens to the web service from the start
        if (FindObjectOfType<GameWebService>() == null)
            Instantiate(Resources.Load<GameObject>("GameWebService"));
        if (SfsChessManager.Instance == null)
            DontDestroyOnLoad(new GameObject("SfsChessManager").AddComponent<SfsChessManager>().gameObject);
    }

    // The sign-in opens once the scene's objects have started (the web service has read its API list).
    IEnumerator Start()
    {
        yield return null;
        VKLayerController.Instance.ShowLayer("LSignin");
    }

    public void HideSplash(float delay = 0f)
    {
        if (delay <= 0f) goSplash.SetActive(false);
        else LeanTween.delayedCall(gameObject, delay, () => goSplash.SetActive(false));
    }
}
