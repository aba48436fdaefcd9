/*
 * Keeps the attached button non-interactable for one second after it wakes, then enables it from a
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AutoActivate : MonoBehaviour
{
    Button thisbtn;

    void Awake()
    {
        thisbtn = GetComponent<Button>();
        thisbtn.interactable = false;
        StartCoroutine(AfterAwake());
    }

    IEnumerator AfterAwake()
    {
        // The wait uses scaled time, so while Time.timeScale is 0 it never finishes and the button
        // stays disabled.
        yield return new WaitForSeconds(1f);
        thisbtn.interactable = true;
    }
}
