using Scrmizu;
using UnityEngine;

// A master of the master-battle tab: his card; a click lists his matches.
[RequireComponent(typeof(RectTransform))]
public class UITabMasterBattleItem : MonoBehaviour, IInfiniteScrollItem
{
    public UIPlayerInfo uiPlayer;

    private DMaster dMaster;

    public void UpdateItemData(object data)
    {
        dMaster = (DMaster) data;
        gameObject.SetActive(true);
        uiPlayer.LoadUserInfo(dMaster.display_name, 0, int.Parse(dMaster.elo), int.Parse(dMaster.elo_up),
            dMaster.avatar, dMaster.border, dMaster.IsVip());
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void BtItemClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        LKnowledge.Instance.tabMasterBattle.ShowMatch(dMaster);
    }
}
