/*
 * Shows a scrolling list of users in a layer. Init turns the SmartFox users into GamePlayer
 * entries, and LoadData sizes the infinite scroll to that count. The scroll then calls OnFillItem
 * and OnHeightItem for each row it shows. These callbacks are attached in ShowLayer and detached
 * in HideLayer, so rows are filled only while the layer is shown. The empty placeholder is visible
 * after ClearUI and is hidden once a non-empty list is loaded.
 */
using Sfs2X.Entities;
using System.Collections.Generic;
using UnityEngine;
using VKSdk;
using VKSdk.UI;

public class LViewer : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public VKInfiniteScroll vkInfiniteScroll;

    [Space(20)]
    public GameObject goEmpty;

    /// <summary>
    /// Passed to every row, so each item shows the rating for the matching game mode.
    /// </summary>
    private bool isCoUp;

    private List<GamePlayer> gamePlayers;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        vkInfiniteScroll.OnFill += OnFillItem;
        vkInfiniteScroll.OnHeight += OnHeightItem;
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
        ClearUI();
        vkInfiniteScroll.OnFill -= OnFillItem;
        vkInfiniteScroll.OnHeight -= OnHeightItem;
    }

    public void BtCancelClickListener()
    {
        this.Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    #region Scroll UI

    private void OnFillItem(int index, GameObject item)
    {
        item.GetComponent<UILViewerItem>().LoadItem(gamePlayers[index], this, isCoUp);
    }

    private int OnHeightItem(int index)
    {
        // Every row has the same fixed height of 120.
        return 120;
    }

    #endregion

    // Public Method

    public void Init(List<User> users, bool isCoUp)
    {
        ClearUI();
        this.isCoUp = isCoUp;
        // With an empty list the player list is not rebuilt, the scroll stays cleared and the
        // empty placeholder stays visible from ClearUI.
        if (users.Count > 0)
        {
            gamePlayers = new List<GamePlayer>();
            for (int i = 0; i < users.Count; i++)
            {
                gamePlayers.Add(new GamePlayer(users[i].Name, users[i]));
            }
            goEmpty.SetActive(false);
            LoadData();
        }
    }

    public void LoadData()
    {
        vkInfiniteScroll.RecycleAll();
        vkInfiniteScroll.InitData(gamePlayers.Count);
    }

    public void ClearUI()
    {
        vkInfiniteScroll.RecycleAll();
        goEmpty.SetActive(true);
    }
}
