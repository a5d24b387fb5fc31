using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

// The home screens' menu bar: its tabs (main menu, shop, community, profile, events, rankings, lessons,
// tournaments) and their notify dots,
// the puzzle energy, and the locking of its clicks while a game screen is on top.
public class MenuBarController : MonoBehaviour
{
    private static MenuBarController instance;
    public static MenuBarController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Instantiate(Resources.Load<MenuBarController>("MenuBarController"));
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public GameObject goMenu;
    public CanvasGroup canvasGroup;
    [Space(10)]
    public List<GameObject> goTabSelecteds; //0 main menu, 1 shop, 2 community
    [Space(10)]
    public GameObject goNotify;
    public GameObject goShopNotify;
    public GameObject goMailNotify;
    public GameObject goEventNotify;
    public Text txtMailCount;
    [Space(10)]
    public GameObject goPuzzleInfo;
    public Text txtPuzzleEnergie;

    [HideInInspector] public VKLayer layerCurrent;

    void Awake()
    {
        instance = this;
    }

    #region Show
    public void ShowMenu(VKLayer layer, bool showPuzzleInfo = false)
    {
        layerCurrent = layer;
        goMenu.SetActive(true);
        goPuzzleInfo.SetActive(showPuzzleInfo);
        canvasGroup.interactable = true;
        int tab = layer is LMainMenu ? 0 : layer is LShop ? 1 : layer is LCommunity ? 2 : -1;
        for (int i = 0; i < goTabSelecteds.Count; i++)
            goTabSelecteds[i].SetActive(i == tab);
    }

    public void HideMenu()
    {
        goMenu.SetActive(false);
    }

    public void HideSelected()
    {
        goTabSelecteds.ForEach(a => a.SetActive(false));
    }

    // A game screen opens: no tab may be clicked until the bar shows again.
    public void DisableClick()
    {
        canvasGroup.interactable = false;
    }

    public void ShowNotify()
    {
        goNotify.SetActive(true);
    }

    public void HideNotify()
    {
        goNotify.SetActive(false);
    }
    #endregion

    #region Tabs
    public void OpenTabMainMenu()
    {
        OpenTab("LMainMenu");
    }

    public void OpenTabShop(int tabIndex = 0)
    {
        LShop shop = VKLayerController.Instance.GetLayer<LShop>() ?? (LShop)VKLayerController.Instance.ShowLayer("LShop");
        shop.Init(tabIndex);
    }

    public void OpenTabFriend(int index = 0)
    {
        LCommunity community = VKLayerController.Instance.GetLayer<LCommunity>() ?? (LCommunity)VKLayerController.Instance.ShowLayer("LCommunity");
        community.OpenTabFriend(index);
    }

    // The profile; its mail notice opens the inbox (tab 2).
    public void OpenTabUserInfo(int tabIndex = 0)
    {
        LUserInfo userInfo = VKLayerController.Instance.GetLayer<LUserInfo>() ?? (LUserInfo)VKLayerController.Instance.ShowLayer("LUserInfo");
        if (tabIndex == 2) userInfo.FirstOpenTabInbox();
        else if (tabIndex == 1) userInfo.FirstOpenTabBag(0);
        else userInfo.FirstOpenTabStatistic();
    }

    public void OpenTabEvent()
    {
        OpenTab("LEvent");
    }

    public void OpenTabRank()
    {
        OpenTab("LRank");
    }

    public void OpenTabKnowledge()
    {
        OpenTab("LKnowledge");
    }

    public void OpenTabTournament()
    {
        OpenTab("LTournament");
    }

    private void OpenTab(string layerKey)
    {
        if (VKLayerController.Instance.IsCurrentLayer(layerKey)) return;
        VKLayerController.Instance.ShowLayer(layerKey);
    }
    #endregion

    #region Notify
    public void MailCheck(int mailCount)
    {
        goMailNotify.SetActive(mailCount > 0);
        txtMailCount.text = mailCount > 99 ? "99+" : mailCount.ToString();
    }

    // A mail that gives gold from a purchase marks the shop's gold pack.
    public void PurchaseCheck(DListMail dListMail)
    {
        goShopNotify.SetActive(dListMail.data.Any(a => !a.IsRead() && !string.IsNullOrEmpty(a.reward)));
    }

    // A purchase made outside the game (a Callania top-up): the user's gold is read again.
    public void CallaniaPurchaseCheck(int typePurchase)
    {
        GameWebService.SendGetGaoCallaniaRequest();
        GameWebService.SendGetUserInfoCheckRequest();
    }

    public void EventCheck()
    {
        GameWebService.SendEventListRequest();
        goEventNotify.SetActive(false);
    }

    public void LoadPuzzleInfo()
    {
        DBagItem energie = DatabaseManager.Instance.GetBagItemContain(ProductType.PUZZLE, "energie");
        txtPuzzleEnergie.text = (energie != null ? energie.GetNumber() : 0).ToString();
    }
    #endregion
}
