/*
 * Runs the QR scanning screen: it starts live camera decoding, and it can also decode a single
 * image the user picks from the gallery. Both the live-scan event and the gallery path send their
 * text into QRCodeAccept. QRCodeAccept either runs a dynamic-link action and closes the screen, or
 * shows the text in a popup with a Continue or Try Again button. The black plane marks when the
 * live scanner is hidden, either because no camera exists or because a gallery pick is in
 * progress. The isHideReadImage flag records the second case, so that only that case restarts live
 * scanning afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.QRCode;
using VKSdk.Notify;

public class UIQRCodeScanner : MonoBehaviour
{
    public VKDeviceCamera vkDeviceCamera = null;
    public VKQRCodeDecodeController vkQRCodeDecode = null;
    public CanvasScaler uiCanvasScaler = null;
    public GameObject goWaiting = null;
    public GameObject goBlackPlane = null;
    public GameObject goScanner = null;
    public List<GameObject> goNoCameras = null;
    public GameObject goScanLine = null;
    public GameObject goTryAgain = null;
    public GameObject goContinue = null;
    [Space(20)]
    public GameObject goPopup = null;
    public Animator animPopup = null;
    public Text txtPopup = null;

    public Texture2D texQRCode = null;

    /// <summary>
    /// Set only when a gallery pick hid a visible scanner; ReStartWorkAffterHide acts only while it
    /// is true and then clears it.
    /// </summary>
    private bool isHideReadImage = false;

    /// <summary>
    /// Subscribes in Awake so both handlers are in place before Start begins decoding; OnDestroy
    /// removes the same two handlers.
    /// </summary>
    void Awake()
    {
        vkQRCodeDecode.onQRScanFinished += OnQRScanFinished;
        vkDeviceCamera.onDeviceCameraPermissionFinished += OnDeviceCameraPermissionFinished;
    }

    void Start()
    {
        StartCoroutine(IEWaitInit());
    }

    private void OnDestroy()
    {
        // Closing and destroying both pass through here, so decoding stops and the picked texture,
        // which this component owns, is freed.
        vkQRCodeDecode.StopWork();
        vkQRCodeDecode.onQRScanFinished -= OnQRScanFinished;
        vkDeviceCamera.onDeviceCameraPermissionFinished -= OnDeviceCameraPermissionFinished;
        if (texQRCode != null)
        {
            Destroy(texQRCode);
        }
    }

    IEnumerator IEWaitInit()
    {
        // Init and StartWork run only after the first frame has finished rendering.
        yield return new WaitForEndOfFrame();
        Init();
        vkQRCodeDecode.StartWork();
    }

    IEnumerator IEWaitDecodePic()
    {
        goWaiting.SetActive(true);
        yield return new WaitForEndOfFrame();

        if(texQRCode != null)
        {
            // A failed decode shows up as an empty result or as text containing the failure
            // marker; QRCodeAccept checks the same two conditions.
            string strResult = VKQRCodeDecodeController.DecodeByStaticPic(texQRCode);
            
            if (string.IsNullOrEmpty(strResult) || strResult.Contains("decode failed"))
            {
                ShowPopup("Đọc mã QR không thành công!");
            }
            else
            {
                QRCodeAccept(strResult);
            }
        }
        // Runs after QRCodeAccept, which keeps the black plane up while the result is handled, so
        // the live scanner resumes only afterwards.
        ReStartWorkAffterHide();
        goWaiting.SetActive(false);
    }

    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }

    public void BtClosePopupClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        animPopup.SetTrigger("ClosePopup");
    }

    public void BtCheckCameraAgainClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        ShowCamera();
        goWaiting.SetActive(false);
        goTryAgain.SetActive(false);
        goContinue.SetActive(false);
        vkQRCodeDecode.StartWork();
    }

    public void BtTryAgainClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Resets the decoder and brings back the scan line that ShowTryagain hid.
        vkQRCodeDecode.Reset();
        goTryAgain.SetActive(false);
        goScanLine.SetActive(true);
    }

    public void BtContinueClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        vkQRCodeDecode.Reset();
        goContinue.SetActive(false);
        goScanLine.SetActive(true);
    }

    public void BtMyQRCodeClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLayer("LQRCode");
        Close();
    }

    public void BtReadQRCodeClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Frees the previously picked image before a new pick replaces it.
        if (texQRCode != null)
            Destroy(texQRCode);

        // If the black plane is already up (for example, when there is no camera), the flag stays
        // false, so a later restart does nothing.
        if (goBlackPlane.activeSelf == false)
        {
            isHideReadImage = true;
            goBlackPlane.SetActive(true);
            vkQRCodeDecode.StopWork();
        }

        // On a failed or empty pick, the live scanner is restored before the error notice is
        // shown.
        VKGalleryController.Instance.OpenImageFromGallery("jpg;*jpeg;*png", 512, delegate (bool success, Texture2D tex) {
            if (success && tex != null)
            {
                texQRCode = tex;
                StartCoroutine(IEWaitDecodePic());
            }
            else
            {
                ReStartWorkAffterHide();
                VKNotifyController.Instance.AddNotify("50_PopupContents/SYS_OPEN_IMAGE_FAIL", VKNotifyController.TypeNotify.Error);
            }
        });
    }

    private void OnQRScanFinished(string dataText)
    {
        // Hides the scan line while the result is being handled; Continue or Try Again shows it
        // again.
        goScanLine.SetActive(false);
        QRCodeAccept(dataText);
    }

    void OnDeviceCameraPermissionFinished(bool allow)
    {
        if(allow)
        {
            ShowCamera();
        }
        else
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/SYS_SHOULD_CAMERA_PERMISSION", VKNotifyController.TypeNotify.Error);
        }
    }

    [ContextMenu("TEST WORK")]
    public void TestWork()
    {
        vkQRCodeDecode.StartWork();
    }

    public void Init()
    {
        ShowCamera();

        goWaiting.SetActive(false);
        goTryAgain.SetActive(false);
        goContinue.SetActive(false);

        uiCanvasScaler.matchWidthOrHeight = VKLayerController.Instance.canvasScale;
    }

    /// <summary>
    /// The black plane and the no-camera objects are shown exactly when the scanner is hidden, so
    /// only one of the two states is ever visible.
    /// </summary>
    private void ShowCamera()
    {
        bool hasCamera = vkDeviceCamera.HasDeviceCamera();
        goBlackPlane.SetActive(!hasCamera);
        goScanner.SetActive(hasCamera);

        goNoCameras.ForEach(delegate(GameObject a) {
            a.SetActive(!hasCamera);
        });
    }

    public void ReStartWorkAffterHide()
    {
        if (isHideReadImage)
        {
            goBlackPlane.SetActive(false);
            goScanLine.SetActive(true);
            goContinue.SetActive(false);
            goTryAgain.SetActive(false);
            vkQRCodeDecode.StartWork();
            isHideReadImage = false;
        }
    }

    /// <summary>
    /// These act only while the live scanner is visible. After a gallery decode, the plane is still
    /// up, so no button appears.
    /// </summary>
    public void ShowContinue()
    {
        if (goBlackPlane.activeSelf == false)
        {
            goContinue.SetActive(true);
            goScanLine.SetActive(false);
        }
    }

    public void ShowTryagain()
    {
        if (goBlackPlane.activeSelf == false)
        {
            goTryAgain.SetActive(true);
            goScanLine.SetActive(false);
        }
    }

    /// <summary>
    /// Destroying the object triggers OnDestroy, which stops the decoder again and releases the
    /// handlers and the texture.
    /// </summary>
    public void Close()
    {
        vkQRCodeDecode.StopWork();
        Destroy(this.gameObject);
    }

    /// <summary>
    /// A result containing the dynamic-link prefix is split on '?', and its last piece is passed on
    /// as the link parameters. For example, "X?a=1" gives "a=1". If there is no '?', or the action
    /// is NONE, the raw text is shown instead.
    /// </summary>
    void QRCodeAccept(string strResult)
    {
        if (string.IsNullOrEmpty(strResult) || strResult.Contains("decode failed"))
        {
            ShowPopup("Đọc mã QR không thành công!");
            ShowTryagain();
        }else if (strResult.Contains("https://qrlink.example"))
        {
            string[] arr = strResult.Split('?');
            AutoActionType autoAction = AutoActionType.NONE;
            if (arr.Length > 1)
            {
                autoAction = ThisGameManager.OpenActionFromDynamicLink(arr[arr.Length - 1]);
            }
            if (autoAction != AutoActionType.NONE)
            {
                VKAnalytics.TrackFirst("first_qrcode_scan");
                VKAnalytics.TrackStringParam("scan_dynamiclink", "action", autoAction.ToString().ToLower());
                Close();
            }
            else
            {
                ShowPopup("Kết quả:\n" + strResult);
                ShowContinue();
            }
        }
        else
        {
            ShowPopup("Kết quả:\n" + strResult);
            ShowContinue();
        }
    }

    /// <summary>
    /// The popup object is activated before the trigger is set, so the Animator is running when it
    /// receives "OpenPopup".
    /// </summary>
    public void ShowPopup(string content)
    {
        goPopup.SetActive(true);
        txtPopup.text = content;
        animPopup.SetTrigger("OpenPopup");
    }

}
