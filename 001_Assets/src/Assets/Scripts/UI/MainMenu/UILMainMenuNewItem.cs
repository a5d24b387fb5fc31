/*
 * One news entry in the main menu. It fills the title and description, tracks items of the ADS
 * type, and shows a thumbnail taken from a local file or downloaded and then saved locally.
 * LoadItem only reactivates the item when the shown title already matches the new data's title.
 * The thumbnail texture is owned here: it is destroyed before other data is loaded and in
 * OnDestroy. A click either runs an in-game auto action encoded in the link or opens the link
 * externally.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class UILMainMenuNewItem : MonoBehaviour {
    public Image imgBackground;
    public GameObject goIcon;
    public Image imgIcon;
    public TMP_Text txtTitle;
    public TMP_Text txtInfo;

    LMainMenu uiLayer;
    DNewsItem dNewsItem;
    Texture2D texThumb;
    AutoActionType newType;

    void OnDestroy() {
        DestroyTexture();
    }

    public void LoadItem(DNewsItem data, LMainMenu layer) {
        uiLayer = layer;
        dNewsItem = data;

        string[] filenamesplit;
        string filename;

        // The title is treated as the item's identity: a matching title keeps the current texture
        // and text as they are.
        if (txtTitle.text.Equals(data.title)) {
            gameObject.SetActive(true);
            return;
        } else {
            DestroyTexture();
        }

        txtTitle.text = data.title.TrimStart();
        txtInfo.text = data.desc.TrimStart();
        
        goIcon.SetActive(false);
        gameObject.SetActive(true);
        newType = AutoActionType.OTHER;
        // The type string is parsed as an integer. Missing or unparsable values leave the type at
        // OTHER.
        try {
            newType = (AutoActionType)(int.Parse(dNewsItem.type));
        } catch {}

        if (newType == AutoActionType.ADS) {
            VKSdk.VKAdsManager.Instance.CustomTrackAction(dNewsItem.id, "show_news");
        }

        if (!string.IsNullOrEmpty(data.thumb)) {
            // The file name is the last path segment of the thumbnail URL; for example,
            // "a/b/c.png" gives "c.png". An empty segment skips the local file lookup.
            filenamesplit = data.thumb.Split('/');
            filename = filenamesplit[filenamesplit.Length - 1];

            if (!string.IsNullOrEmpty(filename) && VKSdk.FileHelper.CheckFileExists(filename)) {
                texThumb = VKSdk.FileHelper.LoadTexture(filename, false);
            }

            if (texThumb == null) {
                // Downloads asynchronously in a coroutine. On success the image is saved under the
                // same file name, so the next load finds it locally. It is also kept as texThumb,
                // so DestroyTexture releases it later.
                StartCoroutine(VKSdk.VKCommon.DownloadImageFromURL(data.thumb, delegate(Texture2D texture2DNew) {
                    if (texture2DNew != null) {
                        VKSdk.FileHelper.SaveTextureToFile(texture2DNew, filename);
                        imgIcon.sprite = VKSdk.VKCommon.ConvertTexture2DSprite(texture2DNew);
                        goIcon.SetActive(true);
                        texThumb = texture2DNew;
                    }
                }));
            } else {
                imgIcon.sprite = VKSdk.VKCommon.ConvertTexture2DSprite(texThumb);
                goIcon.SetActive(true);
            }
        }
    }

    private void DestroyTexture() {
        if (texThumb != null) {
            try {
                Destroy(texThumb);
            } catch {
                // ignored
            }
            texThumb = null;
        }
    }

    public void BtItemClickListener() {
        Debug.Log(dNewsItem.link);
        if (!string.IsNullOrEmpty(dNewsItem.link)) {
            VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
            Debug.Log(dNewsItem.link);
            // The expected link form is "autoAction-type-param". Splitting on '-' must give
            // exactly three parts, so a parameter that contains '-' does nothing. A type that is
            // not a number is silently ignored by the empty catch.
            if (dNewsItem.link.StartsWith("autoAction")) {
                string[] split = dNewsItem.link.Split('-');
                Debug.Log(split.Length);
                if (split.Length == 3) {
                    try {
                        ThisGameManager.AutoAction((AutoActionType)(int.Parse(split[1])), split[2]);
                    } catch {
                    }
                }
            } else {
                // Click tracking happens only for links opened externally on items of the ADS
                // type.
                if (newType == AutoActionType.ADS) {
                    VKSdk.VKAdsManager.Instance.CustomTrackAction(dNewsItem.id, "click_news");
                }
                VKSdk.VKCommon.OpenLink(dNewsItem.link);
            }
        }
    }
}
