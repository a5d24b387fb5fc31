using System;
using System.Collections.Generic;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace VKSdk.QRCode
{
    // Reads QR codes: from a picture, or from the camera's picture each frame while it works, until one is read.
    public class VKQRCodeDecodeController : MonoBehaviour
    {
        public const string DECODE_FAILED = "decode failed";

        public VKDeviceCamera vkDeviceCamera;

        public event Action<string> onQRScanFinished;

        private bool isWorking;
        private bool isFound;

        public static string DecodeByStaticPic(Texture2D tex)
        {
            return Decode(tex.GetPixels32(), tex.width, tex.height) ?? DECODE_FAILED;
        }

        public void StartWork()
        {
            isFound = false;
            isWorking = vkDeviceCamera.Play();
        }

        public void StopWork()
        {
            isWorking = false;
            vkDeviceCamera.Stop();
        }

        public void Reset()
        {
            isFound = false;
        }

        void Update()
        {
            if (!isWorking || isFound)
            {
                return;
            }
            WebCamTexture cam = vkDeviceCamera.webCamTexture;
            string result = Decode(cam.GetPixels32(), cam.width, cam.height);
            if (result != null)
            {
                isFound = true;
                onQRScanFinished?.Invoke(result);
            }
        }

        // The text of the QR code in these pixels (rows from the bottom, as a texture keeps them), or null.
        private static string Decode(Color32[] pixels, int width, int height)
        {
            byte[] luminances = new byte[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    luminances[y * width + x] = (byte)((c.r * 299 + c.g * 587 + c.b * 114) / 1000);
                }
            }
            LuminanceSource source = new RGBLuminanceSource(luminances, width, height, RGBLuminanceSource.BitmapFormat.Gray8);
            var hints = new Dictionary<DecodeHintType, object> { { DecodeHintType.TRY_HARDER, true } };
            Result result = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)), hints);
            return result == null ? null : result.Text;
        }
    }
}
