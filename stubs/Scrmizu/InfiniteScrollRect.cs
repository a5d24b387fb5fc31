// Stand-in for Scrmizu's InfiniteScrollRect (a ScrollRect that shows one item per data row, made from its item
// prefab): here every row gets its item under the content, laid out top to bottom, and UpdateItemData is called on
// it with that row. Nothing is rendered; the position is the content's offset.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scrmizu
{
    public interface IInfiniteScrollItem
    {
        void UpdateItemData(object data);
        void Hide();
    }

    public class InfiniteScrollRect : ScrollRect
    {
        /// <summary>The item prefab: an object carrying the item's IInfiniteScrollItem component.</summary>
        public GameObject itemBase;
        public float itemSize = 100f;
        public bool isDraging { get; private set; }
        readonly List<object> itemData = new List<object>();
        readonly List<GameObject> items = new List<GameObject>();

        public float CurrentPosition { get { return Content.localPosition.y; } }

        RectTransform Content { get { return content ?? (RectTransform)transform; } }

        public void SetItemData(IEnumerable<object> data)
        {
            itemData.Clear();
            itemData.AddRange(data);
            Refresh();
        }

        public void AddRangeItemData(IEnumerable<object> data)
        {
            itemData.AddRange(data);
            Refresh();
        }

        public void InsertItemData(int index, object data)
        {
            itemData.Insert(index, data);
            Refresh();
        }

        public void RemoveAtItemData(int index)
        {
            itemData.RemoveAt(index);
            Refresh();
        }

        public void ClearItemData()
        {
            itemData.Clear();
            Refresh();
        }

        /// <summary>Makes the items the current rows need before they are given (the first instantiation).</summary>
        public void LoadFirstInstantiatedItemCount()
        {
            while (items.Count < itemData.Count) items.Add(Instantiate(itemBase, Content));
        }

        public void HideAllItem()
        {
            foreach (GameObject item in items) if (item) item.GetComponent<IInfiniteScrollItem>()?.Hide();
        }

        public void MovePosition(float position)
        {
            Content.localPosition = new Vector3(Content.localPosition.x, Mathf.Clamp(position, 0f, MaxPosition()), 0f);
        }

        public void MovePositionAt(int index) { MovePosition(index * itemSize); }

        public override void OnBeginDrag(PointerEventData eventData) { isDraging = true; }
        public override void OnDrag(PointerEventData eventData) { MovePosition(CurrentPosition + eventData.delta.y); }
        public override void OnEndDrag(PointerEventData eventData) { isDraging = false; }

        float MaxPosition() { return Mathf.Max(0f, itemData.Count * itemSize - ((RectTransform)transform).sizeDelta.y); }

        void Refresh()
        {
            items.RemoveAll(i => !i);
            LoadFirstInstantiatedItemCount();
            for (int i = 0; i < items.Count; i++)
            {
                IInfiniteScrollItem item = items[i].GetComponent<IInfiniteScrollItem>();
                if (i >= itemData.Count) { item?.Hide(); continue; }
                items[i].transform.localPosition = new Vector3(0f, -i * itemSize, 0f);
                item?.UpdateItemData(itemData[i]);
            }
            MovePosition(CurrentPosition);
        }
    }
}
