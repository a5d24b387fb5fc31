/*
 * Clan tab that switches between three sub-views (the clan menu, one clan's main view and its
 * member list), closing whichever is open before showing another. Two static lists cache joined
 * clans and searched clans. They are filled from clanList responses, updated locally on follow and
 * unfollow, and cleared when the tab closes. The community screen's slide control is hidden while
 * the main or member view is shown and brought back for the menu and on close.
 */
using SmartFoxClientAPI.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class TabLCommunityClan : MonoBehaviour
{
    /// <summary>
    /// Null until the first clanList response received while the menu slide is at index 0; set back
    /// to null in Close.
    /// </summary>
    public static DClanList _clanJoineds;
    public static DClanList _clanSearchs;

    [Space(20), Header("===========================================================")]
    public LCommunity lCommunity;

    [Space(20)]
    public TabClanMenu tabClanMenu;

    public TabClanMain tabClanMain;
    public TabClanMember tabClanMember;

    /// <summary>
    /// With a cached clan ID it only requests that clan's info, and the clanInfo response handled
    /// in LCommunity opens the main view; otherwise the menu opens.
    /// </summary>
    public void Init()
    {
        ClearUI();
        gameObject.SetActive(true);

        if (!string.IsNullOrEmpty(LCommunity._cacheClanID))
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendClanInfo(LCommunity._cacheClanID);
        }
        else
        {
            OpenClanMenu();
        }
    }

    public void OpenClanMenu()
    {
        if (tabClanMenu.gameObject.activeSelf)
            return;

        ClearUI();
        lCommunity.tabSlide.gameObject.SetActive(true);
        tabClanMenu.OpenTab();
    }

    /// <summary>
    /// Same as OpenClanMenu but calls ReOpenTab; the main view's back button goes through here.
    /// </summary>
    public void ReOpenClanMenu()
    {
        if (tabClanMenu.gameObject.activeSelf)
            return;

        ClearUI();
        lCommunity.tabSlide.gameObject.SetActive(true);
        tabClanMenu.ReOpenTab();
    }

    public void OpenClanMain(DClanInfo dClanInfo)
    {
        if (tabClanMain.gameObject.activeSelf)
            return;

        ClearUI();
        lCommunity.tabSlide.gameObject.SetActive(false);
        tabClanMain.OpenTab(dClanInfo);
    }

    public void OpenClanMember(DClanInfo dClanInfo)
    {
        if (tabClanMember.gameObject.activeSelf)
            return;

        ClearUI();
        lCommunity.tabSlide.gameObject.SetActive(false);
        tabClanMember.OpenTab(dClanInfo);
    }

    public void ClearUI()
    {
        if (tabClanMenu.gameObject.activeSelf)
            tabClanMenu.Close();

        if (tabClanMain.gameObject.activeSelf)
            tabClanMain.Close();

        if (tabClanMember.gameObject.activeSelf)
            tabClanMember.Close();
    }

    public void Close()
    {
		ClearUI();
        gameObject.SetActive(false);
        lCommunity.tabSlide.gameObject.SetActive(true);

        // Clears the search text so the next open starts without a query.
        tabClanMenu.inpSearch.text = "";

        _clanJoineds = null;
        _clanSearchs = null;
	}

    /// <summary>
    /// The menu's slide index at the moment the response arrives decides which list is filled: 0
    /// fills the joined list, anything else the search list. With no search done, no joined clans
    /// and no event clans, the menu slide moves to index 1. LoadClan then redraws the menu.
    /// </summary>
    public void HandleClanListResponse(string data)
    {
        if (tabClanMenu.tabSlide.currentIndex == 0)
        {
            _clanJoineds = LitJson.JsonMapper.ToObject<DClanList>(data);
            DClanList _clanEvent = DatabaseManager._clanEvents;
            if (_clanSearchs == null && (_clanJoineds.data == null || _clanJoineds.data.Count <= 0)
                && (_clanEvent == null || _clanEvent.data == null || _clanEvent.data.Count <= 0))
            {
                tabClanMenu.tabSlide.Init(1);
            }
        }
        else
        {
            _clanSearchs = LitJson.JsonMapper.ToObject<DClanList>(data);
        }

        tabClanMenu.LoadClan();
    }

    public bool IsClanFollowed(string clanId)
    {
        return (GetClanFollowByClanId(clanId) != null);
    }

    /// <summary>
    /// Only a clan found in the search results is added; the same item object goes into the joined
    /// list, which is created if needed. An ID not in the search results changes nothing.
    /// </summary>
    public void AddClanFollowed(string clanId)
    {
        if (_clanSearchs != null && _clanSearchs.data != null)
        {
            DClanItem dClanFind = _clanSearchs.data.FirstOrDefault(a => a.clan_id.Equals(clanId));
            if (dClanFind != null)
            {
                if (_clanJoineds == null)
                    _clanJoineds = new DClanList();

                if (_clanJoineds.data == null)
                    _clanJoineds.data = new List<DClanItem>();

                _clanJoineds.data.Add(dClanFind);
            }
        }
    }

    public void RemoveClanFollowed(string clanId)
    {
        if (_clanJoineds != null && _clanJoineds.data != null)
        {
            // Removes every entry with that clan ID.
            _clanJoineds.data.RemoveAll(a => a.clan_id.Equals(clanId));
        }
    }

    /// <summary>
    /// Returns the first joined clan with that ID, or null when the list is missing or empty.
    /// </summary>
    public DClanItem GetClanFollowByClanId(string clanId)
    {
        if (_clanJoineds != null && _clanJoineds.data != null && _clanJoineds.data.Count > 0)
        {
            return _clanJoineds.data.FirstOrDefault(a => a.clan_id.Equals(clanId));
        }
        return null;
    }

    public DClanItem GetClanOtherByClanId(string clanId)
    {
        if (_clanSearchs != null && _clanSearchs.data != null && _clanSearchs.data.Count > 0)
        {
            return _clanSearchs.data.FirstOrDefault(a => a.clan_id.Equals(clanId));
        }

        return null;
    }

    /// <summary>
    /// Updates the matching cached items in both lists. With allowReloadMain true, it also
    /// refreshes the main view, which reschedules its poll.
    /// </summary>
    public void ReloadClanInfo(DClanInfo dClanInfo, bool allowReloadMain = true)
    {
        DClanItem dClanFind = GetClanFollowByClanId(dClanInfo.clan_id);
        if (dClanFind != null)
            dClanFind.UpdateInfo(dClanInfo);

        dClanFind = GetClanOtherByClanId(dClanInfo.clan_id);
        if (dClanFind != null)
            dClanFind.UpdateInfo(dClanInfo);

        if (allowReloadMain)
            tabClanMain.ReloadTab(dClanInfo);
    }
}
