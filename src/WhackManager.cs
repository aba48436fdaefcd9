/*
 * Keeps score, lives and game state for the whack minigame. Clicked targets call AddPoint, which
 * animates the score upward and advances the wave every five kills. Expired targets call
 * RemoveHealth, which lowers the health slider, or ends the game when no lives remain. The slider
 * shows lives through a table of four fill values. The game-over screen shows the zero-padded
 * score and logs a coin amount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class WhackManager : MonoBehaviour
{
    public static WhackManager instance;
    /// <summary>
    /// Slider value for 0 to 3 lives, indexed by lives.
    /// </summary>
    List<float> healthstates = new List<float>();

    public int points;
    public int lives;
    public int storedPoints;
    public int killed;
    
    Coroutine currentRunning;

    public bool isOver;
    public bool canPlay;

    public Animator canvasAnim;
    public Text pointsTxt;
    public Text finalPTxt;

    public Slider healthSld;

    private void Awake()
    {
        instance = this;
        points = 0;
        lives = 0;
        storedPoints = 0;

        healthstates.Add(0);
        healthstates.Add(0.34f);
        healthstates.Add(0.67f);
        healthstates.Add(1f);
        // Lives start at 0 and are raised to 3 one at a time, so the slider animates upward.
        StartCoroutine(AnimateHealth());
    }

    IEnumerator AnimateHealth()
    {
        yield return new WaitForSeconds(0.5f);
        for(int i = 0; i < 3; i++)
        {
            lives += 1;
            // Each step waits for its slider animation of about ten short waits before adding the
            // next life.
            yield return StartCoroutine(AnimateHealthDown());

        }
    }

    public void AddPoint()
    {
        killed += 1;
        // Each kill is worth 10 times the wave number, or 10 in wave 0; in wave 3 a kill adds 30.
        int amtToAdd = 10;
        if (WhackSpawnManager.instance.waveCount > 0)
        {
            amtToAdd *= WhackSpawnManager.instance.waveCount;
        }

        // If a count-up is still running, it is stopped and points jump to its stored target
        // before the new one starts, so back-to-back kills both count.
        if (currentRunning == null)
        {
            currentRunning = StartCoroutine(slowAddPts(amtToAdd));
        }
        else
        {
            StopCoroutine(currentRunning);
            canvasAnim.SetBool("AddPts", false);
            points = storedPoints;
            currentRunning = StartCoroutine(slowAddPts(amtToAdd));
        }
        AdvanceWave();
    }

    public void AdvanceWave()
    {
        // Every fifth kill moves to the next wave and resets the counter.
        if(killed == 5)
        {
            killed = 0;
            WhackSpawnManager.instance.UpWave();
        }
    }

    public void RemoveHealth()
    {
        // With lives at 0 the next expired target ends the game, so three misses are survived and
        // the fourth ends it.
        if (lives > 0)
        {
            lives -= 1;
            StartCoroutine(AnimateHealthDown());
        }
        else
        {
            FinishGame();
        }
    }

    public void FinishGame()
    {
        isOver = true;
        canvasAnim.SetTrigger("GameOver");
        finalPTxt.text = points.ToString("00000");
        CalculateCoins();
    }

    public void RestartGame()
    {
        SceneManager.LoadSceneAsync(10);
    }
    public void LeaveGame()
    {
        SceneManager.LoadSceneAsync(9);
    }

    public void CalculateCoins()
    {
        // One coin per 1000 points by integer division; the value is only logged.
        int coins = points / 1000;
        Debug.Log("Total amount of coins given :"+coins);
    }

    IEnumerator slowAddPts(int tAdd)
    {
        int nPt = points;
        int fPt = points + tAdd;

        // Stored first so AddPoint can settle an interrupted count-up to its target.
        storedPoints = fPt;

        canvasAnim.SetBool("AddPts", true);
        for(float i = 0; i < 1; i+=0.1f)
        {
            yield return new WaitForSeconds(0.01f);
            // The score is shown as five zero-padded digits, so 30 shows as 00030.
            pointsTxt.text = Mathf.RoundToInt(Mathf.Lerp(nPt, fPt, i)).ToString("00000");
        }
        pointsTxt.text = storedPoints.ToString("00000");
        points = storedPoints;
        canvasAnim.SetBool("AddPts", false);
        currentRunning = null;
    }


    IEnumerator AnimateHealthDown()
    {
        float initValue = healthSld.value;
        for (float i = 0; i < 1; i += 0.1f)
        {
            // lives must be between 0 and 3 here to index healthstates.
            healthSld.value = Mathf.Lerp(initValue, healthstates[lives], i);
            yield return new WaitForSeconds(0.01f);
        }
        healthSld.value = Mathf.Lerp(initValue, healthstates[lives], 1);
    }
}
