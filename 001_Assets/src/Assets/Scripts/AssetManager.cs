using UnityEngine;

/// <summary>The game's shared assets, loaded from the "assetgame" bundle by SceneStart; kept for the whole run.</summary>
public class AssetManager : MonoBehaviour
{
    public static AssetManager Instance;

    private AssetFont assetFont;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void SetAssetFont(AssetFont assetFont)
    {
        this.assetFont = assetFont;
    }

    public bool HasAssetFont()
    {
        return assetFont != null;
    }
}
