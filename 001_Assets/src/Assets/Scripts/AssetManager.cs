using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VKSdk;

/// <summary>The game's shared assets, loaded from the "assetgame" bundle by SceneStart; kept for the whole run.
/// Its pictures are found by id (the sprite's name); the pictures downloaded from a link are cached by it.</summary>
public class AssetManager : MonoBehaviour
{
    public static AssetManager Instance;

    public Sprite[] sprAvatars; //0 the default avatar
    public Sprite[] sprAvatarBorders; //0 the default border
    public Sprite[] sprBoards;
    public Sprite[] sprGolds;
    public Sprite[] sprVips;
    public Sprite[] sprPackages;
    public Sprite[] sprPuzzles;
    public Sprite[] sprOthers; //cards
    public Sprite[] sprGameTypes;
    public Sprite[] sprRankIcons; //top 1, 2, 3 of a ranking
    public Sprite[] sprEloCoNguas; //by elo rank
    public Sprite[] sprEloCoUps; //by elo rank
    public Sprite[] sprClanLogos; //0 the default logo
    public List<EmoResource> emoResources; //the sticker patches

    public Vector2[] itemSizeOther; //0 avatar, 1 border, 2 sticker
    public string[] strColorPlayers; //0 me, 1 the other players

    private AssetFont assetFont;
    private Dictionary<string, Sprite> cacheSprites = new Dictionary<string, Sprite>();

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

    #region Sprites
    private Sprite GetSpriteByName(Sprite[] sprites, string id, bool isDefaultFirst = false)
    {
        Sprite sprite = sprites.FirstOrDefault(a => a.name.Equals(id));
        if (sprite == null && isDefaultFirst && sprites.Length > 0)
        {
            sprite = sprites[0];
        }
        return sprite;
    }

    private Sprite GetSpriteByIndex(Sprite[] sprites, int index)
    {
        return index >= 0 && index < sprites.Length ? sprites[index] : null;
    }

    // An avatar is one of the game's, or a picture downloaded from its link.
    public Sprite GetAvatarById(string id)
    {
        Sprite sprite = GetSpriteByName(sprAvatars, id);
        if (sprite == null)
        {
            sprite = GetCacheSpriteDownload(id);
        }
        if (sprite == null && sprAvatars.Length > 0)
        {
            sprite = sprAvatars[0];
        }
        return sprite;
    }

    public Sprite GetAvatarBorderById(string id)
    {
        return GetSpriteByName(sprAvatarBorders, id, true);
    }

    public Sprite GetClanLogo(string id)
    {
        return GetSpriteByName(sprClanLogos, id, true);
    }

    public Sprite GetBoardById(string id)
    {
        return GetSpriteByName(sprBoards, id);
    }

    public Sprite GetGoldById(string id)
    {
        return GetSpriteByName(sprGolds, id);
    }

    public Sprite GetVipById(string id)
    {
        return GetSpriteByName(sprVips, id);
    }

    public Sprite GetPackageById(string id)
    {
        return GetSpriteByName(sprPackages, id);
    }

    public Sprite GetPuzzleById(string id)
    {
        return GetSpriteByName(sprPuzzles, id);
    }

    public Sprite GetOtherById(string id)
    {
        return GetSpriteByName(sprOthers, id);
    }

    public Sprite GetGameTypeByName(string name)
    {
        return GetSpriteByName(sprGameTypes, name);
    }

    // null when the id is no sticker of any patch.
    public Sprite GetStickerById(string id)
    {
        return emoResources.Select(a => a.GetSpriteEmo(id)).FirstOrDefault(a => a != null);
    }

    // null below the top 3.
    public Sprite GetRankIcon(int index)
    {
        return GetSpriteByIndex(sprRankIcons, index);
    }

    public Sprite GetEloCoNguaById(int id)
    {
        return GetSpriteByIndex(sprEloCoNguas, id);
    }

    public Sprite GetEloCoUpById(int id)
    {
        return GetSpriteByIndex(sprEloCoUps, id);
    }
    #endregion

    #region Download
    public Sprite CacheSpriteDownload(string key, Sprite sprite)
    {
        cacheSprites[key] = sprite;
        return sprite;
    }

    public Sprite GetCacheSpriteDownload(string key)
    {
        Sprite sprite;
        return key != null && cacheSprites.TryGetValue(key, out sprite) ? sprite : null;
    }

    public void RemoveCacheSpriteDownload(string key)
    {
        Sprite sprite = GetCacheSpriteDownload(key);
        if (sprite != null)
        {
            cacheSprites.Remove(key);
            Destroy(sprite);
        }
    }

    // The avatar downloaded from its link keeps the link as its name.
    public void CacheAvatar(Sprite avatar, bool isReplace)
    {
        if (avatar != null && (isReplace || GetCacheSpriteDownload(avatar.name) == null))
        {
            cacheSprites[avatar.name] = avatar;
        }
    }

    // The callback gets (link, the picture) from the cache, the saved file or the download; while it downloads,
    // and when it can't be had, ("#", the default avatar).
    public void GetAvatarByLink(string link, Action<string, Sprite> callback, bool isSaveFile)
    {
        Sprite sprite = GetCacheSpriteDownload(link);
        if (sprite != null)
        {
            callback(link, sprite);
            return;
        }
        string[] parts = link.Split('/');
        string filename = parts[parts.Length - 1];
        if (!string.IsNullOrEmpty(filename) && FileHelper.CheckFileExists(filename))
        {
            Texture2D texture = FileHelper.LoadTexture(filename);
            if (texture != null)
            {
                callback(link, VKCommon.ConvertTexture2DSprite(texture, link));
                return;
            }
        }
        callback("#", GetAvatarById(null));
        StartCoroutine(VKCommon.DownloadImageFromURL(link, delegate (Texture2D texture2DNew)
        {
            if (texture2DNew != null)
            {
                if (isSaveFile && !string.IsNullOrEmpty(filename))
                {
                    FileHelper.SaveTextureToFile(texture2DNew, filename);
                }
                callback(link, VKCommon.ConvertTexture2DSprite(texture2DNew, link));
            }
        }));
    }
    #endregion

    // The board picked in the bag shows on the game board.
    public void LoadChessResource(string name)
    {
        GamePlayManager.Instance.LoadChessResource(name);
    }
}
