/*
 * Shows a round title and activates its own object.
 */
using UnityEngine;
using Scrmizu;
using UnityEngine.UI;

public class UITabMatchGroupItem : MonoBehaviour
{
    public Text txtName;

    public void LoadTitle(string title)
    {
        txtName.text = title;
        gameObject.SetActive(true);
    }
}
