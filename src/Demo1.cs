/*
 * Demo scene for the InfiniteScroll component: it fills Count rows that each show their index and
 * have a fixed height of 150.
 */
using Mopsicus.InfiniteScroll;
using UnityEngine;
using UnityEngine.SceneManagement;


public class Demo1 : MonoBehaviour
{
    [SerializeField]
    private int Count = 100;

    [SerializeField]
    private InfiniteScroll Scroll;

    /// <summary>
    /// The handlers are attached before InitData, which uses them to size and fill the rows.
    /// </summary>
    private void Start()
    {
        Scroll.OnFill += OnFillItem;
        Scroll.OnHeight += OnHeightItem;
        Scroll.InitData(Count);
    }

    private void OnFillItem(int index, GameObject item)
    {
        item.GetComponentInChildren<UnityEngine.UI.Text>().text = index.ToString();
    }

    private int OnHeightItem(int index)
    {
        return 150;
    }

    /// <summary>
    /// Loads a scene by its build index.
    /// </summary>
    public void SceneLoad(int index)
    {
        SceneManager.LoadScene(index);
    }

}
