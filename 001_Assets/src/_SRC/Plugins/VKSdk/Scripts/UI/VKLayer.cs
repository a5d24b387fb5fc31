using UnityEngine;

namespace VKSdk.UI
{
    /// <summary>A screen or popup: a prefab loaded by its class name and stacked by VKLayerController.
    /// Its life: StartLayer once when made, ShowLayer each time it opens, EnableLayer/DisableLayer as it comes
    /// to the top or goes behind another, ReloadLayer when opened again while open or uncovered, HideLayer when it closes.</summary>
    public class VKLayer : MonoBehaviour
    {
        public enum Position { Bootom, Middle, Top }

        public Position position = Position.Bootom;
        [HideInInspector] public string layerKey;
        [HideInInspector] public bool isLayerOpenDone;

        public virtual void StartLayer() { }

        public virtual void ShowLayer()
        {
            isLayerOpenDone = false;
        }

        public virtual void ReloadLayer() { }

        public virtual void EnableLayer() { }

        public virtual void DisableLayer() { }

        public virtual void HideLayer() { }

        /// <summary>Called once the layer's opening has finished (the frame after it was shown).</summary>
        public virtual void OnLayerOpenDone()
        {
            isLayerOpenDone = true;
        }

        /// <summary>Called on the layer below when a popup above it has closed.</summary>
        public virtual void OnLayerPopupCloseDone() { }

        public virtual void ReloadCanvasScale(float screenRatio, float screenScale) { }

        public virtual void Close()
        {
            VKLayerController.Instance.HideLayer(this);
        }
    }
}
