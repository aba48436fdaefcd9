/*
 * Debounces a button: an accepted click fires the Animator "click" trigger, then ignores clicks
 * for 0.8 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfigButtons : MonoBehaviour
{
    public bool canClick = true;

    public void Clicked()
    {
        if (canClick)
        {
            StartCoroutine(clickWait());
            canClick = false;
        }
    }

    IEnumerator clickWait()
    {
        GetComponent<Animator>().SetTrigger("click");

        // Real time, so the lockout still ends when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(.8f);
        canClick = true;
    }
}
