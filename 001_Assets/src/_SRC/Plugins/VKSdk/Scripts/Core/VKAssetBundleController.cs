using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using VKSdk.UI;

namespace VKSdk
{
    /// <summary>Loads an asset from an asset bundle: the bundle downloaded (its progress shown) and kept on the
    /// device for its version, then the asset of that name taken from it.</summary>
    public class VKAssetBundleController : MonoBehaviour
    {
        public VKAssetBundleConfig assetConfig;

        private readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        private static VKAssetBundleController instance;
        public static VKAssetBundleController Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("VKAssetBundleController");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<VKAssetBundleController>();
                }
                return instance;
            }
        }

        /// <summary>Gives the callback (assetName, the asset), or (assetName, null) when it could not be had.
        /// An unloaded bundle is let go once the asset is taken; a kept one serves later loads.</summary>
        public void LoadAsset<T>(string bundleName, string assetName, VKProgressBar progressBar, Action<string, T> callback, bool isUnload = true) where T : UnityEngine.Object
        {
            StartCoroutine(IELoadAsset(bundleName, assetName, progressBar, callback, isUnload));
        }

        private IEnumerator IELoadAsset<T>(string bundleName, string assetName, VKProgressBar progressBar, Action<string, T> callback, bool isUnload) where T : UnityEngine.Object
        {
            AssetBundle bundle;
            if (!bundles.TryGetValue(bundleName, out bundle))
            {
                if (assetConfig == null)
                {
                    callback(assetName, null);
                    yield break;
                }
                string folder = FileHelper.GetPath("bundles");
                FileHelper.CheckAndCreateDirection(folder);
                string path = folder + "/" + bundleName + "_" + assetConfig.version;
                if (!File.Exists(path))
                {
                    string url = assetConfig.link + "/" + VKGameConfig.Instance.PlatformLogin() + "/" + bundleName;
                    using (UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET))
                    {
                        request.downloadHandler = new DownloadHandlerFile(path + ".download");
                        var operation = request.SendWebRequest();
                        while (!operation.isDone)
                        {
                            if (progressBar != null) progressBar.SetProgress(request.downloadProgress * 100);
                            yield return null;
                        }
                        if (request.result != UnityWebRequest.Result.Success)
                        {
                            VKDebug.Log("VKAssetBundle " + bundleName + ": " + request.error);
                            FileHelper.DeleteFile(path + ".download");
                            callback(assetName, null);
                            yield break;
                        }
                    }
                    File.Move(path + ".download", path);
                }
                bundle = AssetBundle.LoadFromFile(path);
                if (bundle == null)
                {
                    callback(assetName, null);
                    yield break;
                }
                bundles[bundleName] = bundle;
            }
            if (progressBar != null) progressBar.SetProgress(100);

            T asset = bundle.LoadAsset<T>(assetName);
            if (isUnload)
            {
                bundle.Unload(false);
                bundles.Remove(bundleName);
            }
            callback(assetName, asset);
        }
    }
}
