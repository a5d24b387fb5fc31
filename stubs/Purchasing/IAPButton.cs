// Stand-in for Unity IAP (UnityEngine.Purchasing): the codeless IAPButton, a button that buys one product from
// the store. The store here is a billing stand-in that answers unpaid: a purchase fails unless a test's own call
// (CodelessIAPStoreListener.Instance.paid = true) says the user paid.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Purchasing
{
    public class IAPButton : MonoBehaviour, IPointerClickHandler
    {
        [System.Serializable] public class PurchaseEvent : UnityEvent<string> { }
        public string productId;
        public PurchaseEvent onPurchaseComplete = new PurchaseEvent();
        public PurchaseEvent onPurchaseFailed = new PurchaseEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (CodelessIAPStoreListener.Instance.paid) onPurchaseComplete.Invoke(productId);
            else onPurchaseFailed.Invoke(productId);
        }
    }

    /// <summary>The billing stand-in: unpaid unless a test sets <see cref="paid"/>; one for each fresh engine.</summary>
    public class CodelessIAPStoreListener : MonoBehaviour
    {
        static CodelessIAPStoreListener instance;
        public bool paid;

        public static CodelessIAPStoreListener Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("CodelessIAPStoreListener");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<CodelessIAPStoreListener>();
                }
                return instance;
            }
        }
    }
}
