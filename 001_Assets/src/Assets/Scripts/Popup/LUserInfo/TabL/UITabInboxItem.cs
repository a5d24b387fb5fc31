/*
 * One recycled row of the inbox scroll, drawn either as a mail entry or as a fixed-height spacer
 * that may host the shared native ad. UpdateItemData chooses the mode from the item's size,
 * LoadRead colours the row by read state using the palettes on uiTab, and a tap opens the mail
 * through uiTab.
 */
using System;
using System.Collections.Generic;
using Scrmizu;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

[RequireComponent(typeof(RectTransform))]
public class UITabInboxItem : MonoBehaviour, IInfiniteScrollItem {
    public Button btItem;
    public RectTransform rectTransform;
    public VerticalLayoutGroup verticalLayoutGroup;
    public ContentSizeFitter contentSizeFitter;
    public List<GameObject> goViewers;
    public Image imgReward;
    public Image imgBackground;
    public Text txtTitle;
    public Text txtInfo;
    public Text txtTime;
    public TabLUserInfoInbox uiTab;
    public DMailItem dItem;
    private bool isClone = false;

    /// <summary>
    /// Ad object this row took from uiTab; the ad can move to another row, so its parent is checked
    /// before the row lets go of it.
    /// </summary>
    private GameObject goAds;

    public void UpdateItemData(object data) {
        DMailItem dItem = (DMailItem)data;
        // The scroll view may push the same item again; the same instance on a visible row is
        // skipped to avoid a redraw and a second ad request.
        if (gameObject.activeSelf && this.dItem != null && this.dItem == dItem) {
            return;
        }
        this.dItem = dItem;
        gameObject.SetActive(true);
        imgReward.gameObject.SetActive(dItem.HasReward());
        // Spacer mode turns off the button and auto layout so the GetSize height stays fixed, and
        // hides the mail content.
        if (this.dItem.GetSize() > 0)
        {
            btItem.enabled = false;
            verticalLayoutGroup.enabled = false;
            contentSizeFitter.enabled = false;
            goViewers.ForEach((a) => {
                a.SetActive(false);
            });
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, this.dItem.GetSize());
            if(!string.IsNullOrEmpty(this.dItem.id) && this.dItem.id.Equals("nativeAd"))
            {
                goAds = uiTab.ShowNativeAds(transform);
            }
        }
        else
        {
            // A recycled row that held the ad lets go of it, but moves it away only if the ad is
            // still its child.
            if(goAds != null)
            {
                if (goAds.transform.parent == transform)
                {
                    uiTab.HidenNativeAds();
                }
                goAds = null;
            }
            btItem.enabled = true;
            verticalLayoutGroup.enabled = true;
            contentSizeFitter.enabled = true;
            goViewers.ForEach((a) => {
                a.SetActive(true);
            });
            txtTitle.text = this.dItem.name;
            txtInfo.text = this.dItem.GetSortContent();
            txtTime.text = this.dItem.time;
            LoadRead();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        if (goAds != null)
        {
            if (goAds.transform.parent == transform)
            {
                uiTab.HidenNativeAds();
            }
            goAds = null;
        }
    }

    public void SetRead()
    {
        dItem.SetRead();
        LoadRead();
    }

    public void LoadRead()
    {
        bool isRead = dItem.IsRead();
        // Palette index 1 is for read mail and 0 for unread; when read, the reward icon takes the
        // unread background colour.
        Color cTexts = uiTab.cTexts[isRead ? 1 : 0];
        imgReward.color = (isRead ? uiTab.cBackgrounds[0] : Color.white);
        imgBackground.color = uiTab.cBackgrounds[isRead ? 1 : 0];
        txtTitle.color = cTexts;
        txtInfo.color = cTexts;
        txtTime.color = cTexts;
    }

    public void BtItemClickListener()
    {
        // Spacer rows ignore taps; only mail rows open.
        if (dItem.GetSize() <= 0)
        {
            uiTab.OpenMail(this);
            VKAudioController.Instance.PlaySound("buttonclick_1", false);
        }
    }
}
