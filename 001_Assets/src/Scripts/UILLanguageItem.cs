/*
 * One row in the language list. It stores a language name and code and the owning LLanguage layer,
 * and shows its label through the I2 Localize component. A click on a row that is not current asks
 * the layer to select it, and the layer sets the highlight through LoadSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using VKSdk;

public class UILLanguageItem : MonoBehaviour
{
    public Image imgBg;
    public Text txtName;
    public Localize i2Localize;
    [HideInInspector]
    public string langName;
    [HideInInspector]
    public string langCode;

    private LLanguage uiLayer;
    private bool isCurrent;
    
    public void LoadItem(string langName, string langCode, LLanguage layer)
    {
        this.langName = langName;
        this.langCode = langCode;
        uiLayer = layer;
    
        i2Localize.SetCustomLanguage(langName);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets the language to "vi" and then to langName. Because of this, the final call always
    /// changes the value, even when langName is already set.
    /// </summary>
    public void ReloadText()
    {
        gameObject.SetActive(true);
        i2Localize.SetCustomLanguage("vi");
        i2Localize.SetCustomLanguage(langName);
    }

    public void LoadSelected(bool isCurrent, Color cName, Sprite sprBg)
    {
        this.isCurrent = isCurrent;
        imgBg.sprite = sprBg;
        txtName.color = cName;
    }

    public void BtItemClickListener()
    {
        // Clicks on the current language are ignored, so reselecting it makes no call and plays no
        // sound.
        if (isCurrent) return;

        uiLayer.SelectLanguage(this);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }
}
