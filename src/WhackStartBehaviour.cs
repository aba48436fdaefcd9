/*
 * Start panel. Its child button hides the panel through the animator and sets canPlay, which lets
 * the spawn loop begin placing targets.
 */
using UnityEngine;
using UnityEngine.UI;

public class WhackStartBehaviour : MonoBehaviour
{
    public Button startBtn;
    Animator anim;

    public void Awake()
    {
        anim = GetComponent<Animator>();
        startBtn = GetComponentInChildren<Button>();
        startBtn.onClick.AddListener(HandleClick);
    }

    public void HandleClick()
    {
        anim.SetTrigger("Hide");
        WhackManager.instance.canPlay = true;
    }
    
}
