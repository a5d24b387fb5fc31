using System;
using System.Collections.Generic;
using UnityEngine;

namespace VKSdk.UI
{
    /// <summary>A vertical list of count rows made from one item prefab: the owner gives each row's height (OnHeight)
    /// and fills the row's item (OnFill); items given back (Recycle) wait in a pool for the next rows.</summary>
    public class VKInfiniteScroll : MonoBehaviour
    {
        public GameObject prefab;
        public RectTransform content;
        public float TopPadding;
        public float BottomPadding;

        public Action<int, GameObject> OnFill;
        public Func<int, int> OnHeight;

        readonly List<GameObject> items = new List<GameObject>();
        readonly List<GameObject> pool = new List<GameObject>();

        RectTransform Content { get { return content != null ? content : (RectTransform)transform; } }

        public void InitData(int count)
        {
            RecycleAll();
            for (int i = 0; i < count; i++)
            {
                GameObject item = Borrow();
                items.Add(item);
                OnFill?.Invoke(i, item);
            }
            Layout();
        }

        /// <summary>Gives back the item of a row that goes away; the rows after it move up.</summary>
        public void Recycle(int index)
        {
            if (index < 0 || index >= items.Count) return;
            GiveBack(items[index]);
            items.RemoveAt(index);
            Layout();
        }

        public void RecycleAll()
        {
            foreach (GameObject item in items) GiveBack(item);
            items.Clear();
            Layout();
        }

        GameObject Borrow()
        {
            pool.RemoveAll(p => !p);
            GameObject item;
            if (pool.Count > 0)
            {
                item = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
            else item = Instantiate(prefab, Content);
            item.SetActive(true);
            return item;
        }

        void GiveBack(GameObject item)
        {
            if (!item) return;
            item.SetActive(false);
            pool.Add(item);
        }

        void Layout()
        {
            float y = TopPadding;
            for (int i = 0; i < items.Count; i++)
            {
                float height = OnHeight != null ? OnHeight(i) : ((RectTransform)items[i].transform).sizeDelta.y;
                var rect = (RectTransform)items[i].transform;
                rect.localPosition = new Vector3(rect.localPosition.x, -y, 0f);
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
                y += height;
            }
            Content.sizeDelta = new Vector2(Content.sizeDelta.x, y + BottomPadding);
        }
    }
}
