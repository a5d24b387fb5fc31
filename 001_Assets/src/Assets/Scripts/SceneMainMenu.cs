using UnityEngine;

/// <summary>The MainGame scene: its splash covers the screen until the first sign-in has an answer.</summary>
public class SceneMainMenu : MonoBehaviour
{
    public static SceneMainMenu Instance;

    public GameObject goSplash;

    void Awake()
    {
        Instance = this;
    }

    public void HideSplash(float delay = 0f)
    {
        if (delay <= 0f) goSplash.SetActive(false);
        else LeanTween.delayedCall(gameObject, delay, () => goSplash.SetActive(false));
    }
}
