/*
 * A popup that shows a rule text under a title. The static helpers open it through the layer
 * controller and fill it with Init. ShowRule shows the info text as passed and looks up the title
 * as a translation key. ShowRuleI2 looks up the body from a key. CloseRule closes the popup if the
 * controller finds one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VKSdk;
using VKSdk.UI;

public class LTournamentRule : VKLayer
{
	[Space(20)]
	[Header("===========================================================")]
	public TMP_Text txtTitle;

	public Text txtInfo;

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
	
	public void BtBackClickListener()
	{
	    Close();
        VKAudioController.Instance.PlaySound(AUDIO.buttonclick_1);
	}

    /// <summary>
    /// Fills the two labels as given. Callers pass text that is already translated.
    /// </summary>
    public void Init(string info, string title)
    {
        txtTitle.text = title;
        txtInfo.text = info;
    }


    /// <summary>
    /// The title is treated as an I2 translation key, defaulting to "RULE". The info is displayed
    /// unchanged.
    /// </summary>
    public static void ShowRule(string info, string title = "RULE")
    {
        ((LTournamentRule)VKLayerController.Instance.ShowLayer("LTournamentRule")).Init(info, VKLanguage.GetI2LanguageTranslation(title));
    }

    /// <summary>
    /// The key selects the translated body text.
    /// </summary>
    public static void ShowRuleI2(string key)
    {
        ShowRule(VKLanguage.GetI2LanguageTranslation(key), VKLanguage.GetI2LanguageTranslation("RULE"));
    }

    public static void CloseRule()
    {
        LTournamentRule popup = VKLayerController.Instance.GetLayer<LTournamentRule>();
        // Does nothing when the layer controller has no instance of this popup.
        if (popup != null)
        {
            popup.Close();
        }
    }
}
