/*
 * Swaps a button's image between its on and off sprites; changeSprite receives the subtitle state
 * from before the toggle, so false shows on and true shows off.
 */
using UnityEngine;
using UnityEngine.UI;

public class LegBtn : MonoBehaviour
{
    public Sprite on, off;
    private Image img;
    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<Image>();
    }

    public void changeSprite(bool b){

        if (!b)    
        {
            img.sprite = on;
            Debug.Log(" ta ON");
        }
        else
        {
            img.sprite = off;
            Debug.Log(" ta off");
        }     
    }
}
