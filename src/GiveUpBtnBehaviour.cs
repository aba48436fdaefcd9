/*
 * A hold-to-confirm button. While it is pressed, a fill image grows with elapsed time each fixed
 * step. Once the fill is full, the scene at index 1 or 9 is loaded, depending on returnToMainMenu.
 * Releasing the button drains the fill back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class GiveUpBtnBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Image loadImg;
    float filledPc;
    bool isHolding;
    public bool returnToMainMenu;
    
    public void Awake()
    {

    }

    public void FixedUpdate()
    {
        if (isHolding)
        {
            // Holding for about one second of game time fills the bar; the scene loads on the step
            // after the fill reaches 1.
            if (filledPc < 1)
            {
                filledPc += Time.deltaTime;
            }
            else
            {
                if (filledPc >= 1)
                {
                    if (returnToMainMenu)
                    {
                        SceneManager.LoadScene(1);
                    }
                    else
                    {
                        SceneManager.LoadScene(9);
                    }
                }
            }
        }
        else
        {
            if (filledPc > 0)
            {
                // The fill can dip slightly below 0 on the last step; the image's fillAmount
                // clamps it to the 0–1 range.
                filledPc -= Time.deltaTime;
            }
        }
        loadImg.fillAmount = filledPc;
    }

    public void OnPointerDown(PointerEventData data)
    {
        isHolding = true;
    }

    public void OnPointerUp(PointerEventData data)
    {
        isHolding = false;
    }
}
