using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VKSdk.UI
{
    /// <summary>A row of tab buttons of which one is selected: a click on another selects it and calls back with its index.</summary>
    public class VKButtonSlide : MonoBehaviour
    {
        [System.Serializable] public class SlideEvent : UnityEvent<int> { }

        public Button[] buttons = new Button[0];
        public SlideEvent onSlideChange = new SlideEvent();
        public int currentIndex;

        void Awake()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                int index = i;
                buttons[i].onClick.AddListener(() => OnButtonClick(index));
            }
        }

        /// <summary>Selects a tab without calling back, as a screen does when it opens.</summary>
        public void Init(int index = 0)
        {
            currentIndex = index;
            for (int i = 0; i < buttons.Length; i++) buttons[i].interactable = i != index;
        }

        void OnButtonClick(int index)
        {
            if (index == currentIndex) return;
            Init(index);
            onSlideChange.Invoke(index);
        }
    }
}
