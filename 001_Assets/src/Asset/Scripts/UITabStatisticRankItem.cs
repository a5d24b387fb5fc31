/*
 * Fills one rank-table row from an elo tier config: the stars, the icons for both modes, the point
 * range and the translated rank name.
 */
using UnityEngine;

public class UITabStatisticRankItem : MonoBehaviour
{
    public UnityEngine.UI.Image imgRankNgua;
    public UnityEngine.UI.Image imgRankUp;
    public TMPro.TMP_Text txtPoint;
    public TMPro.TMP_Text txtName;
    public GameObject[] goStars;

    public void LoadData(SGameConfigElo config)
    {
        for (int i = 0; i < goStars.Length; i++)
        {
            // Stars with an index below config.star are shown. For example, star 2 turns on the
            // first two and hides the rest.
            if (i < config.star)
            {
                goStars[i].SetActive(true);
            }
            else
            {
                goStars[i].SetActive(false);
            }
        }

        imgRankNgua.sprite = AssetManager.Instance.GetEloCoNguaById(config.icon);
        imgRankUp.sprite = AssetManager.Instance.GetEloCoUpById(config.icon);
        // A max of 999999 is shown as open-ended; for example, min 2000 gives "2000+". Any other
        // max gives "min - max".
        if (config.max == 999999)
        {
            txtPoint.text = config.min.ToString() + "+";
        }
        else
        {
            txtPoint.text = config.min.ToString() + " - " + config.max.ToString();
        }
        txtName.text = VKSdk.VKLanguage.GetI2LanguageTranslation("6_Ranks/RANK_" + config.icon.ToString() + "_" + config.star.ToString());
    }
}
