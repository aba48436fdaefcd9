/*
 * End-screen buttons. Both restore normal time scale first, then either restart the round in place
 * or load scene index 9.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Flappy_EndControl : MonoBehaviour
{
    public void RetryScene()
    {
        Time.timeScale = 1f;
        Flappy_Spawner.instance.RestartLevel();
    }
    public void BackToMenu()
    {
        Time.timeScale = 1f;
        SceneManager.LoadSceneAsync(9);
    }
}
