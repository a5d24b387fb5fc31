/*
 * Confirmation layer for spending one defense-arena card. When shown, it subscribes to web-service
 * responses, sets the icon, and reads the card count from the local bag. A count above zero shows
 * the OK button; otherwise the buy-more button is shown. OK sends a use-item request. Its
 * "cotheUseItem" reply stores the new count, closes the layer and calls SendResetDefenseArena.
 * Buy-more opens a package layer with LoadItem as the refresh callback. The listener added in
 * ShowLayer is removed in HideLayer, so the two must stay paired.
 */
using I2.Loc;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LDefenseArenaConfirm : VKLayer
{
    [Space(20f)]
    [Header("===========================================================")]
    public GameObject goBtBuyMore;
    public GameObject goBtOK;

    [Space(20f)]
    public Image imgIcon;
    public TMP_Text txtNumber;

    private DBagItem bagCard;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        // Paired with RemoveListener in HideLayer, so responses are only handled while the layer
        // is shown.
        VKWebServiceController.Instance.AddListener(this.OnWebServiceResponse);
        // The icon id is DEFENSE_ARENA with every occurrence of the CARD substring removed.
        this.imgIcon.sprite = AssetManager.Instance.GetOtherById(ProductBaseId.DEFENSE_ARENA.Replace(ProductBaseId.CARD, ""));
        this.LoadItem();
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
        this.LoadItem();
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
        VKWebServiceController.Instance.RemoveListener(this.OnWebServiceResponse);
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            case "cotheUseItem":
                // Hides the loading shown by BtOkClickListener, whatever the status.
                VKLayerController.Instance.HideLoading();

                if (status == VKWebServiceStatus.OK)
                {
                    var dC = JsonMapper.ToObject<DPuzzleUseItem>(data);
                    int iNumber = 0;
                    // A failed parse leaves 0 and a negative count is clamped, so "abc" and "-3"
                    // both store 0.
                    int.TryParse(dC.current_item, out iNumber);
                    if (iNumber < 0)
                    {
                        iNumber = 0;
                    }
                    DatabaseManager.Instance.ReplateUserNunberItem(ProductType.CARD, "callania.tuongky.defensearena", iNumber);
                    this.Close();

                    // Loading is shown again after Close so it covers the reset request; this
                    // layer no longer hides it.
                    VKLayerController.Instance.ShowLoading();
                    SfsChessManager.Instance.SendResetDefenseArena();
                }
                break;
        }
    }

    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        this.Close();
    }

    public void BtOkClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        VKLayerController.Instance.ShowLoading();
        // bagCard comes from LoadItem; the OK button is only active when bagCard is non-null with
        // a count above 0.
        GameWebService.SendCoTheUseItem(this.bagCard.shopid);
    }

    public void BtBuyMoreClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        var uiTactic = (LDefenseArenaPackage)VKLayerController.Instance.ShowLayer("LDefenseArenaPackage");
        // Passing LoadItem lets the package layer refresh the count and button choice here after a
        // purchase.
        uiTactic.Init(this.LoadItem);
    }

    public void LoadItem()
    {
        this.bagCard = DatabaseManager.Instance.GetBagItemContain(ProductType.CARD, "callania.tuongky.defensearena");
        if (this.bagCard != null && this.bagCard.GetNumber() > 0)
        {
            this.txtNumber.text = this.bagCard.GetNumber().ToString();
            this.goBtOK.SetActive(true);
            this.goBtBuyMore.SetActive(false);
        }
        else
        {
            this.txtNumber.text = "0";
            this.goBtOK.SetActive(false);
            this.goBtBuyMore.SetActive(true);
        }
    }
}
