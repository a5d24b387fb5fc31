using UnityEngine;
using UnityEngine.UI;
using Scrmizu;

// A row of the puzzle ranking: place, player, puzzles solved and their total time.
public class UIPuzzleRankItem : MonoBehaviour, IInfiniteScrollItem
{
    public Text txtIndex;
    public UIPlayerInfo uiPlayer;
    public Text txtThe;
    public Text txtTime;

    public void UpdateItemData(object data)
    {
        gameObject.SetActive(true);
        LoadRank((DPuzzleRankItem)data);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void LoadRank(DPuzzleRankItem item)
    {
        txtIndex.text = item.index < 0 ? "-" : (item.index + 1).ToString();
        int elo = -1;
        int.TryParse(item.elo, out elo);
        uiPlayer.LoadUserInfo(item.display_name, 0, elo, -1, item.avatar, item.border, item.IsVip());
        txtThe.text = item.the;
        int seconds = 0;
        int.TryParse(item.totat_time, out seconds);
        txtTime.text = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
    }
}
