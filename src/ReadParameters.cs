/*
 * Startup router that persists across scene loads. It reads an optional screen value from the
 * Android launch intent, taken either from the data URI's query or from a string extra. It then
 * either runs the login request or loads a scene. LoadScene is static and uses the stored screen
 * value. It writes that value to PlayerPrefs under Cena when present and picks the Login or
 * SampleScene scene from the Logado flag.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReadParameters : MonoBehaviour
{
    /// <summary>
    /// Static so the static LoadScene can read it.
    /// </summary>
    static string screen = "";
    private LoginAPI loginApi;

    void Start()
    {
        loginApi = GetComponent<LoginAPI>();
        DontDestroyOnLoad(this.gameObject);
        // Null when neither source yields a non-empty value or when reading the intent throws.
        screen = GetScreenFromAndroidIntent();
        // GetInt returns 0 for a missing key, so a first run goes straight to LoadScene, which
        // then loads Login.
        if(PlayerPrefs.GetInt("Logado") == 1)
        {
            StartCoroutine(loginApi.HttpLogin());
        }
        else
        {
            LoadScene();
        }
    }

    public static void LoadScene()
    {
        // A null or empty screen leaves any earlier Cena value in place.
        if (!string.IsNullOrEmpty(screen))
        {
            PlayerPrefs.SetString("Cena", screen);
        }

        // Any value other than 0 counts as logged in here, whereas Start checks for exactly 1.
        if (PlayerPrefs.GetInt("Logado") == 0)
        {
            SceneManager.LoadScene("Login");
        }
        else
        {
            SceneManager.LoadScene("SampleScene");
        }
    }

    // ===== Android: pegar o parâmetro 'screen' da URL (deep link) =====
    private string GetScreenFromAndroidIntent()
    {
        try
        {
            using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = up.GetStatic<AndroidJavaObject>("currentActivity"))
                using (AndroidJavaObject intent = activity.Call<AndroidJavaObject>("getIntent"))
                {
                    // 1) Deep link (app links / myapp://host/path?screen=...)
                    using (AndroidJavaObject uri = intent.Call<AndroidJavaObject>("getData"))
                    if (uri != null)
                    {
                        string uriStr = uri.Call<string>("toString");
                        string support = AndroidUriParseQuery(uriStr, "screen");
                        if (!String.IsNullOrEmpty(support))
                            return support;
                    }

                    // 2) Extra como string (caso o host envie tb como extra)
                    string extra = intent.Call<string>("getStringExtra", "screen");
                    if (!String.IsNullOrEmpty(extra))
                        return extra;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Erro lendo Intent: " + e.Message);
        }

        return null;
    }

    // Decodifica apenas parâmetros simples (sem lidar com múltiplas ocorrências)
    private string AndroidUriParseQuery(string url, string key)
    {
        // pega o que vem depois do '?'
        int q = url.IndexOf('?');
        // Without a '?' there is no query, so the result is null.
        if (q < 0) return null;

        // For a link ending in ?screen=quiz&lang=en, the pairs are screen=quiz and lang=en, and
        // looking up screen returns quiz.
        string query = url.Substring(q + 1);
        var pairs = query.Split('&');
        foreach (var p in pairs)
        {
            // Pairs with no '=' or more than one are skipped. The first matching key wins, and its
            // value is percent-decoded, so a%20b becomes "a b".
            var kv = p.Split('=');
            if (kv.Length == 2 && kv[0] == key)
                return Uri.UnescapeDataString(kv[1]);
        }
        return null;
    }

}
