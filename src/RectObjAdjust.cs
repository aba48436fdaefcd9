/*
 * Shrinks and lowers each object by its horizontal distance from the shared objCenter, which the
 * instance with talk set takes from "CenterBtns" in Awake.
 */
using UnityEngine;

public class RectObjAdjust : MonoBehaviour
{
    RectTransform rect;
    public static Vector2 objCenter;
    public bool talk;
    void Awake()
    {
        rect = GetComponent<RectTransform>();
        if(talk == true)
        {
            objCenter = new Vector2(GameObject.Find("CenterBtns").transform.position.x, 0);
        }
    }
    public void AnimePressed()
    {
        GetComponent<Animator>().SetTrigger("Pressed");
    }
    // Update is called once per frame
    private void Update()
    {
        float distance = Vector2.Distance(new Vector2(transform.position.x, 0), objCenter);
        if (distance <= 300)
        {
            // Inside 300 units the effect is linear: at a distance of 150, percent is 0.5, height
            // -22.5 and scale 0.8. At 300 it reaches -40 and 0.6, matching the clamp below.
            float percent = distance / 300;
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, (-5 + (-35  * (percent))));
            float scaleResult = (1 - (0.4f * percent));
            transform.localScale = new Vector3(scaleResult, scaleResult, 1);
        }
        else
        {
            transform.localScale = new Vector3(0.6f, 0.6f, 1);
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -40);
        }
    }
}
