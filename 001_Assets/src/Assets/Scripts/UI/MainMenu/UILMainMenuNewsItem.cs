/*
 * A recyclable row for an infinite scroll of news, filled through UpdateItemData with a DNewsItem.
 * A row whose id is "nativeAd" hosts the menu layer's native ad view instead of news content.
 * goAds records that view, so the row can release it through HidenNativeAdsNew when it is reused
 * or hidden, but only while the ad is still parented to this row. Thumbnails are looked up first
 * in the AssetManager sprite cache, then in a local file, then downloaded; a download fills both
 * caches. Clicks run an auto action or open the link externally.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Scrmizu;

public class UILMainMenuNewsItem : MonoBehaviour, IInfiniteScrollItem {
    public Button btItem;
    public Image imgBackground;
    public GameObject goIcon;
    public Image imgIcon;
    public Text txtTitle;
    public Text txtInfo;
    public GameObject goNew;

    /// <summary>
    /// Used only for native ad rows, so it must be set before ad data reaches this row.
    /// </summary>
    public LMainMenu uiLayer;

    DNewsItem dataCache;

    public GameObject goAds;

    /// <summary>
    /// Last thumbnail file name. DestroyTexture uses it as the key to remove the cached sprite.
    /// </summary>
    public string filename;

    AutoActionType newType;

    void OnDestroy() {
        DestroyTexture();
    }

    public void UpdateItemData(object data) {
        string[] filenamesplit;
        DNewsItem dCache = (DNewsItem)data;

        // Refilling is skipped when the row is active and still shows the same data object.
        if (gameObject.activeSelf && dataCache != null && dataCache == dCache) {
            return;
        }
        gameObject.SetActive (true);
        dataCache = dCache;

        // An ad row turns off the button, background and news badge, and asks the layer to place
        // its native ad under this transform.
        if (!string.IsNullOrEmpty(dCache.id) && dCache.id.Equals("nativeAd")) {
            btItem.enabled = false;
            imgBackground.color = new Color(0, 0, 0, 0);
            goNew.SetActive(false);
            goAds = uiLayer.ShowNativeAdsNew(transform);
            return;
        }

        // The row was hosting an ad and now shows news. The parent check stops it from hiding an
        // ad that has already moved to another row.
        if (goAds != null) {
            if (goAds.transform.parent == transform) {
                uiLayer.HidenNativeAdsNew();
            }
            goAds = null;
        }
            
        btItem.enabled = true;
        imgBackground.color = Color.white;
        goNew.SetActive(true);
        txtTitle.text = dCache.title.TrimStart();
        txtInfo.text = dCache.desc.TrimStart();
        goIcon.SetActive(false);
        newType = AutoActionType.OTHER;
        try {
            newType = (AutoActionType)(int.Parse(dCache.type));
        } catch {
        }

        if (newType == AutoActionType.ADS) {
            VKSdk.VKAdsManager.Instance.CustomTrackAction(dCache.id, "show_news");
        }
            
        Texture2D texThumb;
        Sprite sprThumb;
        if (!string.IsNullOrEmpty(dCache.thumb)) {
            filenamesplit = dCache.thumb.Split('/');
            filename = filenamesplit [filenamesplit.Length - 1];

            // An empty file name returns here and leaves the icon hidden.
            if (string.IsNullOrEmpty(filename)) {
                return;
            }

            sprThumb = AssetManager.Instance.GetCacheSpriteDownload(filename);

            if (sprThumb != null) {
                imgIcon.sprite = sprThumb;
                goIcon.SetActive(true);
            } else {
                texThumb = null;

                if (VKSdk.FileHelper.CheckFileExists(filename)) {
                    texThumb = VKSdk.FileHelper.LoadTexture(filename, false);
                }

                if (texThumb == null) {
                    gameObject.SetActive (true);
                    // The name is copied to a local because filename is a field, and a recycled
                    // row may overwrite it before the download finishes.
                    string thumbName = filename;
                    StartCoroutine(VKSdk.VKCommon.DownloadImageFromURL(dCache.thumb, delegate(Texture2D texture2DNew) {
                        if (texture2DNew != null) {
                            VKSdk.FileHelper.SaveTextureToFile(texture2DNew, thumbName);
                            texThumb = texture2DNew;
                            sprThumb = AssetManager.Instance.CacheSpriteDownload(thumbName, VKSdk.VKCommon.ConvertTexture2DSprite(texThumb));
                            // The row may have been recycled to other data during the download.
                            // The sprite is still cached but is only shown if the data is
                            // unchanged.
                            if (dataCache == dCache) {
                                imgIcon.sprite = sprThumb;
                                goIcon.SetActive(true);
                            }
                        }
                    }));
                } else {
                    sprThumb = AssetManager.Instance.CacheSpriteDownload(filename, VKSdk.VKCommon.ConvertTexture2DSprite(texThumb));
                    imgIcon.sprite = sprThumb;
                    goIcon.SetActive(true);
                }
            }
        }
    }

    public void Hide() {
        // Only rows with the news badge active are deactivated, which means ad rows stay active.
        // Either kind releases its ad if it still holds it.
        if (goNew.activeSelf) {
            gameObject.SetActive (false);
        }
        if (goAds != null) {
            if (goAds.transform.parent == transform) {
                uiLayer.HidenNativeAdsNew();
            }
            goAds = null;
        }
    }

    private void DestroyTexture() {
        // Removes this row's cached sprite when the row is destroyed. Nothing happens when no
        // AssetManager instance exists.
        if (AssetManager.Instance != null) {
            AssetManager.Instance.RemoveCacheSpriteDownload (filename);
        }
    }

    public void BtItemClickListener() {
        if (!string.IsNullOrEmpty(dataCache.link)) {
            VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
            Debug.Log(dataCache.link);
            if (dataCache.link.StartsWith("autoAction")) {
                string[] split = dataCache.link.Split('-');
                Debug.Log(split.Length);
                if (split.Length == 3) {
                    try {
                        ThisGameManager.AutoAction((AutoActionType)(int.Parse(split[1])), split[2]);
                    } catch {
                    }
                }
            } else {
                if (newType == AutoActionType.ADS) {
                    VKSdk.VKAdsManager.Instance.CustomTrackAction(dataCache.id, "click_news");
                }
                VKSdk.VKCommon.OpenLink(dataCache.link);
            }
        }
    }
}
