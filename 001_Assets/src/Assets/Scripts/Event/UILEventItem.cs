/*
 * Shows one row of the event list. LEvent.OnFillItem calls LoadItem each time the row is recycled,
 * and LoadItem resets the row. It then either hosts the shared native ad for the "nativeAd"
 * placeholder or shows the event's name, its time or countdown, and a banner. A banner loads from
 * a local file when present and is downloaded and saved otherwise; the row owns that texture and
 * destroys it on reuse or destroy. A click branches on dItem.type to send a request or open a
 * layer, and LEvent.OnWebServiceResponse handles the replies.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VKSdk.UI;
using VKSdk;
using LitJson;

public class UILEventItem : MonoBehaviour
{
    [Space(10)]
    public Button btItem;
    [Space(10)]
    public TMP_Text txtName;
    public Text txtTime;
    public Text txtStatus;
    public VKCountDownLite eventCountdown;


    [Space(10)]
    public Image imgBackground;
    public Image imgBanner;

    [Space(10)]
    public GameObject goGiftDefault;
    public GameObject goNotify;
    public GameObject goEvent;

    public DEventItem dItem;

    Texture2D texBanner;
    /// <summary>
    /// The ad object returned by ShowNativeAds while this row held the placeholder; null otherwise,
    /// or when no ad was available.
    /// </summary>
    GameObject goAds;

    private void OnDestroy()
    {
        ClearUI();
        DestroyTexture();
    }

    public void LoadItem(DEventItem dItem, LEvent lEvent)
    {
        // Must run before LoadImage, whose null check on texBanner would otherwise find the
        // previous event's banner.
        DestroyTexture();
        this.dItem = dItem;
        gameObject.SetActive(true);
        ClearUI();
        if (!string.IsNullOrEmpty(dItem.id_even_config) && dItem.id_even_config.Equals("nativeAd"))
        {
            btItem.enabled = false;
            imgBackground.color = new Color(0, 0, 0, 0);
            goEvent.SetActive(false);
            goAds = lEvent.ShowNativeAds(transform);
        }
        else
        {
            btItem.enabled = true;
            imgBackground.color = Color.white;
            if (goAds != null)
            {
                // Parks the ad only if it is still under this row. Another row may have taken it
                // through ShowNativeAds, and moving it would pull it out of that row.
                if(goAds.transform.parent == transform)
                {
                    lEvent.HidenNativeAds();
                }
                goAds = null;
            }
            goEvent.SetActive(true);
            // Strips closing color tags and apostrophes from the shown name.
            txtName.text = dItem.even_name.Replace("</color>", "").Replace("'", "");
            if (dItem.type.Equals("7"))
            {
                // Refreshes server time so the seconds left for this type "7" event are current.
                DatabaseManager._items.UpdateServerTime();
                LoadEventCountDown(dItem.CountdownTime(DatabaseManager._items.timeServer));
            }
            else
            {
                string time = dItem.GetTime();
                if (string.IsNullOrEmpty(time))
                {
                    txtTime.text = "";
                }
                else
                {
                    string startChar = "";
                    // For example, even_name "<color=#ff0>Sale</color>" gives startChar
                    // "<color=#ff0>", so the time text takes the same color and is closed with
                    // "</color>".
                    if (dItem.even_name.StartsWith("<color"))
                    {
                        startChar = dItem.even_name.Split(new char[] { '>' })[0] + ">";
                    }
                    if (string.IsNullOrEmpty(startChar))
                    {
                        txtTime.text = VKLanguage.GetI2LanguageTranslation("TIME") + ": " + time;
                    }
                    else
                    {
                        txtTime.text = startChar + VKLanguage.GetI2LanguageTranslation("TIME") + ": " + time + "</color>";
                    }
                }                
            }
            txtStatus.text = "";
            // Resets the row to the default gift first; that state stays if the banner fails to
            // load.
            imgBanner.gameObject.SetActive(false);
            goGiftDefault.SetActive(true);
            if (!string.IsNullOrEmpty(dItem.img))
            {                
                LoadImage();
            }
        }
    }

    void LoadEventCountDown(double seconds)
    {
        // Stops any running countdown before restarting it. Zero or negative seconds hide it.
        if (eventCountdown.gameObject.activeSelf)
        {
            eventCountdown.StopCountDown();
        }
        if (seconds <= 0)
        {
            eventCountdown.gameObject.SetActive(false);
        }
        else
        {
            eventCountdown.gameObject.SetActive(true);
            eventCountdown.SetSeconds((float)seconds);
            eventCountdown.StartCountDown();
        }
    }
    public void ClearUI()
    {
        if (eventCountdown.gameObject.activeSelf)
        {
            eventCountdown.StopCountDown();
        }
        eventCountdown.gameObject.SetActive(false);

    }
    public void SetShowNotify(bool isShow)
    {
        goNotify.SetActive(isShow);
    }

    void LoadImage()
    {
        string filename = "";

        try
        {
            filename = "";
            string urlServer = "";
            bool isMultiLang = false;

            // A full URL uses its last path segment as the cache filename and downloads from the
            // URL as given. Otherwise the language code goes before the extension, so "a.png"
            // becomes "a" plus the code plus ".png". The URL then comes from the storage link, and
            // the title is cleared once the banner shows.
            if (dItem.img.Contains("://"))
            {
                string[] arrImg = dItem.img.Split(new char[] { '/' });
                filename = arrImg[arrImg.Length-1];
                urlServer = dItem.img;
            }
            else
            {
                string[] arrImg = dItem.img.Split(new char[] { '.' });
                // Only the first two dot-separated parts of the name are used.
                filename = arrImg[0] + VKLanguage.GetLanguageCodeForLink() + "." + arrImg[1];
                urlServer = ThisGameManager.GetStorageLink("eventImgs", dItem.img);
                isMultiLang = true;
            }
            if (!string.IsNullOrEmpty(filename) && FileHelper.CheckFileExists(filename))
            {
                texBanner = FileHelper.LoadTexture(filename, false);
            }

            // Reached when the cached file is missing or did not load.
            if (texBanner == null) //--- neu file ko co -> download tu server
            {
                // The callback runs later. On success the texture is saved under filename, so the
                // next load reads it from the file.
                StartCoroutine(VKCommon.DownloadImageFromURL(urlServer, (Texture2D texture2DNew) =>
                {
                    if (texture2DNew != null)
                    {
                        FileHelper.SaveTextureToFile(texture2DNew, filename);
                        imgBackground.color = new Color(0, 0, 0, 0);
                        texBanner = texture2DNew;
                        imgBanner.sprite = VKCommon.ConvertTexture2DSprite(texBanner);
                        imgBanner.gameObject.SetActive(true);
                        imgBanner.SetNativeSize();
                        goGiftDefault.SetActive(false);
                        if (isMultiLang)
                        {
                            txtName.text = "";
                        }
                    }
                }));
            }
            else
            {
                imgBackground.color = new Color(0, 0, 0, 0);
                imgBanner.sprite = VKCommon.ConvertTexture2DSprite(texBanner);
                imgBanner.gameObject.SetActive(true);
                imgBanner.SetNativeSize();
                goGiftDefault.SetActive(false);
                if(isMultiLang)
                {
                    txtName.text = "";
                }
            }
        }
        catch
        {
        }
    }
    /// <summary>
    /// Nulling texBanner keeps LoadImage's check tied to this row's current banner.
    /// </summary>
    void DestroyTexture()
    {
        if (texBanner != null)
        {
            try
            {
                Destroy(texBanner);
            }
            catch { }
            texBanner = null;
        }
    }

    public void ButtonItemClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // Any type without its own case opens dItem.link.
        switch (dItem.type)
        {
            case "1": //---event first buy
                // LEvent hides this loading view when the matching response arrives.
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendEventFirstPayCheckRequest();
                break;
            case "2"://---event daily reward
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendEventDailyRewardCheckRequest();
                break;
            case "99"://---lucky spin
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendGetSpinInfoRequest();
                break;
            case "6"://---check ve lon
                VKLayerController.Instance.ShowLayer("LEventPig");
                break;
            case "7"://---special pack
                LEventSpecialPack lsp = (LEventSpecialPack)VKLayerController.Instance.ShowLayer("LEventSpecialPack");
                lsp.Init(dItem);
                break;
            case "8"://---daily ads                
                LEventDailyAds lda = (LEventDailyAds)VKLayerController.Instance.ShowLayer("LEventDailyAds");
                lda.Init(dItem);
                break;
            case "9": //--- lucky number - vong quay may man
                VKLayerController.Instance.ShowLayer("LEventLuckyNumber");
                break;
            default:
                VKCommon.OpenLink(dItem.link);                
                break;
        }
    }
}
