/*
 * A clickable target in the whack minigame. On wake it picks a lifetime from the current wave and
 * starts a timer. Clicking it first kills it and scores; letting the timer run out costs a life.
 * Either way, Death swaps the sprite and plays the matching animation. It also destroys the object
 * after half a second and frees the parent spawner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VirusBehaviour : MonoBehaviour, IPointerClickHandler
{
    public Sprite dead;
    public Sprite rs;

    Animator anim;
    float timeToWait = 2f;
    public bool isAlive = true;

    Coroutine deathLoop;

    bool killed;

    public void Awake()
    {
        SetTimer();
    }

    public void SetTimer()
    {
        WhackSpawnManager spm = WhackSpawnManager.instance;
        // Waves 0–5 give 2.5 s, 6–10 give 2 s, 11–20 give 1.5 s and above 20 give 1 s. A negative
        // wave keeps the default of 2 s.
        if(spm.waveCount >= 0 && spm.waveCount <= 5)
        {
            timeToWait = 2.5f;
        }
        else{
            if(spm.waveCount > 5 && spm.waveCount <= 10)
            {
                timeToWait = 2;
            }
            else
            {
                if(spm.waveCount > 10 && spm.waveCount <= 20)
                {
                    timeToWait = 1.5f;
                }
                else
                {
                    if (spm.waveCount > 20)
                    {
                        timeToWait = 1f;
                    }
                }
            }
        }
        deathLoop = StartCoroutine(TakeHealth());
    }

    public void OnPointerClick(PointerEventData data)
    {
        // isAlive blocks a second click during the half second before the object is destroyed.
        if (isAlive)
        {
            killed = true;
            Death();
            // Stopping the timer keeps a clicked target from also costing a life.
            StopCoroutine(deathLoop);
            WhackManager.instance.AddPoint();
        }
        
    }

    public void Death()
    {
        // The animator is looked up on first use and cached.
        if (!anim)
        {
            anim = GetComponent<Animator>();
        }

        isAlive = false;
        if (killed)
        {
            GetComponent<Image>().sprite = dead;
            anim.SetTrigger("Die");
        }
        else
        {
            GetComponent<Image>().sprite = rs;
            anim.SetTrigger("Rs");
        }

        
        Destroy(this.gameObject, 0.5f);
        // The parent must hold a WhackSpawner. Clearing its flag now lets it spawn again before
        // this object is gone.
        this.transform.parent.GetComponent<WhackSpawner>().SpawnDied();
    }

    IEnumerator TakeHealth()
    {
        yield return new WaitForSeconds(timeToWait);
        WhackManager.instance.RemoveHealth();
        Death();
    }
}
