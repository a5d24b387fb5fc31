using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

// A player's card: name (cut to a length), gold, elo of co tuong or co up with its rank icon, avatar, border, vip tick.
public class UIPlayerInfo : MonoBehaviour
{
    public Text txtName;
    public Text txtGold;
    public Text txtElo;
    public Image imgAvatar;
    public Image imgBorder;
    public Image imgRank;
    public GameObject goTickBlue;
    public int maxNameLength = 12;

    public void UpdateMaxNameLength(int maxLength)
    {
        maxNameLength = maxLength;
    }

    // elo < 0 and eloUp < 0: no elo shown; money <= 0: no gold shown.
    public void LoadUserInfo(string displayName, long money, int elo, int eloUp, string avatar, string border, bool isVip = false)
    {
        if (displayName == null) displayName = "";
        txtName.text = displayName.Length > maxNameLength ? displayName.Substring(0, maxNameLength) + "..." : displayName;
        txtGold.gameObject.SetActive(money > 0);
        txtGold.text = VKCommon.ConvertStringMoney(money);
        LoadElo(elo, eloUp, null);
        UpdateAvatar(displayName, avatar);
        imgBorder.sprite = AssetManager.Instance.GetAvatarBorderById(border);
        goTickBlue.SetActive(isVip);
    }

    public void UpdateAvatar(string displayName, string avatar)
    {
        imgAvatar.sprite = AssetManager.Instance.GetAvatarById(avatar);
    }

    // The elo of one game type and its rank; the rank's name goes into txtRankName when given.
    public void LoadElo(int elo, int eloUp, TMP_Text txtRankName)
    {
        bool isCoUp = elo < 0;
        int value = isCoUp ? eloUp : elo;
        txtElo.gameObject.SetActive(value >= 0);
        imgRank.gameObject.SetActive(value >= 0);
        if (value < 0) return;
        txtElo.text = value.ToString();
        int index = DatabaseManager._gameConfig.GetEloIndex(value);
        imgRank.sprite = isCoUp ? AssetManager.Instance.GetEloCoUpById(index) : AssetManager.Instance.GetEloCoNguaById(index);
        if (txtRankName != null)
        {
            SGameConfigElo band = DatabaseManager._gameConfig.GetEloInfo(value);
            txtRankName.text = VKLanguage.GetI2LanguageTranslation("6_Ranks/RANK_" + band.icon + "_" + band.star);
        }
    }
}
