using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VKSdk.UI
{
    /// <summary>Pages 1..total with previous and next buttons and a "page/total" text; a move to another page calls back with its number.</summary>
    public class VKPageController : MonoBehaviour
    {
        public Button btPrev;
        public Button btNext;
        public TMP_Text txtPage;

        int currentPage = 1, totalPage = 1;
        Action<int> onSelectPage;

        void Awake()
        {
            btPrev.onClick.AddListener(() => SelectPage(currentPage - 1));
            btNext.onClick.AddListener(() => SelectPage(currentPage + 1));
        }

        public void InitPage(int totalPage, Action<int> onSelectPage)
        {
            this.totalPage = Mathf.Max(1, totalPage);
            this.onSelectPage = onSelectPage;
            currentPage = 1;
            Show();
        }

        void SelectPage(int page)
        {
            if (page < 1 || page > totalPage || page == currentPage) return;
            currentPage = page;
            Show();
            onSelectPage?.Invoke(page);
        }

        void Show()
        {
            txtPage.text = currentPage + "/" + totalPage;
            btPrev.interactable = currentPage > 1;
            btNext.interactable = currentPage < totalPage;
        }
    }
}
