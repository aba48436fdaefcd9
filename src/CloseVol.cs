/*
 * Clicking this object's collider clears the "volume" bool on the Canvas animator.
 */
using UnityEngine;

public class CloseVol : MonoBehaviour
{
    Animator controlAnime;
    void Start(){
        controlAnime = GameObject.Find("Canvas").GetComponent<Animator>();
    }
    void OnMouseDown(){
        controlAnime.SetBool("volume",false);
    }
}
