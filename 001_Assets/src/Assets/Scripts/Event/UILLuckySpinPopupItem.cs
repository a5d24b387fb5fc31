/*
 * Fills one history row from a spin log entry and then makes the row visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using VKSdk;

public class UILLuckySpinPopupItem : MonoBehaviour
{
    public Text txtID;
    public Text txtTime;
    public Text txtSpinType;
    public Text txtResult;

    public void LoadItem(DEventLuckySpinLog data)
    {
        txtID.text = "#" + data.Id;
        txtTime.text = data.GetTime();
        // Only a spin type of "1" gets the translated FREE label; any other type leaves the label
        // blank.
        txtSpinType.text = data.SpinType.Equals("1") ? VKLanguage.GetI2LanguageTranslation("FREE") : "";
        txtResult.text = data.GetItemName();
        gameObject.SetActive(true);
    }

}
