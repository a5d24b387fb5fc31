using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace VKSdk.UI
{
    /// <summary>Banners side by side, one shown at a time: it slides on by itself every timeAutoSlide seconds, a swipe
    /// (vkHandAction) moves it, a tap keeps the banner in indexClick and calls onClick; each move calls onSlide.</summary>
    public class VKBannerSlide : MonoBehaviour
    {
        public GameObject itemPrefab;
        public RectTransform content;
        public VKHandAction vkHandAction;
        public float timeAutoSlide = 5f;
        public UnityEvent onClick = new UnityEvent();
        public UnityEvent onSlide = new UnityEvent();

        public int indexCurrent;
        public int indexClick;

        readonly List<GameObject> items = new List<GameObject>();
        bool isAutoSlide;
        float timeNext;

        void Awake() { vkHandAction.onHandAction.AddListener(OnHandAction); }

        /// <summary>One banner for each image link, the first one shown.</summary>
        public void Init(List<string> urls)
        {
            foreach (GameObject item in items) Destroy(item);
            items.Clear();
            foreach (string url in urls)
            {
                GameObject item = Instantiate(itemPrefab, content);
                item.name = url;
                item.transform.localPosition = new Vector3(items.Count * Width(), 0f, 0f);
                items.Add(item);
            }
            MoveTo(0);
        }

        public void StartAutoSlide(bool fromFirst)
        {
            if (fromFirst) MoveTo(0);
            isAutoSlide = true;
            timeNext = Time.time + timeAutoSlide;
        }

        public void StopAutoSlide() { isAutoSlide = false; }

        void Update()
        {
            if (isAutoSlide && items.Count > 1 && Time.time >= timeNext) MoveTo(indexCurrent + 1);
        }

        void OnHandAction()
        {
            switch (vkHandAction.handAction)
            {
                case VKHandAction.HandAction.Click:
                    indexClick = indexCurrent;
                    onClick.Invoke();
                    break;
                case VKHandAction.HandAction.Back:
                    MoveTo(indexCurrent + 1);
                    break;
                case VKHandAction.HandAction.Next:
                    MoveTo(indexCurrent - 1);
                    break;
            }
        }

        float Width() { return ((RectTransform)transform).sizeDelta.x; }

        void MoveTo(int index)
        {
            indexCurrent = items.Count == 0 ? 0 : (index % items.Count + items.Count) % items.Count;
            timeNext = Time.time + timeAutoSlide;
            LeanTween.cancel(content.gameObject);
            LeanTween.moveLocalX(content.gameObject, -indexCurrent * Width(), 0.3f);
            onSlide.Invoke();
        }
    }
}
