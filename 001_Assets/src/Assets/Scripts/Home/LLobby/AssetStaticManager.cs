using UnityEngine;

// The lobby's fixed pictures and colours: the game type (co tuong / co up) and mode icons, the rank colours.
public class AssetStaticManager : MonoBehaviour
{
    private static AssetStaticManager instance;
    public static AssetStaticManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Instantiate(Resources.Load<AssetStaticManager>("AssetStaticManager"));
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public Sprite[] sprGameTypes; //0 co tuong, 1 co up
    public Sprite[] sprGameModes; //0 show match, 1 defense, 2 tournament
    public Color[] cBgRanks; //0-1 rank rows, 2 player, 3 me

    void Awake()
    {
        instance = this;
    }

    public Sprite GetSpriteGameType(bool isCoUp)
    {
        return sprGameTypes[isCoUp ? 1 : 0];
    }

    public Sprite GetSpriteGameMode(int mode)
    {
        return sprGameModes[mode];
    }
}
