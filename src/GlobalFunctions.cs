/*
 * Returns to scene index 0 when the raw JSON text contains "status":"expired" written exactly,
 * with no spaces.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalFunctions : MonoBehaviour
{
    public static void CheckStatus(string Json)
    {
        if (Json.Contains("\"status\":\"expired\""))
        {
            SceneManager.LoadSceneAsync(0);
        }
    }
}
