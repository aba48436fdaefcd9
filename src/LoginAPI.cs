/*
 * Signs the user in through the server's authUser endpoint, from two entry points that share the
 * Authenticate coroutine. HttpLogin replays the account saved in login.txt, and Login takes the
 * user and password from the InputUsu and InputSenha fields. On a 200 answer with at least one
 * account, the token and ids go to PlayerPrefs, a typed login is also saved through WriteFile,
 * ReadingFile reloads its statics and ReadParameters.LoadScene moves on. A refused typed login is
 * reported through WriteFile.Error. A refused saved login, or a missing file, sets Logado to 0 and
 * still moves on.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Logs in on the server, with the account saved in login.txt (HttpLogin, at start) or with the user and
/// password typed in the Login scene (Login, its button). On success the session is kept in PlayerPrefs and
/// the router sends the app on.
/// </summary>
public class LoginAPI : MonoBehaviour
{
    public IEnumerator HttpLogin()
    {
        string file = Path.Combine(Application.persistentDataPath, "login.txt");
        if (!File.Exists(file))
        {
            PlayerPrefs.SetInt("Logado", 0);
            ReadParameters.LoadScene();
            yield break;
        }
        // Index 1 is the user and index 2 the password, in the layout ReadingFile reads. A file
        // with fewer than three fields throws IndexOutOfRangeException here and ends the
        // coroutine.
        string[] data = File.ReadAllText(file).Split(';');
        yield return StartCoroutine(Authenticate(data[1], data[2], false));
    }

    public void Login()
    {
        string user = GameObject.Find("InputUsu").GetComponent<InputField>().text;
        string password = GameObject.Find("InputSenha").GetComponent<InputField>().text;
        StartCoroutine(Authenticate(user, password, true));
    }

    IEnumerator Authenticate(string user, string password, bool typed)
    {
        string url = ReadingFile.route + "/api/users/authUser";
        WWWForm form = new WWWForm();
        form.AddField("user", user);
        form.AddField("password", password);
        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();
            // On a network or HTTP error nothing is stored and no scene is loaded, so the app
            // stays where it is, even at start.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogError(www.error);
            }
            else
            {
                string dataD = www.downloadHandler.text;
                GlobalFunctions.CheckStatus(dataD);
                AuthAnswer retorno = JsonUtility.FromJson<AuthAnswer>(dataD);
                // An empty response array counts as a refusal even when the status is 200.
                if (retorno.status == 200 && retorno.response.Length > 0)
                {
                    AuthUser account = retorno.response[0];
                    PlayerPrefs.SetInt("Logado", 1);
                    PlayerPrefs.SetString("token", account.token);
                    PlayerPrefs.SetInt("IDMat", account.idUser);
                    PlayerPrefs.SetInt("IDUnit", account.idUnit);
                    // Only a typed login writes the file, since a saved login was read from it.
                    if (typed)
                    {
                        GetComponent<WriteFile>().CreateFile(user, password, account.reference, account.ipLocal, account.idUnit.ToString(), account.userType.ToString());
                    }
                    // ReadFile comes after CreateFile, so the statics are read only once a typed
                    // account has been handed to WriteFile.
                    ReadingFile.ReadFile();
                    ReadParameters.LoadScene();
                }
                else if (typed)
                {
                    GetComponent<WriteFile>().Error(retorno.error);
                }
                else
                {
                    PlayerPrefs.SetInt("Logado", 0);
                    ReadParameters.LoadScene();
                }
            }
        }
    }

    // LOGIN RESPOSTA API
    [System.Serializable]
    public class AuthAnswer
    {
        /// <summary>
        /// JsonUtility fills these by field name, so each must match its key in the server's JSON.
        /// </summary>
        public int status;
        public string error;
        public AuthUser[] response;
    }
    [System.Serializable]
    public class AuthUser
    {
        public string token;
        public int idUser;
        public int idUnit;
        public int userType;
        public string reference;
        public string ipLocal;
    }
}
