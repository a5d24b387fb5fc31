/*
 * One row of the user list. LoadItem stores the player and shows their info with the rating for
 * the current mode. A click opens that player's detail layer, except for the signed-in user's own
 * row.
 */
using UnityEngine;
using VKSdk;
using VKSdk.UI;

public class UILViewerItem : MonoBehaviour
{
    public UIPlayerInfo uiPlayerInfo;

    public GamePlayer player;
    private LViewer uiLayer;
    private bool isMe;

    public void LoadItem(GamePlayer gPlayer, LViewer layer, bool isCoUp)
    {
        player = gPlayer;
        uiLayer = layer;
        // Only the active mode's rating is passed; the other rating is given as -1.
        uiPlayerInfo.LoadUserInfo(
            player.info.displayName,
            player.info.money,
            isCoUp ? -1 : player.info.eloCoNgua,
            isCoUp ? player.info.eloCoUp : -1,
            player.info.avatar,
            player.info.border,
            player.info.IsVip());
        this.gameObject.SetActive(true);
    }

    public void BtItemClickListener()
    {
        // Clicking your own row does nothing, not even the click sound.
        if (player.uid.Equals(DatabaseManager._user.userid))
        {
            return;
        }
        DUserInfoShort data = new DUserInfoShort(player.info);
        // Mode 1 is passed only when a game manager exists and the game type is CO_UP; in every
        // other case it is 0.
        if (GamePlayManager.Instance != null)
        {
            ((LUserDetail)VKLayerController.Instance.ShowLayer("LUserDetail")).Init(data, LUserDetail.UserDetailType.InViewer, false, GamePlayManager.gameType == GamePlayType.CO_UP ? 1 : 0);
        }
        else
        {
            ((LUserDetail)VKLayerController.Instance.ShowLayer("LUserDetail")).Init(data, LUserDetail.UserDetailType.InViewer, false, 0);
        }
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }
}
