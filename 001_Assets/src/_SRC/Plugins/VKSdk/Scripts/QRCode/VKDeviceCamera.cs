using System;
using UnityEngine;

namespace VKSdk.QRCode
{
    // The device's camera for the QR scanner: whether there is one, and its picture while it plays.
    public class VKDeviceCamera : MonoBehaviour
    {
        public event Action<bool> onDeviceCameraPermissionFinished;

        public WebCamTexture webCamTexture;

        public bool HasDeviceCamera()
        {
            return WebCamTexture.devices.Length > 0;
        }

        // Starts the camera; the camera plays only when the player allowed it.
        public bool Play()
        {
            if (!HasDeviceCamera())
            {
                return false;
            }
            if (webCamTexture == null)
            {
                webCamTexture = new WebCamTexture(WebCamTexture.devices[0].name);
            }
            webCamTexture.Play();
            onDeviceCameraPermissionFinished?.Invoke(webCamTexture.isPlaying);
            return webCamTexture.isPlaying;
        }

        public void Stop()
        {
            if (webCamTexture != null)
            {
                webCamTexture.Stop();
            }
        }
    }
}
