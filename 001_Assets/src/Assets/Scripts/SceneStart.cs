/*
 * Loads the startup scene. It fetches the remote version config (falling back to a cached copy),
 * applies the game, room, clan, API and asset settings, and loads the core asset bundle and, when
 * needed, a font bundle. When all steps succeed, it loads the "MainGame" scene. The shared
 * isSuccess flag controls the flow: clearing it ends the waits early and stops the scene load,
 * leaving a popup (update, maintenance or reload) to decide what runs next. A newer server version
 * can download a zip, extract it into an "update" folder, and launch its batch script through
 * cmd.exe. If the download fails, the user can retry or continue, and continuing re-runs the load
 * with skipUpdate set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Diagnostics;
using UnityEngine.Networking;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using VKSdk.Notify;
using LitJson;

public class SceneStart : MonoBehaviour {

	public Text txtVersion;
	public string urlVersion;
	public VKProgressBar uiProgressBar;
    
	//update
	string urlUpdate = "";
    string newVersion = "";
    string maintainInfo = "";

    /// <summary>
    /// Set only when the user chooses to continue after a failed download, so that the reload skips
    /// the version prompt.
    /// </summary>
    bool skipUpdate = false;

    void Start()
	{
        // Removes any update folder left by an earlier extraction before loading starts.
        string updateFolder = FileHelper.GetPath("update") + "/";
        if(FileHelper.CheckDirectionExists(updateFolder))
        {
            FileHelper.DeleteDirection(updateFolder);
        }
        skipUpdate = false;
        StartCoroutine(LoadYourAsyncScene());
    }

	IEnumerator LoadYourAsyncScene()
	{
        yield return new WaitForEndOfFrame();
        txtVersion.text = VKGameConfig.Instance.GetVersionGame();
        VKAnalytics.Init();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // A value of 0 means first launch; it is set to 1 only after a fully successful load.
        int vkfirst = PlayerPrefs.GetInt("vkfirst_open", 0);
        bool isSuccess = false;
        string data = "";
        string jsonCache = FileHelper.LoadTextFromFile("TUONGKY_VERSION");
        using (UnityWebRequest request = UnityWebRequest.Get(urlVersion))
        {
            // Waits 10 seconds when no cached config exists and 5 seconds when one does, because
            // the cache can cover a failure.
            request.timeout = string.IsNullOrEmpty(jsonCache) ? 10 : 5;
            request.useHttpContinue = false;
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = request.downloadHandler.text;
            }
            else
            {
                data = "";
            }
            // Set whatever the request result, so the wait below passes at once; the flag is then
            // reused as the overall success marker.
            isSuccess = true;
        }
        yield return new WaitUntil(() => isSuccess);

        UnityEngine.Debug.Log("TUONGKY_VERSION " + data);
        // An empty response falls back to the cached text, and a non-empty response replaces the
        // cache.
        if (string.IsNullOrEmpty(data))
        {
            data = jsonCache;
        }
        else
        {
            FileHelper.WriteTextToFile("TUONGKY_VERSION", data);
        }
        // Any exception while parsing or applying the config lands in the catch block, which
        // offers a reload.
        try
        {
            SVersionConfig svc = JsonMapper.ToObject<SVersionConfig>(data);
            SVersionItem version =  svc.GetVersion();
            //config
            if(svc.gameConfig != null)
            {
                DatabaseManager._gameConfig = svc.gameConfig;
                if(svc.gameConfig.maxAdInters > 0)
                    VKAdsManager.Instance.maxInters = svc.gameConfig.maxAdInters;
            }
            if(svc.createRoomConfig != null)
            {
                DatabaseManager._createRoomConfig = svc.createRoomConfig;
            }
            if (svc.clanConfig != null)
            {
                DatabaseManager._clanConfig = svc.clanConfig;
            }
            //link api
            if (version != null && !string.IsNullOrEmpty(version.linkApi))
            {
                VKWebServiceController.domain = version.linkApi;
                VKAdsManager.Instance.SettingLink(version.linkApi);
            }

            //check phiên bản
            if (version != null)
            {
                if (DatabaseManager._gameConfig != null)
                {
                    DatabaseManager._gameConfig.isAds = version.isAds;
                }
               
                
                // The version strings are converted to numbers before comparing, so the server
                // version must be numerically greater than the local version to prompt.
                if (!skipUpdate && VKCommon.ConvertStringMoneyToNumber(version.version) > VKCommon.ConvertStringMoneyToNumber(VKGameConfig.Instance.VersionGame()))
                {
                    newVersion = version.version;
                    urlUpdate = version.link;
                    LPopup.OpenPopup("NEW_VERSION",
                        string.Format(VKLanguage.GetI2LanguageTranslation("50_PopupContents/SYS_NEW_VERSION"),
                            VKCommon.FillColorString("\"" + newVersion + "\"", VKCommon.HEX_GREEN)), "UPDATE", "",
                        isOk => { 
                            StartCoroutine(IEDownloadFile());
                        }, false);
                    // Clearing the flag ends the later wait at once and skips the scene load. The
                    // asset request below is still issued, however.
                    isSuccess = false;
                } else if(!string.IsNullOrEmpty(version.maintain))
                {
                    maintainInfo = version.maintain;
                    LPopup.OpenPopup("MAINTENANCE", maintainInfo, OpenMaintainLink, false);
                    isSuccess = false;
                }
            }
            //common config
            uiProgressBar.SetProgress(0);

            // With no asset config, the load fails and the reload popup is shown.
            if (svc.assetConfig != null)
            {
                VKAssetBundleController.Instance.assetConfig = svc.assetConfig;
                VKAssetBundleController.Instance.LoadAsset<GameObject>("assetgame", "AssetManager", uiProgressBar, 
                    delegate (string key, GameObject prefab)
                    {
                        if (prefab != null)
                        {
                            Instantiate(prefab);
                        }
                        else
                        {
                            isSuccess = false;
                            OpenReloadAsset();
                        }
                    });
            }
            else
            {
                isSuccess = false;
                OpenReloadAsset();
            }
        }
        catch
        {
            //Error
            isSuccess = false;
            OpenReloadAsset();
        }

        // Waits until an AssetManager instance exists or until a failure has cleared the flag.
        yield return new WaitUntil(() => (AssetManager.Instance != null || !isSuccess));

        //load xong AssetManager
        if (isSuccess)
        {
            // On a first launch in a language other than Vietnamese, the language layer is shown,
            // and loading waits until it is destroyed or deactivated.
            if(vkfirst == 0 && !VKLanguage.IsLanguageVietnamese())
            {
                LLanguage lLang = (LLanguage)VKLayerController.Instance.ShowLayer("LLanguage");
                lLang.Init(delegate() {
                    lLang.Close();
                });
                yield return new WaitUntil(()=> lLang == null || !lLang.gameObject.activeSelf);
            }
            // Chinese needs an extra font bundle; fontDone ends the wait whether or not the bundle
            // loaded.
            if (VKLanguage.IsLanguageChinese())
            {
                uiProgressBar.SetProgress(0);
                bool fontDone = false;
                VKAssetBundleController.Instance.LoadAsset<AssetFont>("assetfont", "AssetFont", uiProgressBar,
                    delegate (string key, AssetFont assfont)
                    {
                        fontDone = true;
                        if (assfont != null)
                        {
                            AssetManager.Instance.SetAssetFont(assfont);
                        }
                        else
                        {
                            isSuccess = false;
                            OpenReloadAsset();
                        }
                    });
                yield return new WaitUntil(() => fontDone);
            }
        }
        if (isSuccess)
        {
            uiProgressBar.SetProgress(100);
            if (vkfirst == 0)
            {
                PlayerPrefs.SetInt("vkfirst_open", 1);
            }
            // Yields each frame until the scene finishes loading.
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("MainGame");
            while (!asyncLoad.isDone)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// A reload re-runs the whole startup coroutine from the start, including the config fetch.
    /// </summary>
    public void OpenReloadAsset()
    {
        LPopup.OpenPopup("ERROR", "50_PopupContents/DA_ERROR", "RELOAD", "",
            isOK =>
            {
                StartCoroutine(LoadYourAsyncScene());
            }, false);
    }

    /// <summary>
    /// Opens the update page, then reopens the same popup with itself as the callback, so the popup
    /// stays up after every press.
    /// </summary>
    public void OpenUpdateLink(bool isOK)
    {
        Application.OpenURL(urlUpdate);
        LPopup.OpenPopup("NEW_VERSION",
                        string.Format(VKLanguage.GetI2LanguageTranslation("50_PopupContents/SYS_NEW_VERSION"),
                            VKCommon.FillColorString("\"" + newVersion + "\"", VKCommon.HEX_GREEN)), OpenUpdateLink, false);
    }

    /// <summary>
    /// Works the same way as OpenUpdateLink: the maintenance popup reappears after each press.
    /// </summary>
    public void OpenMaintainLink(bool isOK)
    {
        Application.OpenURL(DatabaseManager._gameConfig.linkFanpage);
        LPopup.OpenPopup("MAINTENANCE", maintainInfo, OpenMaintainLink, false);
    }
    
    IEnumerator IEDownloadFile()
    {
        // With urlUpdate "U", newVersion "V" and platform "P", the address becomes "U/V/P.zip".
        string link = urlUpdate + "/" + newVersion + "/" + VKGameConfig.Instance.PlatformLogin()+".zip";
        UnityEngine.Debug.Log("link: "+link);
        uiProgressBar.gameObject.SetActive(true);
        uiProgressBar.SetProgress(0);
        using (UnityWebRequest uwr = new UnityWebRequest(link, UnityWebRequest.kHttpVerbGET))
        {
            //begin download
            string savePath = FileHelper.GetPath("tuongky.zip");
            UnityEngine.Debug.Log("savePath: " + savePath);
            uwr.downloadHandler = new DownloadHandlerFile(savePath);
            var operation = uwr.SendWebRequest();

            while (!operation.isDone)
            {
                // downloadProgress runs from 0 to 1, so it is scaled to the 0–100 range that the
                // progress bar uses.
                uiProgressBar.SetProgress(uwr.downloadProgress * 100);
                yield return new WaitForEndOfFrame();
            }
            if(uwr.result != UnityWebRequest.Result.Success)
            {
                OpenUpdatePopupFail();
            }
            else
            {
                try
                {
                    string updatePath = FileHelper.GetPath("update") + "/";
                    updatePath = updatePath.Replace("\\", "/");
                    UnityEngine.Debug.Log("updatePath: " + updatePath);
                    FileHelper.CheckAndCreateDirection(updatePath);
                    // Extracts the saved zip into the update folder, then deletes the zip.
                    ZipFile.UnZip(updatePath, FileHelper.LoadBinaryFromFile("tuongky.zip"));
                    FileHelper.DeleteFile(savePath);
                    string buildPath = updatePath + "builds/";
                    // Takes the parent folder of Application.dataPath with a trailing slash; for
                    // example, "/G/Game_Data" becomes "/G/".
                    string gamePath = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf('/')) + "/";
                    // /K keeps the console open after the script runs. The script path, the build
                    // folder and the game folder are each passed in quotes.
                    string arguments = string.Format("/K \"{0}\"", "\"" + updatePath + "update.bat\" \"" + buildPath + "\" \"" + gamePath + "\"");
                    UnityEngine.Debug.Log("buildPath: "+ buildPath);
                    UnityEngine.Debug.Log("gamePath: " + gamePath);
                    UnityEngine.Debug.Log("arguments: " + arguments);
                    Process.Start(new ProcessStartInfo("cmd.exe")
                    {
                        WindowStyle = ProcessWindowStyle.Normal,
                        Arguments = arguments,
                        Verb = "runas"
                    });

                }
                catch (System.Exception ex)
                {
                    UnityEngine.Debug.Log(ex.Message);
                    OpenUpdatePopupFail();
                }
            }
        }
    }

    /// <summary>
    /// UPDATE retries the download. NEXT sets skipUpdate and restarts loading, so the current
    /// version is used.
    /// </summary>
    void OpenUpdatePopupFail()
    {
        LPopup.OpenPopup("ERROR", "Tải bản cài đặt bị lỗi! Xin vui lòng thử lại hoặc tiếp tục với bản cũ", "UPDATE", "NEXT", (isOk) =>
        {
            if (isOk)
            {
                StartCoroutine(IEDownloadFile());
            }
            else
            {
                skipUpdate = true;
                uiProgressBar.gameObject.SetActive(false);
                StartCoroutine(LoadYourAsyncScene());
            }
        }, false);
    }
}
