/*
 * Tells the server which account and which microphone this robot uses, through coroutines the
 * caller has to run, for example with StartCoroutine. Both build a form and post it through Send,
 * which puts the session token from PlayerPrefs into a "token" header, so a successful login must
 * have stored it first. RegisterRobotMicro takes the user and unit from ReadingFile's statics,
 * which stay null until ReadFile has read a file.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Registers this robot on the server: the account it logged in with and the microphone it uses.
/// </summary>
public static class RobotData
{
    public static IEnumerator RegisterRobotLogin(int idUser, int idUnit, int userType, string senha, string db, int micro)
    {
        WWWForm form = new WWWForm();
        form.AddField("idUser", idUser);
        form.AddField("idUnit", idUnit);
        form.AddField("userType", userType);
        form.AddField("senha", senha);
        form.AddField("db", db);
        form.AddField("micro", micro);
        yield return Send(ReadingFile.route + "/api/robot/registerLogin", form);
    }

    public static IEnumerator RegisterRobotMicro(string micro)
    {
        WWWForm form = new WWWForm();
        form.AddField("idUser", ReadingFile.idmatricula);
        form.AddField("idUnit", ReadingFile.idUnit);
        form.AddField("micro", micro);
        yield return Send(ReadingFile.route + "/api/robot/registerMicro", form);
    }

    static IEnumerator Send(string url, WWWForm form)
    {
        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            www.downloadHandler = new DownloadHandlerBuffer();
            // The token is escaped with Uri.EscapeUriString before it goes into the header.
            www.SetRequestHeader("token", Uri.EscapeUriString(PlayerPrefs.GetString("token")));
            yield return www.SendWebRequest();
            // Failures are only logged, and success is only passed to CheckStatus, so the caller
            // gets no result either way.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogError(www.error);
            }
            else
            {
                GlobalFunctions.CheckStatus(www.downloadHandler.text);
            }
        }
    }
}
