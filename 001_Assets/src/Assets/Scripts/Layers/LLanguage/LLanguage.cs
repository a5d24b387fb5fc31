/*
 * Runs a layer that lists every language code from I2 Localization as a pooled row and highlights
 * the current one. Choosing a row switches the language through VKLanguage, moves the highlight
 * and fires the callback given to Init. Codes containing "zh-" first download a font asset bundle
 * when AssetManager has none, showing a progress bar that also blocks the back button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VKSdk;
using VKSdk.UI;

public class LLanguage : VKLayer
{
    [Space(20)] [Header("===========================================================")]
    public GameObject goItemPrefab;

    public GameObject goItemContent;
    /// <summary>
    /// Index 0 styles an unselected row, and index 1 styles the selected one.
    /// </summary>
    [Space(20)] public Color[] cNames;
    public Sprite[] sprSelecteds;
    public Font[] fonts;

    [Space(20)] public List<UILLanguageItem> uiItems;

    [Space(20)] public VKProgressBar uiProgressBar;
    public GameObject goDownloading;

    private UILLanguageItem uiItemCurrent;
    private System.Action onLanguageChange;

    public override void StartLayer()
    {
        base.StartLayer();
        // The pool is created here, so LoadItem must not run before StartLayer.
        uiItems = new List<UILLanguageItem>();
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

    #region ==========ACTION==========

    public void BtBackClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // A visible progress bar means a font download is running, so leaving is refused and a
        // notice is shown.
        if (uiProgressBar.gameObject.activeSelf)
        {
            LPopup.OpenPopup("NOTIFICATION", "ASSET_DOWNLOADING", true);
            return;
        }
        Close();
    }

    #endregion

    public void Init(System.Action callback)
    {
        onLanguageChange = callback;
        LoadItem();
    }

    public void LoadItem()
    {
        List<string> langCodes = I2.Loc.LocalizationManager.GetAllLanguagesCode(true, true);
        string langCodeCurrent = I2.Loc.LocalizationManager.CurrentLanguageCode;

        // Pooled rows are hidden, then reused by index, one per language code.
        uiItems.ForEach(a => { a.gameObject.SetActive(false); });
        for (int i = 0; i < langCodes.Count; i++)
        {
            UILLanguageItem uiItem = null;
            if (i < uiItems.Count)
            {
                uiItem = uiItems[i];
            }
            else
            {
                uiItem = VKCommon.CreateGameObject<UILLanguageItem>(goItemPrefab, goItemContent, false);
                uiItems.Add(uiItem);
            }

            bool isSelected = langCodes[i].Equals(langCodeCurrent);
            uiItem.LoadItem(I2.Loc.LocalizationManager.GetLanguageFromCode(langCodes[i], true), langCodes[i],
                this);
            uiItem.LoadSelected(isSelected, cNames[isSelected ? 1 : 0], sprSelecteds[isSelected ? 1 : 0]);
            if (isSelected)
            {
                // Remembered so that a later change can remove its highlight.
                uiItemCurrent = uiItem;
            }
        }

        // As the last sibling, the progress bar draws on top of the language rows.
        uiProgressBar.transform.SetAsLastSibling();
    }

    public void SelectLanguage(UILLanguageItem uiItem)
    {
        // A code containing "zh-" needs the font bundle. If the bundle is missing, the language
        // changes only after the download finishes.
        if (uiItem.langCode.Contains("zh-") && !AssetManager.Instance.HasAssetFont())
        {
            DownloadLanguage(uiItem);
            return;
        }

        ChangeLanguage(uiItem);
    }

    private void ChangeLanguage(UILLanguageItem uiItem)
    {
        VKSdk.VKLanguage.ChangeLanguage(uiItem.langName, uiItem.langCode);
        if (uiItemCurrent != null)
        {
            uiItemCurrent.LoadSelected(false, cNames[0], sprSelecteds[0]);
        }

        uiItem.LoadSelected(true, cNames[1], sprSelecteds[1]);
        uiItemCurrent = uiItem;
        if (onLanguageChange != null)
        {
            onLanguageChange.Invoke();
        }
    }

    private void DownloadLanguage(UILLanguageItem uiItem)
    {
        uiProgressBar.gameObject.SetActive(true);
        goDownloading.SetActive(true);
        uiProgressBar.SetProgress(0);
        // The callback changes the language even when no font comes back. A non-null font is
        // stored before that.
        VKSdk.VKAssetBundleController.Instance.LoadAsset<AssetFont>("assetfont", "AssetFont", uiProgressBar,
            delegate(string key, AssetFont assfont)
            {
                if (assfont != null)
                {
                    AssetManager.Instance.SetAssetFont(assfont);
                }

                uiProgressBar.gameObject.SetActive(false);
                goDownloading.SetActive(false);
                if (uiItem != null)
                {
                    ChangeLanguage(uiItem);
                }
            }, false);
    }
}
