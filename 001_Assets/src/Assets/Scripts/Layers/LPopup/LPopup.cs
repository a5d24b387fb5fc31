using System;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

/// <summary>The game's popup: a title, a text and one or two buttons; the callback hears whether OK was
/// pressed. Titles, texts and button names are language terms (a text without a term shows as it is).</summary>
public class LPopup : VKLayer
{
    public Text txtTitle;
    public Text txtContent;
    public Text txtOk;
    public Text txtCancel;
    public Button btOk;
    public Button btCancel;
    public Button btClose;

    private Action<bool> callback;

    public static LPopup OpenPopup(string title, string content, bool isShowClose = true)
    {
        return OpenPopup(title, content, "OK", "", null, isShowClose);
    }

    public static LPopup OpenPopup(string title, string content, Action<bool> callback, bool isShowClose = true)
    {
        return OpenPopup(title, content, "OK", "", callback, isShowClose);
    }

    public static LPopup OpenPopup(string title, string content, string strOk, string strCancel, Action<bool> callback, bool isShowClose = true)
    {
        LPopup popup = (LPopup)VKLayerController.Instance.ShowLayer("LPopup");
        popup.Init(title, content, strOk, strCancel, callback, isShowClose);
        return popup;
    }

    public override void StartLayer()
    {
        base.StartLayer();
        btOk.onClick.AddListener(BtOkClickListener);
        btCancel.onClick.AddListener(BtCancelClickListener);
        btClose.onClick.AddListener(BtCloseClickListener);
    }

    public void Init(string title, string content, string strOk, string strCancel, Action<bool> callback, bool isShowClose)
    {
        this.callback = callback;
        txtTitle.text = VKLanguage.GetI2LanguageTranslation(title);
        txtContent.text = VKLanguage.GetI2LanguageTranslation(content);
        txtOk.text = VKLanguage.GetI2LanguageTranslation(string.IsNullOrEmpty(strOk) ? "OK" : strOk);
        btCancel.gameObject.SetActive(!string.IsNullOrEmpty(strCancel));
        txtCancel.text = string.IsNullOrEmpty(strCancel) ? "" : VKLanguage.GetI2LanguageTranslation(strCancel);
        btClose.gameObject.SetActive(isShowClose);
    }

    public void BtOkClickListener()
    {
        Answer(true);
    }

    public void BtCancelClickListener()
    {
        Answer(false);
    }

    /// <summary>Closes the popup without an answer.</summary>
    public void BtCloseClickListener()
    {
        callback = null;
        Close();
    }

    private void Answer(bool isOk)
    {
        Action<bool> action = callback;
        callback = null;
        Close();
        if (action != null) action(isOk);
    }
}
