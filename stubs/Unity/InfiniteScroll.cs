// Replacement of the outside InfiniteScroll list component (namespace Mopsicus.InfiniteScroll) that Demo1
// uses: only the members it calls. InitData makes rows from the row prefab for the items that fit the
// list's height, places them top to bottom and fills each one through OnHeight and OnFill.
using UnityEngine;

namespace Mopsicus.InfiniteScroll
{
    public class InfiniteScroll : MonoBehaviour
    {
        public delegate int HeightItem(int index);
        public delegate void FillItem(int index, GameObject item);
        public event HeightItem OnHeight;
        public event FillItem OnFill;

        /// <summary>The row prefab.</summary>
        public GameObject Prefab;

        public void InitData(int count)
        {
            float viewHeight = ((RectTransform)transform).sizeDelta.y;
            float top = 0;
            for (int i = 0; i < count && top < viewHeight; i++)
            {
                int height = OnHeight(i);
                GameObject row = Instantiate(Prefab, transform);
                row.name = "Row " + i;
                RectTransform rect = row.GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
                rect.anchoredPosition = new Vector2(0, -top);
                OnFill(i, row);
                top += height;
            }
        }
    }
}
