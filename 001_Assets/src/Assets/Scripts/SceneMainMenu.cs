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

    public void HideSplash()
    {
        goSplash.SetActive(false);
    }
}
