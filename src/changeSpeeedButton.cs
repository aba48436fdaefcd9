using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class changeSpeeedButton : MonoBehaviour
{
    Animator anime;
    public float speed;

    // Start is called before the first frame update
    void Start()
    {
        anime = GetComponent<Animator>();
        // Passes the inspector speed to the animator parameter "speed".
        anime.SetFloat("speed", speed);
    }
}
