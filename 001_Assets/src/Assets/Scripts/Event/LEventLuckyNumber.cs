/*
 * Runs a lucky-number event panel with two tabs: one to generate and buy a number for the coming
 * session, and one to browse each day's prizes, results and the player's picks. Showing the layer
 * subscribes to web-service replies and asks for the day history. The "historyNumber" reply fills
 * _data, labels the day tabs and opens the number tab. "createNumber" stores and shows a generated
 * number, and "payNumber", after a confirmed purchase, updates gold and records that number on the
 * current turn. ShowTabNumber sets currentDay and currentTurn through GetCurrentTurn, and
 * LoadDayHistory compares each day against them.
 */
using System;
using System.Collections.Generic;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LEventLuckyNumber : VKLayer
{
  [Space(20f)]
  [Header("===========================================================")]
  public VKButtonSlide vkTabs;
  public GameObject goNumberContent;
  public GameObject goHistoryContent;
  [Space(20f)]
  [Header("NUMBER CONTENT")]
  public TMP_Text[] txtNumbers;
  public Text txtGold;
  public TMP_Text txtPhien;
  public TMP_Text txtFirstNumber;
  public TMP_Text txtLastNumber;
  public GameObject goCreate;
  public GameObject goMyNumber;
  [Space(20f)]
  [Header("HISTORY CONTENT")]
  public Image[] imgBgDays;
  public TMP_Text[] txtDays;
  public TMP_Text[] txtTurns;
  public TMP_Text[] txtRewards;
  public TMP_Text[] txtWinNumbers;
  public TMP_Text[] txtMyNumbers;
  [Space(10f)]
  public Color[] cDays;
  public Color[] cBgDays;
  /// <summary>
  /// Index 0 is the idle dash style, 1 a published result, 2 the current or today's turn, and 3 a
  /// pick that matches the result.
  /// </summary>
  public Color[] cNumbers;
  [Space(10f)]
  public string hexSub1;
  public string hexSub2;
  /// <summary>
  /// Holds the last number returned by "createNumber"; BtAcceptClickListener pays with it and the
  /// "payNumber" reply copies it onto the current turn.
  /// </summary>
  private string number;
  private List<DEventLuckyNumberItem> _data;
  private string strTurn1;
  private string strTurn2;
  private SLuckyNumberConfig config;
  private DEventLuckyNumberTurn currentTurn;
  private DEventLuckyNumberItem currentDay;
  /// <summary>
  /// Tab 0 is the newest day, because LoadFirst writes the day labels in reverse list order.
  /// </summary>
  private int currentTabDay;

  public override void StartLayer()
  {
    base.StartLayer();
  }

  public override void ShowLayer()
  {
    base.ShowLayer();
    // Pairs with the RemoveListener in HideLayer, so replies only reach this panel while it is
    // shown.
    VKWebServiceController.Instance.AddListener(new UnityAction<string, int, string, string>(this.OnWebServiceResponse));
    this.Init();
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
    VKWebServiceController.Instance.RemoveListener(new UnityAction<string, int, string, string>(this.OnWebServiceResponse));
  }

  public void BtCloseClickListener()
  {
    VKAudioController.Instance.PlaySound("buttonclick_1", false);
    this.Close();
  }

  public void BtCreateClickListener()
  {
    VKAudioController.Instance.PlaySound("buttonclick_1", false);
    VKLayerController.Instance.ShowLoading();
    // The loading overlay stays up until the "createNumber" reply hides it, whatever its status.
    GameWebService.SendGetEventLuckyNumberCreate();
  }

  public void BtAcceptClickListener()
  {
    VKAudioController.Instance.PlaySound("buttonclick_1", false);
    // Nothing has been generated yet, so there is nothing to pay for.
    if (string.IsNullOrEmpty(this.number))
    {
      LPopup.OpenPopup("NOTIFICATION", "0_Event/LN_NUMBER_NONE", true);
    }
    else
    {
      string text = string.Format(VKLanguage.GetI2LanguageTranslation("0_Event/LN_CONFIRM"), this.number);
      // Payment goes out only when the player confirms; a cancel leaves number in place for a
      // later attempt.
      LPopup.OpenPopup("NOTIFICATION", text, isOk =>
      {
        if (!isOk)
          return;

        VKLayerController.Instance.ShowLoading();
        GameWebService.SendEventLuckyNumberPay(this.number);
      }, true);
    }
  }

  public void BtDayClickListener(int index)
  {
    // Clicking the tab that is already selected is ignored, with no sound and no redraw.
    if (this.currentTabDay == index)
      return;
    VKAudioController.Instance.PlaySound("buttonclick_1", false);
    this.currentTabDay = index;
    this.LoadDayHistory();
  }

  public void OnTabChange()
  {
    VKAudioController.Instance.PlaySound("tabclick_1", false);
    switch (this.vkTabs.currentIndex)
    {
      case 0:
        this.ShowTabNumber();
        break;
      case 1:
        this.ShowTabHistory();
        break;
    }
  }

  public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
  {
    VKWebServiceStatus status = (VKWebServiceStatus) wstatus;
    // Each branch handles one request code; codes not listed return without touching the loading
    // overlay, and a non-OK status hides the overlay and leaves all state unchanged.
    if (code != "historyNumber")
    {
      if (code == "createNumber")
      {
        VKLayerController.Instance.HideLoading();
        if (status != VKWebServiceStatus.OK)
          return;
        this.number = data;
        this.ShowSoChon(data);
      }
      else
      {
        if (code != "payNumber")
          return;
        VKLayerController.Instance.HideLoading();
        if (status != VKWebServiceStatus.OK)
          return;
        DPaymentDone dpaymentDone = JsonMapper.ToObject<DPaymentDone>(data);
        long result;
        // A money value that fails to parse leaves result at 0, so gold is not updated.
        long.TryParse(dpaymentDone.money, out result);
        if (result > 0L)
          DatabaseManager.Instance.UpdateUserGold(result, false);
        this.currentTurn.sochon.my_number = this.number;
        // The number is split into its first two characters and everything from index 4 on; for
        // "123456" that gives "12" and "56".
        this.currentTurn.sochon.my_first = this.number.Substring(0, 2);
        this.currentTurn.sochon.my_last = this.number.Substring(4);
        this.ShowTabNumber();
      }
    }
    else
    {
      VKLayerController.Instance.HideLoading();
      if (status != VKWebServiceStatus.OK)
        return;
      this._data = JsonMapper.ToObject<List<DEventLuckyNumberItem>>(data);
      // LoadFirst runs before ShowTabNumber so the day labels exist when the panel first appears.
      this.LoadFirst();
      this.ShowTabNumber();
    }
  }

  public void Init()
  {
    this.currentTabDay = 0;
    this.vkTabs.Init(0);
    this.config = DatabaseManager._gameConfig.luckyNumberConfig;
    // Pads the configured hour to two digits: turn1 = 9 becomes "09:00", turn2 = 20 stays "20:00".
    this.strTurn1 = (this.config.turn1 < 10 ? "0" : "") + this.config.turn1.ToString() + ":00";
    this.strTurn2 = (this.config.turn2 < 10 ? "0" : "") + this.config.turn2.ToString() + ":00";
    VKLayerController.Instance.ShowLoading();
    // The reply arrives as "historyNumber" in OnWebServiceResponse, which draws the panel.
    GameWebService.SendGetEventLuckyNumberHistory();
  }

  private void LoadFirst()
  {
    this.txtGold.text = VKCommon.ConvertStringMoney(this.config.price, ",");
    this.txtTurns[0].text = this.strTurn1;
    this.txtTurns[1].text = this.strTurn2;
    int index = 0;
    // Walks _data from its last item to its first, so txtDays[0] gets the newest day; txtDays
    // needs at least as many labels as _data has items.
    for (int itemIndex = this._data.Count - 1; itemIndex >= 0; --itemIndex)
    {
      DateTime exact = DateTime.ParseExact(this._data[itemIndex].day, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
      this.txtDays[index].text = exact.ToString("dd/MM", System.Globalization.CultureInfo.InvariantCulture);
      ++index;
    }
  }

  private void ShowTabNumber()
  {
    this.goNumberContent.SetActive(true);
    this.goHistoryContent.SetActive(false);
    // Has to come first, because it also sets currentDay, which the session line below reads.
    this.currentTurn = this.GetCurrentTurn();
    DateTime exact = DateTime.ParseExact(this.currentDay.day, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
    string str = string.Format(VKLanguage.GetI2LanguageTranslation("0_Event/LN_SESSION_NEXT"), this.currentTurn.time, exact.ToString("dd/MM", System.Globalization.CultureInfo.InvariantCulture));
    this.txtPhien.text = str;
    // An empty pick shows dashes and the create button; otherwise the stored number and its two
    // parts are shown.
    if (string.IsNullOrEmpty(this.currentTurn.sochon.my_number))
    {
      foreach (TMP_Text txtNumber in this.txtNumbers)
        txtNumber.text = "-";
      this.goCreate.SetActive(true);
      this.goMyNumber.SetActive(false);
    }
    else
    {
      this.goCreate.SetActive(false);
      this.goMyNumber.SetActive(true);
      this.ShowSoChon(this.currentTurn.sochon.my_number);
      this.txtFirstNumber.text = this.currentTurn.sochon.my_first;
      this.txtLastNumber.text = this.currentTurn.sochon.my_last;
    }
  }

  private void ShowSoChon(string sochon)
  {
    char[] chArray = sochon.ToCharArray();
    // Assigns one character per label; any characters beyond txtNumbers.Length are not shown.
    for (int index = 0; index < this.txtNumbers.Length; ++index)
      this.txtNumbers[index].text = chArray[index].ToString();
  }

  public void ShowTabHistory()
  {
    this.goNumberContent.SetActive(false);
    this.goHistoryContent.SetActive(true);
    this.LoadDayHistory();
  }

  public void LoadDayHistory()
  {
    // Reverses the tab index: tab 0 reads _data[6] and tab 6 reads _data[0], which matches
    // LoadFirst's order when the list holds seven days.
    DEventLuckyNumberItem eventLuckyNumberItem = this._data[Math.Abs(this.currentTabDay - 6)];

    // Resets every day tab to the unselected colours before highlighting the chosen one.
    for (int index = 0; index < this.txtDays.Length; ++index)
    {
      this.txtDays[index].color = this.cDays[1];
      this.imgBgDays[index].color = this.cBgDays[1];
    }

    this.txtDays[this.currentTabDay].color = this.cDays[0];
    this.imgBgDays[this.currentTabDay].color = this.cBgDays[0];

    this.txtRewards[0].text = VKCommon.ConvertStringMoney(eventLuckyNumberItem.turn1.giaithuong.dacbiet);
    this.txtRewards[1].text = VKCommon.ConvertStringMoney(eventLuckyNumberItem.turn1.giaithuong.sodau);
    this.txtRewards[2].text = VKCommon.ConvertStringMoney(eventLuckyNumberItem.turn1.giaithuong.socuoi);
    this.txtRewards[3].text = VKCommon.ConvertStringMoney(eventLuckyNumberItem.turn2.giaithuong.dacbiet);
    this.txtRewards[4].text = VKCommon.ConvertStringMoney(eventLuckyNumberItem.turn2.giaithuong.sodau);
    this.txtRewards[5].text = VKCommon.ConvertStringMoney(eventLuckyNumberItem.turn2.giaithuong.socuoi);

    // Pads the partial results: the first-part line adds the mask after sodau, and the last-part
    // line puts it before socuoi.
    string mask = this.hexSub1 + "----";

    string waitResult = VKLanguage.GetI2LanguageTranslation("0_Event/LN_WAIT_RESULT");

    string buyNow = VKLanguage.GetI2LanguageTranslation("0_Event/LN_BUY_NOW");
    string nextStart = VKLanguage.GetI2LanguageTranslation("0_Event/LN_NEXT_START");
    // These are reference comparisons; they work because currentDay and currentTurn are taken from
    // the same _data objects.
    bool isToday = eventLuckyNumberItem == this.currentDay;

    bool isTurn1Now = eventLuckyNumberItem.turn1 == this.currentTurn;

    // A missing result shows the wait message on the turn that is coming up and dashes on any
    // other turn.
    if (string.IsNullOrEmpty(eventLuckyNumberItem.turn1.ketqua.number))
    {
      this.txtWinNumbers[0].text = isTurn1Now ? waitResult : "------";
      this.txtWinNumbers[1].text = isTurn1Now ? waitResult : "------";
      this.txtWinNumbers[2].text = isTurn1Now ? waitResult : "------";
      this.txtWinNumbers[0].color = this.cNumbers[isTurn1Now ? 2 : 0];
      this.txtWinNumbers[1].color = this.cNumbers[isTurn1Now ? 2 : 0];
      this.txtWinNumbers[2].color = this.cNumbers[isTurn1Now ? 2 : 0];
    }
    else
    {
      this.txtWinNumbers[0].text = eventLuckyNumberItem.turn1.ketqua.number;
      this.txtWinNumbers[1].text = this.hexSub2 + eventLuckyNumberItem.turn1.ketqua.sodau + mask;
      this.txtWinNumbers[2].text = mask + this.hexSub2 + eventLuckyNumberItem.turn1.ketqua.socuoi;
      this.txtWinNumbers[0].color = this.cNumbers[1];
      this.txtWinNumbers[1].color = this.cNumbers[1];
      this.txtWinNumbers[2].color = this.cNumbers[1];
    }

    if (string.IsNullOrEmpty(eventLuckyNumberItem.turn1.sochon.my_number))
    {
      // Turn 1 with no pick offers the buy prompt only while it is the current turn; on other
      // turns it shows dashes, but today still gets colour 2.
      this.txtMyNumbers[0].text = isTurn1Now ? buyNow : "------";
      this.txtMyNumbers[1].text = isTurn1Now ? buyNow : "--";
      this.txtMyNumbers[2].text = isTurn1Now ? buyNow : "--";
      this.txtMyNumbers[0].color = this.cNumbers[isTurn1Now || isToday ? 2 : 0];
      this.txtMyNumbers[1].color = this.cNumbers[isTurn1Now || isToday ? 2 : 0];
      this.txtMyNumbers[2].color = this.cNumbers[isTurn1Now || isToday ? 2 : 0];
    }
    else
    {
      this.txtMyNumbers[0].text = eventLuckyNumberItem.turn1.sochon.my_number;
      this.txtMyNumbers[1].text = eventLuckyNumberItem.turn1.sochon.my_first;
      this.txtMyNumbers[2].text = eventLuckyNumberItem.turn1.sochon.my_last;
      // Each part is compared on its own, so a pick can match only its first or last part and get
      // colour 3 on just that line.
      this.txtMyNumbers[0].color = this.cNumbers[eventLuckyNumberItem.turn1.sochon.my_number.Equals(eventLuckyNumberItem.turn1.ketqua.number) ? 3 : 0];
      this.txtMyNumbers[1].color = this.cNumbers[eventLuckyNumberItem.turn1.sochon.my_first.Equals(eventLuckyNumberItem.turn1.ketqua.sodau) ? 3 : 0];
      this.txtMyNumbers[2].color = this.cNumbers[eventLuckyNumberItem.turn1.sochon.my_last.Equals(eventLuckyNumberItem.turn1.ketqua.socuoi) ? 3 : 0];
    }
    bool isTurn2Now = eventLuckyNumberItem.turn2 == this.currentTurn;
    
    if (string.IsNullOrEmpty(eventLuckyNumberItem.turn2.ketqua.number))
    {
      this.txtWinNumbers[3].text = isTurn2Now ? waitResult : "------";
      this.txtWinNumbers[4].text = isTurn2Now ? waitResult : "------";
      this.txtWinNumbers[5].text = isTurn2Now ? waitResult : "------";
      this.txtWinNumbers[3].color = this.cNumbers[isTurn2Now ? 2 : 0];
      this.txtWinNumbers[4].color = this.cNumbers[isTurn2Now ? 2 : 0];
      this.txtWinNumbers[5].color = this.cNumbers[isTurn2Now ? 2 : 0];
    }
    else
    {
      this.txtWinNumbers[3].text = eventLuckyNumberItem.turn2.ketqua.number;
      this.txtWinNumbers[4].text = this.hexSub2 + eventLuckyNumberItem.turn2.ketqua.sodau + mask;
      this.txtWinNumbers[5].text = mask + this.hexSub2 + eventLuckyNumberItem.turn2.ketqua.socuoi;
      this.txtWinNumbers[3].color = this.cNumbers[1];
      this.txtWinNumbers[4].color = this.cNumbers[1];
      this.txtWinNumbers[5].color = this.cNumbers[1];
    }

    if (string.IsNullOrEmpty(eventLuckyNumberItem.turn2.sochon.my_number))
    {
      // Unlike turn 1, an unbought turn 2 on today's date shows the next-start message when it is
      // not the current turn.
      this.txtMyNumbers[3].text = isTurn2Now ? buyNow : isToday ? nextStart : "------";
      this.txtMyNumbers[4].text = isTurn2Now ? buyNow : isToday ? nextStart : "--";
      this.txtMyNumbers[5].text = isTurn2Now ? buyNow : isToday ? nextStart : "--";
      this.txtMyNumbers[3].color = this.cNumbers[isTurn2Now || isToday ? 2 : 0];
      this.txtMyNumbers[4].color = this.cNumbers[isTurn2Now || isToday ? 2 : 0];
      this.txtMyNumbers[5].color = this.cNumbers[isTurn2Now || isToday ? 2 : 0];
    }
    else
    {
      this.txtMyNumbers[3].text = eventLuckyNumberItem.turn2.sochon.my_number;
      this.txtMyNumbers[4].text = eventLuckyNumberItem.turn2.sochon.my_first;
      this.txtMyNumbers[5].text = eventLuckyNumberItem.turn2.sochon.my_last;
      this.txtMyNumbers[3].color = this.cNumbers[eventLuckyNumberItem.turn2.sochon.my_number.Equals(eventLuckyNumberItem.turn2.ketqua.number) ? 3 : 0];
      this.txtMyNumbers[4].color = this.cNumbers[eventLuckyNumberItem.turn2.sochon.my_first.Equals(eventLuckyNumberItem.turn2.ketqua.sodau) ? 3 : 0];
      this.txtMyNumbers[5].color = this.cNumbers[eventLuckyNumberItem.turn2.sochon.my_last.Equals(eventLuckyNumberItem.turn2.ketqua.socuoi) ? 3 : 0];
    }
  }

  /// <summary>
  /// Treats the last item in _data as today, stamps both turns with their formatted hours, and
  /// returns the turn a purchase applies to.
  /// </summary>
  public DEventLuckyNumberTurn GetCurrentTurn()
  {
    DEventLuckyNumberItem eventLuckyNumberItem = this._data[this._data.Count - 1];
    this.currentDay = eventLuckyNumberItem;
    this.currentDay.turn1.time = this.strTurn1;
    this.currentDay.turn2.time = this.strTurn2;
    // With no server time available, the choice rests on results: turn 1 while it has no result,
    // turn 2 once it has one.
    if (DatabaseManager._items == null)
    {
      if (string.IsNullOrEmpty(eventLuckyNumberItem.turn1.ketqua.number))
        return eventLuckyNumberItem.turn1;
      return eventLuckyNumberItem.turn2;
    }
    DatabaseManager._items.UpdateServerTime();
    DateTime timeServer = DatabaseManager._items.timeServer;
    // With turn1 = 9 and turn2 = 20, server hours 0–8 and 20–23 return turn 1, and hours 9–19
    // return turn 2.
    if (timeServer.Hour < this.config.turn1 || timeServer.Hour >= this.config.turn2)
      return eventLuckyNumberItem.turn1;
    return eventLuckyNumberItem.turn2;
  }
}
