using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VKSdk.UI
{
    /// <summary>The screens: a layer is a prefab loaded by its class name, shown on top of the others, closed
    /// back to the one below. Also the loading cover shown while a request is on its way.</summary>
    public class VKLayerController : MonoBehaviour
    {
        public const float LOADING_TIMEOUT = 20f;

        public List<VKLayer> layers = new List<VKLayer>();
        public GameObject goLoading;

        private Coroutine loadingTimeout;

        private static VKLayerController instance;
        public static VKLayerController Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("VKLayerController");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<VKLayerController>();
                    instance.goLoading = new GameObject("Loading");
                    instance.goLoading.transform.SetParent(go.transform, false);
                    instance.goLoading.SetActive(false);
                }
                return instance;
            }
        }

        public float screenRatio
        {
            get { return (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height); }
        }

        /// <summary>The canvas scaler's match: by height on wide screens, by width on narrow ones.</summary>
        public float canvasScale
        {
            get { return screenRatio >= 16f / 9f ? 1f : 0f; }
        }

        public bool IsIpad()
        {
            return screenRatio < 1.5f;
        }

        public Vector3 GetMousePoint()
        {
            return Camera.main != null ? Camera.main.ScreenToWorldPoint(Input.mousePosition) : Input.mousePosition;
        }

        #region Layers
        public VKLayer ShowLayer(string key)
        {
            VKLayer layer = GetLayer(key);
            if (layer != null)
            {
                VKLayer top = layers.Last();
                if (top != layer)
                {
                    top.DisableLayer();
                    layers.Remove(layer);
                    layers.Add(layer);
                    layer.transform.SetAsLastSibling();
                    layer.EnableLayer();
                }
                layer.ReloadLayer();
                return layer;
            }

            GameObject prefab = Resources.Load<GameObject>("Layers/" + key);
            if (prefab == null || prefab.GetComponent<VKLayer>() == null)
            {
                Debug.LogError("VKLayerController: no layer " + key);
                return null;
            }
            if (layers.Count > 0)
            {
                layers.Last().DisableLayer();
            }
            GameObject go = Instantiate(prefab, transform);
            go.name = key;
            layer = go.GetComponent<VKLayer>();
            layer.layerKey = key;
            layers.Add(layer);
            goLoading.transform.SetAsLastSibling();

            layer.ReloadCanvasScale(screenRatio, canvasScale);
            layer.StartLayer();
            layer.ShowLayer();
            layer.EnableLayer();
            StartCoroutine(WaitLayerOpenDone(layer));
            return layer;
        }

        private IEnumerator WaitLayerOpenDone(VKLayer layer)
        {
            yield return null;
            if (layer != null && layers.Contains(layer))
            {
                layer.OnLayerOpenDone();
            }
        }

        /// <summary>Closes the layer (VKLayer.Close comes here): a popup's close is done, it hides and is destroyed, the one below comes back.</summary>
        public void HideLayer(VKLayer layer)
        {
            if (layer == null || !layers.Contains(layer)) return;
            bool wasTop = layers.Last() == layer;
            layers.Remove(layer);
            if (layer.position != VKLayer.Position.Bootom)
            {
                layer.OnLayerPopupCloseDone();
            }
            layer.DisableLayer();
            layer.HideLayer();
            Destroy(layer.gameObject);
            layer.gameObject.SetActive(false);

            if (wasTop && layers.Count > 0)
            {
                layers.Last().EnableLayer();
                layers.Last().ReloadLayer();
            }
        }

        public void HideAllLayer()
        {
            while (layers.Count > 0)
            {
                HideLayer(layers.Last());
            }
        }

        /// <summary>Closes the game's play layers (LGamePlay, LGameAI, LGameLesson, LGameReplay, …) left behind.</summary>
        public void RemoveLayerGame()
        {
            foreach (VKLayer layer in layers.Where(a => a.layerKey.StartsWith("LGame")).ToList())
            {
                HideLayer(layer);
            }
        }

        public VKLayer GetLayer(string key)
        {
            return layers.LastOrDefault(a => a != null && a.layerKey == key);
        }

        public T GetLayer<T>() where T : VKLayer
        {
            return layers.OfType<T>().LastOrDefault();
        }

        public bool IsLayerExisted(string key)
        {
            return GetLayer(key) != null;
        }

        public bool IsLayerExisted<T>() where T : VKLayer
        {
            return GetLayer<T>() != null;
        }

        public bool IsCurrentLayer(string key)
        {
            return layers.Count > 0 && layers.Last().layerKey == key;
        }

        public VKLayer GetCurrentLayer(VKLayer.Position position)
        {
            return layers.LastOrDefault(a => a.position == position);
        }
        #endregion

        #region Loading
        public void ShowLoading(Action onTimeout = null)
        {
            goLoading.SetActive(true);
            if (loadingTimeout != null) StopCoroutine(loadingTimeout);
            loadingTimeout = StartCoroutine(WaitLoadingTimeout(onTimeout));
        }

        public void HideLoading()
        {
            if (loadingTimeout != null) StopCoroutine(loadingTimeout);
            loadingTimeout = null;
            goLoading.SetActive(false);
        }

        private IEnumerator WaitLoadingTimeout(Action onTimeout)
        {
            yield return new WaitForSeconds(LOADING_TIMEOUT);
            loadingTimeout = null;
            goLoading.SetActive(false);
            if (onTimeout != null) onTimeout();
        }
        #endregion
    }
}
