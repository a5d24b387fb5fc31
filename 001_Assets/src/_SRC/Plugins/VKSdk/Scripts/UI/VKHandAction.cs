using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace VKSdk.UI
{
    /// <summary>Reads a touch on its area: a tap is Click, a swipe of more than minSwipe to the left is Back and to the
    /// right is Next; it keeps the last one in handAction and calls onHandAction.</summary>
    public class VKHandAction : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum HandAction { Click, Back, Next }

        public float minSwipe = 50f;
        public HandAction handAction;
        public UnityEvent onHandAction = new UnityEvent();

        Vector2 downPosition;

        public void OnPointerDown(PointerEventData eventData) { downPosition = eventData.position; }

        public void OnPointerUp(PointerEventData eventData)
        {
            float dx = eventData.position.x - downPosition.x;
            handAction = Mathf.Abs(dx) < minSwipe ? HandAction.Click : dx < 0 ? HandAction.Back : HandAction.Next;
            onHandAction.Invoke();
        }
    }
}
