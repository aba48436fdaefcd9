/*
 * Pauses by setting the time scale to 0 and resumes by ramping it back up in steps, firing the
 * matching animator triggers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Flappy_PauseControl : MonoBehaviour
{
    Animator thisAnim;
    public CanvasGroup thisCG;
    Coroutine running;

    private void Awake()
    {
        thisAnim = GetComponent<Animator>();
    }

    public void PauseGame()
    {
        thisAnim.SetTrigger("Pause");
        // Pausing during a ramp stops it, so the ramp cannot raise the time scale while the game
        // is paused.
        if(running != null)
        {
            StopCoroutine(running);
            running = null;
        }
        Time.timeScale = 0f;
    }
    public void UnpauseGame()
    {
        thisAnim.SetTrigger("Unpause");
        running = StartCoroutine(SlowGoBack());
    }
    public void BackToMenu()
    {
        Time.timeScale = 1f;
        SceneManager.LoadSceneAsync(9);
    }
    IEnumerator SlowGoBack()
    {
        // Ten steps of 0.05 real seconds each raise the scale by 0.1, so full speed returns after
        // about half a second. Realtime waits are needed because the scale starts at 0.
        for (float i = 0; i < 1; i += 0.1f)
        {
            Time.timeScale = i;
            yield return new WaitForSecondsRealtime(0.05f);
        }
        Time.timeScale = 1f;
        running = null;
    }
}
