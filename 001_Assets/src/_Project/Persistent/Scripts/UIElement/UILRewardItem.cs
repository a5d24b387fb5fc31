/*
 * Displays one reward entry: an icon, a name, a value text and an optional expiry text. It is
 * filled either from a reward record by LoadItem or from a remote image by LoadIconFromURL.
 * LoadItem formats the value and picks the sprite and shop translation key by product type.
 * LoadIconFromURL reads a cached file by name, or downloads the image and caches it. A texture
 * built from a URL belongs to this item and is freed through DestroyTexture when a new load starts
 * or the object is destroyed. LoadItem resets the received and today markers, and SetReceived and
 * SetToDay switch them on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VKSdk;

public class UILRewardItem : MonoBehaviour
{
    public Image imgIcon;
    public Image imgBoardIcon;
    public TMP_Text txtName;
    public TMP_Text txtValue;
    public TMP_Text txtExpire;
    public GameObject goReceived;
    public GameObject goToday;
    /// <summary>
    /// Texture loaded for a URL icon; only LoadIconFromURL sets it, and DestroyTexture frees it.
    /// </summary>
    private Texture2D textIcon;


    public DRewardItem dReward;
    /// <summary>
    /// Gold amount parsed from the reward value; stays 0 for other types or when the value is not a
    /// whole number.
    /// </summary>
    public int money;
    public int index;

    void OnDestroy()
    {
        DestroyTexture();
    }

    public void LoadItem(DRewardItem dReward)
    {
        if (dReward == null)
        {
            // A null reward leaves the previous contents on screen unchanged.
            return;
        }
        this.dReward = dReward;
        this.money = 0;
        DestroyTexture();
        if (goReceived != null)
        {
            goReceived.SetActive(false);
        }
        if (goToday != null)
        {
            goToday.SetActive(false);
        }
        if (dReward.productType == ProductType.GOLD)
        {
            // TryParse writes 0 on failure, so a non-numeric value shows as zero.
            int.TryParse(dReward.value, out this.money);

            if (txtExpire != null)
            {
                txtExpire.text = VKCommon.ConvertStringMoney(this.money);
            }
            
            // From one million upward the value uses the shortened money format; e.g. 999999 uses
            // the full format and 1000000 the shortened one.
            if (this.money >= 1000000)
            {
                txtValue.text = VKCommon.ConvertSubMoneyString(this.money, 3);
            }
            else
            {
                txtValue.text = VKCommon.ConvertStringMoney(this.money);
            }
        }
        else if (dReward.productType == ProductType.CARD || dReward.productType == ProductType.PUZZLE)
        {
            // For cards and puzzles, time_expire is shown as the quantity, followed by the
            // lowercased translated CARD word.
            if (txtExpire != null)
            {
                txtExpire.text = dReward.time_expire + " " + VKLanguage.GetI2LanguageTranslation("CARD").ToLower();
            }
            txtValue.text = dReward.time_expire;
        }
        else
        {
            txtValue.text = "";
            // An empty or "0" expiry means permanent, and any other value is shown as a number of
            // days; without an expiry text, that label goes into the value text instead.
            if (string.IsNullOrEmpty(dReward.time_expire) || dReward.time_expire.Equals("0"))
            {
                if (txtExpire != null)
                {
                    txtExpire.text = VKLanguage.GetI2LanguageTranslation("PERMANENT");
                }
                else
                {
                    txtValue.text = VKLanguage.GetI2LanguageTranslation("PERMANENT");
                }
            }
            else
            {
                if (txtExpire != null)
                {
                    txtExpire.text = dReward.time_expire + " " + VKLanguage.GetI2LanguageTranslation("DAYS");
                }
                else
                {
                    txtValue.text = txtValue.text = dReward.time_expire + " " + VKLanguage.GetI2LanguageTranslation("DAYS");
                }
            }
        }

        // Both images are hidden first and each case re-enables one, so a type not listed here
        // shows no icon and keeps an empty key.
        this.imgIcon.gameObject.SetActive(false);
        this.imgBoardIcon.gameObject.SetActive(false);
        string strTrans = "";

        // Index 0 sizes avatars, 1 borders and 2 stickers; gold, VIP, card and puzzle icons take
        // their sprite's native size, and boards keep their current size.
        Vector2[] sizeIcons = AssetManager.Instance.itemSizeOther;
        switch (dReward.productType)
        {
            case ProductType.GOLD:
                this.imgIcon.gameObject.SetActive(true);
                this.imgIcon.sprite = AssetManager.Instance.GetGoldById(dReward.img_id);
                this.imgIcon.SetNativeSize();
                break;
            case ProductType.BOARD:
                this.imgBoardIcon.gameObject.SetActive(true);
                this.imgBoardIcon.sprite = AssetManager.Instance.GetBoardById(dReward.img_id);
                // Keys follow the shop pattern with the id upper-cased, e.g. a board img_id abc
                // gives 5_Shops/BOARD_ABC.
                strTrans = "5_Shops/BOARD_" + dReward.img_id.ToUpper();
                break;
            case ProductType.AVATAR:
                this.imgIcon.gameObject.SetActive(true);
                this.imgIcon.sprite = AssetManager.Instance.GetAvatarById(dReward.img_id);
                this.imgIcon.rectTransform.sizeDelta = sizeIcons[0];
                strTrans = "5_Shops/AVATAR_" + dReward.img_id.ToUpper();
                break;
            case ProductType.BORDER:
                this.imgIcon.gameObject.SetActive(true);
                this.imgIcon.sprite = AssetManager.Instance.GetAvatarBorderById(dReward.img_id);
                this.imgIcon.rectTransform.sizeDelta = sizeIcons[1];
                strTrans = "5_Shops/BORDER_" + dReward.img_id.ToUpper();
                break;
            case ProductType.STICKER:
                this.imgIcon.gameObject.SetActive(true);
                this.imgIcon.sprite = AssetManager.Instance.GetStickerById(dReward.img_id);
                this.imgIcon.rectTransform.sizeDelta = sizeIcons[2];
                strTrans = "5_Shops/STICKER_" + dReward.img_id.ToUpper();
                break;
            case ProductType.VIP:
                // VIP and card ids drop a fixed prefix before both the sprite lookup and the key,
                // so the key holds only the bare id.
                string idVip = dReward.img_id.Replace("callania.tuongky.", "");
                this.imgIcon.gameObject.SetActive(true);
                this.imgIcon.sprite = AssetManager.Instance.GetVipById(idVip);
                this.imgIcon.SetNativeSize();

                strTrans = "5_Shops/VIP_" + idVip.ToUpper();
                break;

            case ProductType.CARD:
                string idCard = dReward.img_id.Replace("callania.tuongky.", "");
                this.imgIcon.gameObject.SetActive(true);
                this.imgIcon.sprite = AssetManager.Instance.GetOtherById(idCard);
                this.imgIcon.SetNativeSize();

                strTrans = "5_Shops/CARD_" + idCard.ToUpper();
                break;
            case ProductType.PUZZLE:
                this.imgIcon.gameObject.SetActive(true);
                this.imgIcon.sprite = AssetManager.Instance.GetPuzzleById(dReward.img_id);
                this.imgIcon.SetNativeSize();
                strTrans = "5_Shops/PUZZLE_" + dReward.img_id.ToUpper();
                break;
        }
        if (txtName != null)
        {
            // With no key the raw product name is shown; otherwise the key is translated, with the
            // product name passed alongside it.
            if (string.IsNullOrEmpty(strTrans))
            {
                txtName.text = dReward.produc_name;
            }
            else
            {
                txtName.text = VKLanguage.GetI2LanguageTranslation(strTrans, dReward.produc_name);
            }
        }
    }
    public void LoadIconFromURL(string url, string strName = "")
    {
        // Clearing dReward and money marks the item as not tied to any reward record.
        this.dReward = null;
        this.money = 0;
        DestroyTexture();
        this.imgBoardIcon.gameObject.SetActive(false);
        
        if (txtName != null)
        {
            this.txtName.text = strName;
        }
        
        if (txtExpire != null)
        {
            this.txtExpire.text = "";
        }
        if (txtValue != null)
        {
            this.txtValue.text = "";
        }

        Vector2[] sizeIcons = AssetManager.Instance.itemSizeOther;
        // URL icons always use the avatar size slot.
        this.imgIcon.rectTransform.sizeDelta = sizeIcons[0];

        // The cache file name is the last path segment, e.g. a url ending in /icons/a.png is
        // cached as a.png.
        string[] strs = url.Split('/');
        string filename = strs[strs.Length - 1];
        if (!string.IsNullOrEmpty(filename) && FileHelper.CheckFileExists(filename))
        {
            this.textIcon = FileHelper.LoadTexture(filename);
        }
        
        // With no cached file, the image is downloaded in a coroutine on this component, so it
        // stops if the object is disabled or destroyed before the callback; a successful download
        // is saved under the same name for later calls.
        if (textIcon == null)
        {
            StartCoroutine(VKCommon.DownloadImageFromURL(url, delegate (Texture2D texture2DNew) {
                if (texture2DNew != null)
                {
                    FileHelper.SaveTextureToFile(texture2DNew, filename);
                    this.imgIcon.sprite = VKCommon.ConvertTexture2DSprite(texture2DNew);
                    this.imgIcon.gameObject.SetActive(true);
                    // Keeping the texture lets DestroyTexture free it at the next load or on
                    // destroy.
                    this.textIcon = texture2DNew;
                }
            }));
        }
        else
        {
            this.imgIcon.sprite = VKCommon.ConvertTexture2DSprite(this.textIcon);
            this.imgIcon.gameObject.SetActive(true);
        }
    }


    public void SetReceived(bool received)
    {
        // Unlike LoadItem, this and SetToDay assume the marker objects are assigned.
        this.goReceived.SetActive(received);
    }

    public void SetToDay(bool today)
    {
        this.goToday.SetActive(today);
    }

    private void DestroyTexture()
    {
        if (this.textIcon != null)
        {
            try
            {
                // Any error from Destroy is ignored, and the field is cleared either way, so a
                // later call does not destroy the same texture again.
                Destroy(this.textIcon);
            }
            catch { }
            this.textIcon = null;
        }
    }
}
