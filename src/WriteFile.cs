/*
 * Keeps login and microphone settings as small text files under Application.persistentDataPath and
 * handles a temporary WAV recording. checkFile counts the mere presence of login.txt as being
 * logged in. CreateFile writes that file and registers the login through RobotData, and DeleteFile
 * removes it. CreateAudio saves a clip as "tempAudio", and loadAudio reads tempAudio.wav back into
 * audioLoaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.IO;
using Newtonsoft.Json;

public class WriteFile : MonoBehaviour
{
    public AudioClip audioLoaded;

    string getFile(string file)
    {
        return System.IO.Path.Combine(Application.persistentDataPath, file);
    }

    public int CheckMicro()
    {
        int result = 0;
        string file = getFile("micro.txt");
        if (File.Exists(file))
        {
            result = Convert.ToInt32(File.ReadAllText(file));
            // A stored index past the current device list, such as 2 with two microphones, is
            // reset to 0 and written back. A missing file is created holding 0.
            if (result >= Microphone.devices.Length)
            {
                result = 0;
                File.Delete(file);
                File.WriteAllText(file, "0");
            }
        }
        else
        {
            File.WriteAllText(file, "0");
        }
        return result;
    }

   
    public bool checkFile()
    {
        string file = getFile("login.txt");
        if (System.IO.File.Exists(file))
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    public void Error(string error)
    {
        GameObject.Find("txtError").GetComponent<Text>().text = error;
    }


    public void DeleteFile()
    {
        string file = getFile("login.txt");
        File.Delete(file);
    }


    public void CreateFile(string usuario, string senha, string reference, string iplocal, string idunit, string userType)
    {
        // Fields are joined with semicolons in this order: reference with ".dbo." appended, user,
        // password, local IP, unit id and user type.
        string dataUser = (reference + ".dbo.;"
            + usuario + ";"
            + senha + ";"
            + iplocal + ";" 
            + idunit +";"
            + userType);

        string file = getFile("login.txt");
        System.IO.File.WriteAllText(file, dataUser);
        Debug.Log(reference + ".dbo.;" + usuario + ";" + iplocal + ";" + idunit + ";" + userType);
        // usuario, idunit and userType must hold integer text for these conversions. The
        // microphone index comes from CheckMicro, which may create micro.txt first.
        StartCoroutine(RobotData.RegisterRobotLogin(Convert.ToInt32(usuario), Convert.ToInt32(idunit),Convert.ToInt32(userType), senha, reference+".dbo.", CheckMicro()));
    }
    public void CreateAudio(AudioClip clip)
    {
        Debug.Log(clip.length);
        SavWav.Save("tempAudio", clip);
    }

    public void GetAudioClip()
    {
        StartCoroutine(loadAudio());
    }
    public IEnumerator loadAudio()
    {
        // audioLoaded is set only after the request finishes, so callers of GetAudioClip cannot
        // read it right away.
        using (WWW request = getAudioFile("file://" + (Application.persistentDataPath + "/" + "tempAudio" + ".wav")))
        {
            yield return request;
            audioLoaded = request.GetAudioClip();
            Debug.Log(audioLoaded.length);
            audioLoaded.name = "tempAudio.wav";
        }
    }
    public WWW getAudioFile(string path)
    {
        return new WWW(path);
    }


}
