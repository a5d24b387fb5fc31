/*
 * Shows a titled popup listing received reward items. It sizes its content panel from the reward
 * count and reuses a growing pool of item views. Init sets the title and panel size and plays a
 * sound, then passes the list to LoadData. LoadData hides every pooled view, reuses them in order,
 * and creates new ones only when the list is longer than the pool.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using VKSdk.Notify;
using VKSdk.WebService;

public class LReward : VKLayer
{
    #region Singleton

    #endregion

    #region Properties

    [Space(20), Header("===========================================================")]
    public RectTransform transContent;
    public TMP_Text txtTitle;
    [Space(20)]
    public GameObject goItemPrefab;
    public GameObject goItemContent;
    [Space(20)]
    public float[] numberItems;
    public float[] contentSizeHeights;
    /// <summary>
    /// Narrow width used only when there are fewer rewards than the first threshold.
    /// </summary>
    public float contentSizeWidth;

    [Space(20)]
    public List<UILRewardItem> uiItems;
    #endregion



    #region UI Events

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
    }

    public override void HideLayer()
    {
        base.HideLayer();
    }
    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }
    #endregion

    public void Init(List<DRewardItem> rewards , string title = "")
    {
        ClearUI();
        if (!string.IsNullOrEmpty(title))
        {
            title = VKLanguage.GetI2LanguageTranslation(title);
        }
        // Catches both an empty argument and a translation that came back empty, falling back to
        // the default title key.
        if (string.IsNullOrEmpty(title))
        {
            title = VKLanguage.GetI2LanguageTranslation("RECEIVE_ITEM");
        }
        this.txtTitle.text = title;
        int index = this.numberItems.Length - 1;
        float width = this.transContent.sizeDelta.x;
        // Fewer rewards than the first threshold switch to the narrow width; a count equal to it
        // keeps the current width.
        if (rewards.Count < this.numberItems[0])
        {
            width = this.contentSizeWidth;
        }

        // The first threshold not below the count picks the height. E.g. thresholds {4, 8} with
        // heights {200, 400}: 3 rewards give 200 and the narrow width, 6 give 400, and 10 exceed
        // the last threshold and also take 400.
        if (rewards.Count > this.numberItems[index])
        {
            this.transContent.sizeDelta = new Vector2(width, this.contentSizeHeights[index]);
        }
        else
        {
            for (int i = 0; i < this.numberItems.Length; i++)
            {
                if (rewards.Count <= this.numberItems[i])
                {
                    this.transContent.sizeDelta = new Vector2(width, this.contentSizeHeights[i]);
                    break;
                }
            }
        }
        VKAudioController.Instance.PlaySound("level_up");
        LoadData(rewards);
    }

    public void LoadData(List<DRewardItem> rewards)
    {
        // Hiding every view first means a list shorter than the previous one leaves no stale items
        // visible, and LoadData can be called without Init.
        ClearUI();
        for (int i = 0; i < rewards.Count; i++)
        {
            UILRewardItem uiItemNew = null;
            if (i < this.uiItems.Count)
            {
                uiItemNew = this.uiItems[i];
            }
            else
            {
                uiItemNew = VKCommon.CreateGameObject<UILRewardItem>(this.goItemPrefab, this.goItemContent);
                this.uiItems.Add(uiItemNew);
            }
            uiItemNew.gameObject.SetActive(true);
            uiItemNew.LoadItem(rewards[i]);
        }
    }

    public void ClearUI()
    {
        this.uiItems.ForEach(a =>  {
            a.gameObject.SetActive(false);
        });
    }
}
