/*
 * Shows the player's owned bag items in four tabs (board, avatar, border, sticker). The player can
 * equip one board, avatar or border at a time, pick a set of stickers, and upload a custom avatar.
 * Init sends the bag request, and LoadData rebuilds the current tab's rows from DatabaseManager,
 * reusing pooled UITabBagItem rows and showing placeholders. Taps go through SelectItem, which
 * either sends a use-item request or edits uiItemEmoSelecteds locally. Sticker edits reach the
 * server only through RequestChangeEmo, on tab change or close, and RequestSuccess applies a reply
 * to the cached item data and redraws the ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;

public class TabLUserInfoBag : MonoBehaviour
{
    [Space(20), Header("===========================================================")]
    public VKButtonSlide tabItemType;
    [Space(20)]
    public GameObject goItemPrefab;
    public GameObject goItemContent;
    public List<GameObject> goItemNones;
    [Space(20)]
    public UITabBagItem uiAvatarLocal;
    [Space(20)]
    public Vector2[] iconSizes;
    [Space(20)]
    public LUserInfo lUserInfo;
    [HideInInspector]
    public List<UITabBagItem> uiItems;
    private List<DBagItem> dItems;
    /// <summary>
    /// Tab index last loaded, so OnTabChange can ignore a tap on the tab already shown.
    /// </summary>
    private int lastIndex;
    /// <summary>
    /// Row whose request is pending; RequestSuccess marks this row's data as active.
    /// </summary>
    private UITabBagItem uiItemSelected;
    private ProductType currentType;
    /// <summary>
    /// Lets RequestSuccess tell a reply to a sticker change from a reply to a use-item request.
    /// </summary>
    private ProductType lastType;

    /// <summary>
    /// Stickers currently ticked, refilled from server state in LoadData and edited in SelectItem;
    /// RequestChangeEmo sends their data as one list.
    /// </summary>
    public List<UITabBagItem> uiItemEmoSelecteds;
    /// <summary>
    /// Set by any sticker toggle and cleared once the change is sent.
    /// </summary>
    public bool isEmoHasChange;

    public void BtUploadAvatarCustom()
    {
        // With no custom image yet, a confirm popup comes first and the gallery opens only on OK.
        if (uiAvatarLocal.dItem.img_id.Equals("none"))
        {
            LPopup.OpenPopup("CUSTOM_AVATAR_SUB", "50_PopupContents/UB_SELECT_IMG_GALLERY", "SELECT",
                "SKIP",
                (isOk) =>
                {
                    if (isOk)
                    {
                        OpenGallery();
                    }
                }, false);
        }
        else
        {
            OpenGallery();
        }
    }

    public void OnTabChange()
    {
        if (lastIndex == tabItemType.currentIndex)
        {
            return;
        }
        // After sticker edits, lastType keeps the tab being left (STICKER) so the coming reply
        // takes the sticker branch of RequestSuccess; otherwise it takes the new tab's type, since
        // tabItemType already points at it.
        lastType = isEmoHasChange ? currentType : CurrentProductType();
        // Must run before LoadData, whose ClearUI empties uiItemEmoSelecteds.
        RequestChangeEmo();
        VKAudioController.Instance.PlaySound("tabclick_1", false);
        lastIndex = tabItemType.currentIndex;
        LoadData();
        VKAudioController.Instance.PlaySound("tabclick_1", false);
    }

    public void SelectItem(UITabBagItem uiItem)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // Stored before any early return so an upload or use reply can find the row.
        uiItemSelected = uiItem;
        if (uiAvatarLocal == uiItem && uiAvatarLocal.dItem.img_id.Equals("none"))
        {
            BtUploadAvatarCustom();
            return;
        }
        // Expired items cannot be used; OK opens the shop at this bag tab index plus one.
        if (uiItem.isExpire)
        {
            LPopup.OpenPopup("EXPIRED", "50_PopupContents/SP_ITEM_EXPIRED", "SHOP", "SKIP",
                (isOk) =>
                {
                    if (isOk)
                    {
                        MenuBarController.Instance.OpenTabShop((tabItemType.currentIndex + 1));
                    }
                }, false);
            return;
        }
        switch (currentType)
        {
            case ProductType.AVATAR:
            case ProductType.BORDER:
            case ProductType.BOARD:
                // Tapping the equipped item does nothing. Otherwise the tick moves at once, and
                // ReloadItems in RequestSuccess later resets it from dItem.active, so a failed
                // request puts the tick back.
                if (uiItem.IsActive())
                {
                    return;
                }
                UnActiveAllFake();
                uiItem.SetActiveFake(true);
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendBagUseItemRequest(uiItem.dItem.img_id, currentType);
                return;
            case ProductType.STICKER:
                // With five or fewer stickers ticked, a ticked one cannot be removed, so at least
                // five stay equipped: with 5 ticked an untick is refused, with 6 it is allowed.
                if (uiItemEmoSelecteds.Count <= 5 && uiItem.IsActive())
                {
                    VKNotifyController.Instance.AddNotify("50_PopupContents/UI_STICKER_MIN", VKNotifyController.TypeNotify.Error);
                    return;
                }
                // Adding is refused once the count reaches maxEmoEquip from the game config.
                if (uiItemEmoSelecteds.Count >= DatabaseManager._gameConfig.maxEmoEquip && !uiItem.IsActive())
                {
                    VKNotifyController.Instance.AddNotify(string.Format(VKLanguage.GetI2LanguageTranslation("50_PopupContents/UI_STICKER_MAX"),
                        DatabaseManager._gameConfig.maxEmoEquip), VKNotifyController.TypeNotify.Error);
                    return;
                }
                if (uiItem.IsActive())
                {
                    uiItem.SetActiveFake(false);
                    uiItemEmoSelecteds.Remove(uiItem);
                }
                else
                {
                    uiItem.SetActiveFake(true);
                    uiItemEmoSelecteds.Add(uiItem);
                }
                // No request here; RequestChangeEmo sends the whole set later.
                isEmoHasChange = true;
                break;
        }
    }

    public void Init(int indexTab = 0)
    {
        // Created before ClearUI, which calls Clear on it.
        uiItemEmoSelecteds = new List<UITabBagItem>();
        ClearUI();
        gameObject.SetActive(true);
        lastIndex = indexTab;
        tabItemType.Init(indexTab);
        // tabItemType.Init has already set the index, so this is the opening tab's type.
        lastType = CurrentProductType();
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendUserBagGetRequest();
    }

    public void LoadData()
    {
        ClearUI();
        goItemNones.ForEach((a) =>
        {
            a.SetActive(false);
        });
        currentType = CurrentProductType();
        dItems = DatabaseManager.Instance.GetBagItemByType(currentType);
        DatabaseManager._items.UpdateServerTime();
        // c counts shown items, including the VIP avatar row when added, and decides how many
        // placeholders appear.
        int c = dItems.Count;
        if (currentType == ProductType.AVATAR)
        {
            //Add avatar do vip
            int vipLevel = DatabaseManager.Instance.GetVipLevel();
            // Only VIP players get the custom avatar row, built from the user record rather than
            // the bag list. img_id is the stored avatar link when it contains "http", else "none",
            // and the row is active when the user's avatar equals that value.
            if (vipLevel > 0)
            {
                DUserInfo user = DatabaseManager._user;
                string img_id_ = (string.IsNullOrEmpty(user.avatar_link) || !user.avatar_link.Contains("http")
                                     ? "none"
                                     : user.avatar_link);
                DBagItem data = new DBagItem
                {
                    id = user.userid,
                    userid = user.userid,
                    shopid = user.userid,
                    active = user.avatar.Equals(img_id_) ? "1" : "0",
                    time_expire = "",
                    product_type = 3.ToString(),
                    display_name = "",
                    produc_name = "",
                    product_type_id = 3.ToString(),
                    img_id = img_id_,
                    is_expire = "",
                    productType = ProductType.AVATAR,
                    isDefault = false
                };
                uiAvatarLocal.LoadItem(data, this, iconSizes);
                uiAvatarLocal.timeExpireCountdown.ShowTextOnly("VIP " + vipLevel, false);
                c++;
            }
        }
        // Rows past the pool size are instantiated and kept for later loads.
        for (int i = 0; i < dItems.Count; i++)
        {
            UITabBagItem uiItem = null;
            if (i < uiItems.Count)
            {
                uiItem = uiItems[i];
            }
            else
            {
                uiItem = VKCommon.CreateGameObject<UITabBagItem>(goItemPrefab, goItemContent, true);
                uiItems.Add(uiItem);
            }
            uiItem.LoadItem(dItems[i], this, iconSizes);
            //Load emo selected
            if (currentType == ProductType.STICKER && uiItem.IsActive())
            {
                uiItemEmoSelecteds.Add(uiItem);
            }
        }
        // Shows min(goItemNones.Count + 1 - c, goItemNones.Count) placeholders at the end: with 3
        // placeholders, c of 0 or 1 shows 3, c = 2 shows 2, and c of 4 or more shows none.
        for (int j = 0; j < ((goItemNones.Count + 1) - c) && j < goItemNones.Count; j++)
        {
            goItemNones[j].SetActive(true);
            goItemNones[j].transform.SetAsLastSibling();
        }
    }

    public void UnActiveAllFake()
    {
        // Clears ticks on visible rows only; dItem.active is left unchanged.
        foreach (UITabBagItem item in uiItems)
        {
            if (item.gameObject.activeSelf)
            {
                item.SetActiveFake(false);
            }
        }
        if (uiAvatarLocal.gameObject.activeSelf)
        {
            uiAvatarLocal.SetActiveFake(false);
        }
    }

    /// <summary>
    /// Resets every visible tick from dItem.active, undoing any SetActiveFake not backed by data.
    /// </summary>
    public void ReloadItems()
    {
        foreach (UITabBagItem item in uiItems)
        {
            if (item.gameObject.activeSelf)
            {
                item.LoadActive();
            }
        }
        if (uiAvatarLocal.gameObject.activeSelf)
        {
            uiAvatarLocal.LoadActive();
        }
    }

    public void ClearUI()
    {
        uiItems.ForEach((a) =>
        {
            a.ClearUI();
        });
        goItemNones.ForEach((a) =>
        {
            a.SetActive(false);
        });
        uiAvatarLocal.gameObject.SetActive(false);
        uiItemEmoSelecteds.Clear();
    }

    public void Close()
    {
        // Sticker edits are sent before ClearUI empties the selection list.
        RequestChangeEmo();
        ClearUI();
        gameObject.SetActive(false);
    }

    private void OpenGallery()
    {
        // On success the picked texture is sent as Base64, and uiAvatarLocal becomes the selected
        // row so RequestSuccess takes the custom-avatar path.
        VKGalleryController.Instance.OpenImageFromGallery("jpg;*jpeg;*png",
            140, (success, tex) =>
            {
                if (success && tex != null)
                {
                    uiItemSelected = uiAvatarLocal;
                    VKLayerController.Instance.ShowLoading();
                    GameWebService.SendChangeAvatarCustomRequest(VKCommon.ConvertTexture2DBase64(tex, true));
                }
                else
                {
                    VKNotifyController.Instance.AddNotify("50_PopupContents/SYS_OPEN_IMAGE_FAIL", VKNotifyController.TypeNotify.Error);
                }
            });
    }
    public void RequestChangeEmo()
    {
        // The flag is cleared first, so a second call sends nothing until the next edit.
        if(isEmoHasChange)
        {
            isEmoHasChange = false;
            ThisGameManager.Instance.RequestChangeEmo(uiItemEmoSelecteds.Select(a=>a.dItem).ToList());
        }
    }

    public void RequestSuccess(bool isSuccess, string data)
    {
        if (isSuccess)
        {
            // A reply after a sticker change only moves lastType to the tab now shown; item data
            // is not touched.
            if (lastType == ProductType.STICKER)
            {
                lastType = currentType;
                return;
            }
            // Clears active on every item of this tab and on the VIP row, then marks the selected
            // one, so one item per type stays equipped.
            dItems.ForEach((a) =>
            {
                a.active = "0";
            });
            if (uiAvatarLocal.gameObject.activeSelf)
            {
                uiAvatarLocal.dItem.active = "0";
            }
            switch (currentType)
            {
                case ProductType.AVATAR:
                    uiItemSelected.dItem.active = "1";
                    // For the VIP row, data starting with "http" is the new uploaded link. The
                    // cached file named by the old link's last '/' segment is deleted, then the
                    // new link is stored and the row redrawn.
                    if (uiItemSelected == uiAvatarLocal && data.StartsWith("http"))
                    {
                        if (uiItemSelected.dItem.img_id.StartsWith("http"))
                        {
                            var args = uiItemSelected.dItem.img_id.Split('/');
                            FileHelper.DeleteFile(args[args.Length - 1]);
                        }
                        DatabaseManager.Instance.UpdateUserAvatarLink(data);
                        uiItemSelected.dItem.img_id = data;
                        uiItemSelected.LoadItem(uiItemSelected.dItem, this, iconSizes);
                    }
                    DatabaseManager.Instance.UpdateUserAvatar(uiItemSelected.dItem.img_id);
                    break;
                case ProductType.BORDER:
                    uiItemSelected.dItem.active = "1";
                    DatabaseManager.Instance.UpdateUserBorder(uiItemSelected.dItem.img_id);
                    break;
                case ProductType.BOARD:
                    uiItemSelected.dItem.active = "1";
                    DatabaseManager.Instance.UpdateUserBoard(uiItemSelected.dItem.img_id);
                    AssetManager.Instance.LoadChessResource(DatabaseManager.Instance.GetBoardUsing());
                    break;
                case ProductType.STICKER:
                    //Khi refresh lai toan bo item nen khong can update
                    break;
            }
            VKAudioController.Instance.PlaySound("done", false);
        }
        // Runs on failure too, so optimistic ticks fall back to dItem.active.
        ReloadItems();
    }

    public ProductType CurrentProductType()
    {
        // Tab order is 0 board, 1 avatar, 2 border, 3 sticker; any other index counts as avatar.
        switch (tabItemType.currentIndex)
        {
            case 0:
                return ProductType.BOARD;
            case 1:
                return ProductType.AVATAR;
            case 2:
                return ProductType.BORDER;
            case 3:
                return ProductType.STICKER;
            default:
                return ProductType.AVATAR;
        }
    }
}
