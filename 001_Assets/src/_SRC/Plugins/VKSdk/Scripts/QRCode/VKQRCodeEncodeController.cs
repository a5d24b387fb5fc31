using System;
using UnityEngine;
using ZXing;
using ZXing.QrCode;

namespace VKSdk.QRCode
{
    // Draws a text as a QR code on a new texture (black modules on white).
    public class VKQRCodeEncodeController : MonoBehaviour
    {
        public int textureSize = 512;

        public event Action<Texture2D> onQREncodeFinished;

        public void Encode(string content)
        {
            ZXing.Common.BitMatrix matrix = new QRCodeWriter().encode(content, BarcodeFormat.QR_CODE, textureSize, textureSize);
            Texture2D tex = new Texture2D(matrix.Width, matrix.Height, TextureFormat.RGBA32, false);
            Color32[] pixels = new Color32[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    // a texture's first row is its bottom one
                    pixels[(matrix.Height - 1 - y) * matrix.Width + x] = matrix[x, y] ? new Color32(0, 0, 0, 255) : new Color32(255, 255, 255, 255);
                }
            }
            tex.SetPixels32(pixels);
            tex.Apply();
            onQREncodeFinished?.Invoke(tex);
        }
    }
}
