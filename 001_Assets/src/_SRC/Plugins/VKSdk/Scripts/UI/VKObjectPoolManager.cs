using System.Collections.Generic;
using UnityEngine;

namespace VKSdk
{
    /// <summary>A pool of copies of one prefab: borrowed objects are active under the given parent (or the pool),
    /// given back ones wait inactive under the pool for the next borrow.</summary>
    public class VKObjectPoolManager : MonoBehaviour
    {
        public GameObject prefab;

        readonly List<GameObject> borrowed = new List<GameObject>();
        readonly List<GameObject> free = new List<GameObject>();

        public T BorrowObject<T>() { return BorrowObject<T>(transform); }

        public T BorrowObject<T>(Transform parent)
        {
            free.RemoveAll(f => !f);
            GameObject go;
            if (free.Count > 0)
            {
                go = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
                go.transform.SetParent(parent, false);
            }
            else go = Instantiate(prefab, parent);
            go.transform.SetAsLastSibling();
            go.SetActive(true);
            borrowed.Add(go);
            return go.GetComponent<T>();
        }

        public void GiveBackObject(GameObject go)
        {
            if (!borrowed.Remove(go) || !go) return;
            go.SetActive(false);
            go.transform.SetParent(transform, false);
            free.Add(go);
        }

        public void GiveBackAll()
        {
            foreach (GameObject go in borrowed.ToArray()) GiveBackObject(go);
        }
    }
}
