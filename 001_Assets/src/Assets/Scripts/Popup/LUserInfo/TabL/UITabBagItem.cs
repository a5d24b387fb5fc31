using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class UITabBagItem : MonoBehaviour
{
    public VKCountDownLite timeExpireCountdown;
    public Image imgIcon;
    public Image imgIconBoard;
    public TMP_Text txtName;
    public GameObject goTick;
    public DBagItem dItem;
    private TabLUserInfoBag uiTab;
    public bool isExpire = false;
    public void LoadItem(DBagItem data, TabLUserInfoBag tab, Vector2[] iconSizes)
    {
        uiTab = tab;
        dItem = data;
        isExpire = false;

        imgIcon.gameObject.SetActive(data.productType != ProductType.BOARD);
        imgIconBoard.gameObject.SetActive(data.productType == ProductType.BOARD);
        gameObject.SetActive(true);

        string keyName = "";
        switch (data.productType)
        {
            case ProductType.BOARD:
                imgIconBoard.sprite = AssetManager.Instance.GetBoardById(data.img_id);
                keyName = "5_Shops/BOARD_";
                break;
            case ProductType.AVATAR:
                if (data.img_id.Contains("http"))
                {
                    AssetManager.Instance.GetAvatarByLink(data.img_id, (link, spr) =>
                    {
                        try
                        {
                            if (data.img_id.Equals(link) || link.Equals("#"))
                            {
                                imgIcon.sprite = spr;
                                if(data.img_id.Equals(link))
                                {
                                    AssetManager.Instance.CacheAvatar(spr, true);
                                }
                            }
                        }
                        catch(Exception ex)
                        {
#if UNITY_EDITOR
                            Debug.Log("GetAvatarByLink FAIL");
#endif
                        }
                    }, true);
                }
                else
                {
                    imgIcon.sprite = AssetManager.Instance.GetAvatarById(data.img_id);
                }
                imgIcon.rectTransform.sizeDelta = iconSizes[0];
                keyName = "5_Shops/AVATAR_";
                break;
            case ProductType.BORDER:
                imgIcon.sprite = AssetManager.Instance.GetAvatarBorderById(data.img_id);
                imgIcon.rectTransform.sizeDelta = iconSizes[1];
                keyName = "5_Shops/BORDER_";
                break;
            case ProductType.STICKER:
                imgIcon.sprite = AssetManager.Instance.GetStickerById(data.img_id);
                imgIcon.rectTransform.sizeDelta = iconSizes[2];
                keyName = "5_Shops/STICKER_";
                break;
        }
        if (txtName != null)
        {
            txtName.text = VKLanguage.GetI2LanguageTranslation(keyName + data.img_id.ToUpper(), data.produc_name);
        }
        LoadActive();

        if (data.isDefault)
        {
            timeExpireCountdown.ShowTextOnly(VKLanguage.GetI2LanguageTranslation("DEFAULT"), false);
            return;
        }
        else
        {
            if (string.IsNullOrEmpty(data.time_expire) || data.time_expire.Equals("0"))
            {
                timeExpireCountdown.ShowTextOnly(VKLanguage.GetI2LanguageTranslation("PERMANENT"), false);
                return;
            }
            else
            {
                double secondsLeft = data.GetSecondsExpire(DatabaseManager._items.timeServer);
                if (secondsLeft > 0)
                {
                    timeExpireCountdown.SetSeconds((float)secondsLeft);
                    timeExpireCountdown.StartCountDown();
                    timeExpireCountdown.OnCountDownComplete = () =>
                    {
                        timeExpireCountdown.ShowTextOnly(VKLanguage.GetI2LanguageTranslation("EXPIRED"), false);
                    };
                    return;
                }
                else
                {
                    isExpire = true;
                    timeExpireCountdown.ShowTextOnly(VKLanguage.GetI2LanguageTranslation("EXPIRED"), true);
                }
            }
        }
    }


    public void LoadActive()
    {
        goTick.SetActive(dItem.active.Equals("1"));
    }

    public void SetActiveFake(bool isActive)
    {
        goTick.SetActive(isActive);
    }

    public bool IsActive()
    {
        return goTick.activeSelf;
    }

    public void ClearUI()
    {
        if (gameObject.activeSelf)
        {
            timeExpireCountdown.StopCountDown();
        }
        gameObject.SetActive(false);
    }

    #region Buttons

    public void BtItemClickListener()
    {
        uiTab.SelectItem(this);
    }

    #endregion
}
