/*
 * Runs a voice conversation scene. On start it sets up the face view, waits for customization
 * items and downloads the face part images, then obtains a session id and keeps watching
 * connectivity. Each turn records the microphone in ten-second chunks, merges them and writes a
 * wav file, then posts that file to the chat service. The parsed answer updates the subtitle, may
 * trigger an image download, and supplies the audio clip that plays while the face animates.
 * Coroutines share state through fields: end stops recording, clip carries the answer audio,
 * respostaIxneno carries the mode for the next request, and noInternet decides how leaving the
 * scene behaves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;
using UnityEngine.Networking;
using System.IO;
using System;
using System.Linq;
using UnityEngine.SceneManagement;

public class Conversation : MonoBehaviour
{
    /// <summary>
    /// JsonUtility fills these fields by matching their names to the response's JSON keys, so
    /// renaming one stops it from being read, and the Serializable attribute is required for that
    /// mapping.
    /// </summary>
    [Serializable]
    public class Answer
    {
        public int status;
        public string url_audio;
        public string TextoAudio;
        public int Vezes;
        public string ExemploResposta;
        public Boolean Final;
        public double Coerencia;
        public Boolean Validou;
        public string IxnenoEntendeu;
        public int Ordem;
        public int IxnenoTalking;
        public int ProximoIxnenoTalking;
        public int Modo;
    }
    /// <summary>
    /// Holds the last answer whose status was 200; its Modo is sent with the next audio upload, so
    /// the first request sends 0.
    /// </summary>
    public Answer respostaIxneno = new Answer();

    public class BypassCertificate : CertificateHandler
    {
        protected override bool ValidateCertificate(byte[] certificateData)
        {
            return true;
        }
    }

    private string route = "https://api.chatbot.example";
    private AudioSource source;
    private AudioClip clip;
    private GameObject outObj;
    private Animator faceAnime;
    private WriteFile writeFile;
    /// <summary>
    /// StopRecording sets this true to end the loop in record; it goes back to false two seconds
    /// later or when a new recording begins.
    /// </summary>
    public bool end = false;
    /// <summary>
    /// Updated by checkInternet; when true, OpenBack leaves the scene straight away without showing
    /// the exit panel.
    /// </summary>
    public bool noInternet = false;
    private GameObject noInternetObj;
    private Animator microAnime;
    private string sessionID;
    private Text legTxt;
    /// <summary>
    /// True for one second after a subtitle toggle, and further presses are ignored during that
    /// time.
    /// </summary>
    private bool cooldownLeg = false;
    public GameObject BotaoMicrofone;
    public Image Imagem;

    private Animator animeCamera;

    private void Awake()
    {
        //-------CAMERA CONFIGURATION-------
        GameObject MainMenuCam = GameObject.Find("MainMenu Camera");
        // Disabled here and re-enabled by WaitToDeactivateScene when the scene is left.
        animeCamera = MainMenuCam.GetComponent<Animator>();
        animeCamera.enabled = false;
        MainMenuCam.GetComponent<Camera>().backgroundColor = new Color(247f / 255f, 1f, 57f / 255f);
        //-------SCRIPT CONFIGURATION-------
        faceAnime = GameObject.Find("Canvas - Conversation").GetComponent<Animator>();
        microAnime = GameObject.Find("Micro").GetComponent<Animator>();
        BotaoMicrofone = GameObject.Find("Micro");
        Imagem = GameObject.Find("Imagem").GetComponent<Image>();
        // GameObject.Find only returns active objects, so each object hidden here must be looked
        // up before it is deactivated; the references kept in fields stay usable afterwards.
        Imagem.gameObject.SetActive(false);
        outObj = GameObject.Find("Sair");
        outObj.SetActive(false);
        legTxt = GameObject.Find("txtLeg").GetComponent<Text>();
        noInternetObj = GameObject.Find("txtError");
        noInternetObj.SetActive(false);
        writeFile = GetComponent<WriteFile>();
        source = GameObject.Find("Audio Source").GetComponent<AudioSource>();
        StartCoroutine(CoroutineToSync());
    }

    public IEnumerator CoroutineToSync()
    {
        yield return new WaitForFixedUpdate();

        APICustomize instanciedCustomize = APICustomize.instance;

        //wait until the customization items are available, then load the face parts
        while (!instanciedCustomize.checkdItens)
        {
            yield return new WaitForEndOfFrame();
        }

        // Items come as a semicolon-separated list read by position (eye, nose, mouth, eyeglass),
        // so at least four entries are needed or the indexing below throws.
        string[] allItens = instanciedCustomize.actualItens.Split(';');

        //Eye
        string eye = allItens[0];
        List<Image> eyeImg = new List<Image>(2);
        eyeImg.Add(GameObject.Find("Left_Eye").GetComponent<Image>());
        eyeImg.Add(GameObject.Find("Right_Eye").GetComponent<Image>());
        // Each part is awaited in turn, so the parts load one after another before the session
        // starts.
        yield return StartCoroutine(DownloadPhoto(eye, eyeImg));

        //Nose
        string nose = allItens[1];
        List<Image> noseImg = new List<Image>(2);
        noseImg.Add(GameObject.Find("Bochecha_Right").GetComponent<Image>());
        noseImg.Add(GameObject.Find("Bochecha").GetComponent<Image>());
        yield return StartCoroutine(DownloadPhoto(nose, noseImg));

        //Mouth
        string mouth = allItens[2];
        List<Image> mouthImg = new List<Image>(2);
        mouthImg.Add(GameObject.Find("FeatRight").GetComponent<Image>());
        mouthImg.Add(GameObject.Find("FeatLeft").GetComponent<Image>());
        yield return StartCoroutine(DownloadPhoto(mouth, mouthImg));

        //Eyeglass
        string eyeglass = allItens[3];
        List<Image> eyeglassImg = new List<Image>(1);
        eyeglassImg.Add(GameObject.Find("Eyeglass").GetComponent<Image>());
        yield return StartCoroutine(DownloadPhoto(eyeglass, eyeglassImg));

        // These two coroutines run on their own, and the loading overlay is removed without
        // waiting for them.
        StartCoroutine(getSessionID());
        StartCoroutine(checkInternet());

        yield return new WaitForEndOfFrame();
        Destroy(GameObject.Find("Load"));
    }

    /// <summary>
    /// Returns the text after the last underscore, so "eye_3" gives "3"; a name with no underscore
    /// is returned whole.
    /// </summary>
    private string StrRemove(string str)
    {
        string[] parts = str.Split('_');
        return parts[parts.Length - 1];
    }

    IEnumerator DownloadPhoto(string name, List<Image> imgs)
    {
        // A trailing 0 marks an empty slot, so the images are cleared and made fully transparent
        // and nothing is downloaded.
        if (StrRemove(name) == "0")
        {
            foreach (Image img in imgs)
            {
                img.sprite = null;
                img.color = new Color(1f, 1f, 1f, 0f);
            }
        }
        else
        {
            string URL = "http://" + ReadingFile.iploc + "/ixnenoGamesResources/CustomizeIxneno/" + name + ".png";
            using (var photo = new WWW(URL))
            {
                yield return photo;
                // On a download error the images keep whatever sprite and color they already had.
                if (photo.error != null) yield break;
                // One sprite covering the whole texture, with its pivot at the bottom-left corner,
                // is shared by every image of the part.
                Sprite sprite = Sprite.Create(photo.texture, new Rect(0, 0, photo.texture.width, photo.texture.height), new Vector2(0, 0));
                foreach (Image img in imgs)
                {
                    img.sprite = sprite;
                    img.color = new Color(1f, 1f, 1f, 1f);
                }
                photo.Dispose();
            }
        }
    }

    public void showSubtitle(LegBtn leg)
    {
        if (!cooldownLeg)
        {
            // The animator bool holds the toggle state, and its previous value goes to the button,
            // which shows its on sprite when subtitles were off before the press.
            bool pressed = faceAnime.GetBool("leg");
            faceAnime.SetBool("leg", !pressed);
            leg.changeSprite(pressed);
            StartCoroutine(CooldownLegend());
        }
    }

    IEnumerator CooldownLegend()
    {
        cooldownLeg = true;
        yield return new WaitForSecondsRealtime(1f);
        cooldownLeg = false;
    }

    public IEnumerator checkInternet()
    {
        while (true)
        {
            // When offline the loop waits 5 seconds before checking again; when online it waits 5
            // plus 5, so 10 seconds.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                noInternet = true;
                noInternetObj.SetActive(true);
            }
            else
            {
                noInternet = false;
                noInternetObj.SetActive(false);
                yield return new WaitForSecondsRealtime(5f);
            }
            yield return new WaitForSecondsRealtime(5f);
        }
    }

    /// <summary>
    /// Only i equal to 1 leaves the scene; any other value just closes the exit panel.
    /// </summary>
    public void GoBack(int i)
    {
        if (i == 1)
        {
            //---BACK TO MAIN MENU---
            SceneManager.LoadSceneAsync("Transition", LoadSceneMode.Additive).completed += (asyncOperation) =>
            {
                GameObject.Find("Canvas - Transition").GetComponent<Transition_Controller>().StartLoadingScene("SampleScene");
                StartCoroutine(WaitToDeactivateScene());
            };
            return;
        }
        outObj.SetActive(false);
    }
    IEnumerator WaitToDeactivateScene()
    {
        // The short delay gives the transition time to start before the menu camera animation
        // resumes and this scene is unloaded.
        yield return new WaitForSecondsRealtime(.6f);
        animeCamera.enabled = true;
        SceneManager.UnloadSceneAsync("FaceConversation", UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
    }

    public void OpenBack()
    {
        if (noInternet)
        {
            GoBack(1);
        }
        else
        {
            outObj.SetActive(true);
        }
    }

    IEnumerator LoadAudioCor()
    {
        // Waits for writeFile to finish loading so that audioLoaded is set before it is assigned
        // and played.
        yield return StartCoroutine(writeFile.loadAudio());
        source.clip = writeFile.audioLoaded;
        source.Play();
    }

    public void StartRecording()
    {
        StartCoroutine(syncCoroutineForRecord());
    }

    public void StopRecording()
    {
        Debug.Log("Out");
        StartCoroutine(stopNGoBack());
    }

    /// <summary>
    /// end stays true for two seconds, which gives the recording loop time to see it, since that
    /// loop checks the flag once per frame.
    /// </summary>
    IEnumerator stopNGoBack()
    {
        end = true;
        yield return new WaitForSecondsRealtime(2);
        end = false;
    }

    public IEnumerator syncCoroutineForRecord()
    {
        Imagem.gameObject.SetActive(false);
        // record runs until StopRecording raises end, and it writes the wav file that SendAudio
        // then waits for.
        yield return StartCoroutine(record());

        BotaoMicrofone.SetActive(false);
        microAnime.SetBool("Loading", true);

        yield return new WaitForEndOfFrame();

        yield return StartCoroutine(SendAudio());

        microAnime.SetBool("Loading", false);
        // A null clip means the request failed or the answer's status was not 200, so the
        // microphone button comes back without anything being played.
        if (clip == null)
        {
            BotaoMicrofone.SetActive(true);
            yield break;
        }
        source.Play();

        yield return new WaitForSecondsRealtime(.3f);
        BotaoMicrofone.SetActive(false);
        faceAnime.SetBool("Talking", true);

        // The talking animation runs for the clip length less half a second, counted from 0.3
        // seconds after playback began.
        yield return new WaitForSecondsRealtime(clip.length - .5f);

        faceAnime.SetBool("Talking", false);

        BotaoMicrofone.SetActive(true);
    }

    IEnumerator intent()
    {
        yield break;
    }

    IEnumerator getSessionID()
    {
        string url = "https://kakko.pandorabots.com/pandora/talk-xml";
        WWWForm form = new WWWForm();
        form.AddField("input", "anything");
        form.AddField("botid", "YOUR_BOT_ID");

        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogWarning(www.error);
            }
            else
            {
                string result = www.downloadHandler.text;
                int indexStart = result.IndexOf("custid=\"");
                // If either marker is missing, sessionID keeps its previous value.
                if (indexStart < 0) yield break;
                // 8 is the length of custid=" itself, so the remaining text starts with the id.
                // For custid="abc12"><input> this leaves abc12"><input>, and cutting at the ""><
                // found next gives abc12.
                string custid = result.Remove(0, indexStart + 8);
                int indexFinish = custid.IndexOf('\"' + ">" + '<');
                if (indexFinish < 0) yield break;
                custid = custid.Remove(indexFinish);
                sessionID = custid;
            }
        }
    }

    IEnumerator SendAudio()
    {
        // Only an answer received now sets clip again, so a failed request leaves none to play.
        clip = null;
        string path = Application.persistentDataPath + "/tempAudio.wav";
        bool foundWay = false;
        // Polls each frame until the wav written by record exists on disk.
        while (!foundWay)
        {
            if (File.Exists(path))
            {
                foundWay = true;
            }
            yield return new WaitForEndOfFrame();
        }
        WWWForm form = new WWWForm();
        using (WWW audioFile = writeFile.getAudioFile("file://" + Application.persistentDataPath + "/tempAudio.wav"))
        {
            // The recorded bytes are copied into the form before the WWW object is disposed.
            form.AddBinaryData("Arquivo", audioFile.bytes);
        }
        form.AddField("Modo", respostaIxneno.Modo);
        form.AddField("Matricula", PlayerPrefs.GetInt("IDMat"));
        form.AddField("IDUnidade", PlayerPrefs.GetInt("IDUnit"));
        using (UnityWebRequest www = UnityWebRequest.Post(this.route + "/api/chattime/recognizeAudio/YOUR_API_KEY", form))
        {
            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                Debug.Log(www.downloadHandler.text);
            }
            else
            {
                Answer lastResponse = JsonUtility.FromJson<Answer>(www.downloadHandler.text);
                // Only status 200 replaces respostaIxneno and the subtitle; any other answer is
                // ignored and leaves clip null.
                if (lastResponse.status == 200)
                {
                    respostaIxneno = lastResponse;
                    legTxt.text = lastResponse.TextoAudio;
                    Debug.Log(lastResponse.TextoAudio);
                    if (lastResponse.TextoAudio.Contains("<image>"))
                    {
                        string link_image = lastResponse.TextoAudio.Split('>')[1].Split('<')[0];
                        Debug.Log(link_image);
                        StartCoroutine(LoadImage(link_image));
                    }
                    using (WWW wwwclip = new WWW(lastResponse.url_audio))
                    {
                        yield return wwwclip;
                        clip = wwwclip.GetAudioClip();
                        clip.name = "Answer";
                        // The answer clip is assigned to the source here, and
                        // syncCoroutineForRecord starts playback.
                        source.clip = clip;
                    }

                }
            }
        }
    }

    IEnumerator record()
    {
        end = false;
        int micToUse = writeFile.CheckMicro();
        // Samples per second for every chunk; the merge below assumes all chunks and the final
        // clip share this rate.
        int frequency = 24000;

        yield return new WaitForSecondsRealtime(.1f);

        List<AudioClip> clips = new List<AudioClip>();

        // Each chunk is a non-looping 10 second buffer, so longer speech is split: when the timer
        // reaches 10, the device is stopped and a new chunk starts.
        AudioClip clipMic = Microphone.Start(Microphone.devices[micToUse], false, 10, frequency); //realiza a gravação
        clips.Add(clipMic);
        float timeRecording = 0;
        while (!end)
        {
            // Counts time in the current chunk only, and is reset with each new chunk, so after
            // the loop it holds the length of the last chunk.
            timeRecording += Time.deltaTime;
            if (timeRecording >= 10)
            {
                Microphone.End(Microphone.devices[micToUse]);
                clipMic = Microphone.Start(Microphone.devices[micToUse], false, 10, frequency); //realiza a gravação
                clips.Add(clipMic);
                timeRecording = 0;
            }
            yield return new WaitForEndOfFrame();
        }

        Microphone.End(Microphone.devices[micToUse]);

        int finalFrequency = 24000;

        AudioClip finalAudio;
        // Samples actually recorded in the last chunk. A 23.5 second recording gives three chunks,
        // so lastData is 3.5 × 24000 = 84000 and internalData is 24000 × 10 × 2 + 84000 = 564000.
        int lastData = (int)(timeRecording * finalFrequency);
        if (clips.Count > 0)
        {
            int internalData = (finalFrequency * 10 * (clips.Count - 1)) + lastData;//voltinha (10) vezes o frequency + a diferença
            if (internalData > 0)
            {
                finalAudio = AudioClip.Create("Merge", internalData, 1, finalFrequency, false);
            }
            else
            {
                // A one second clip is used when the computed length is not positive.
                finalAudio = AudioClip.Create("Merge", finalFrequency, 1, finalFrequency, false);
            }
        }
        else
        {
            finalAudio = AudioClip.Create("Merge", finalFrequency, 1, finalFrequency, false);
        }

        if (clips.Count > 0)
        {
            List<float> internalSample = new List<float>();
            // The merged samples start with one leading zero.
            internalSample.Add(0);
            for (int i = 0; i < clips.Count; i++)
            {
                if (i == clips.Count - 1)
                {
                    float[] soundFloatIndividual = new float[clips[i].samples * clips[i].channels];
                    clips[i].GetData(soundFloatIndividual, 0);

                    List<float> ListSoundIndi = new List<float>();
                    ListSoundIndi.AddRange(soundFloatIndividual);

                    int unusedSamples = finalFrequency * 10 - lastData;
                    // Trims the unfilled tail of the last 10 second buffer; with the numbers
                    // above, 240000 − 84000 = 156000 samples are removed and 84000 are kept.
                    ListSoundIndi.RemoveRange(lastData, unusedSamples);

                    Debug.Log(ListSoundIndi.Count);
                    internalSample.AddRange(ListSoundIndi);
                }
                else
                {
                    float[] soundFloatIndividual = new float[clips[i].samples * clips[i].channels];
                    clips[i].GetData(soundFloatIndividual, 0);
                    // Earlier chunks ran their full 10 seconds, so all their samples are kept.
                    internalSample.AddRange(soundFloatIndividual);
                }
            }
            finalAudio.SetData(internalSample.ToArray(), 0);
        }

        // Deleting the previous file means SendAudio, which waits for the file to exist, cannot
        // pick up the last turn's recording.
        if (File.Exists(Application.persistentDataPath + "/tempAudio.wav"))
        {
            File.Delete(Application.persistentDataPath + "/tempAudio.wav");
        }

        writeFile.CreateAudio(finalAudio); //cria o arquivo .wav
    }

    IEnumerator LoadImage(string MediaUrl)
    {
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(MediaUrl))
        {
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log(request.error);
            }
            else
            {
                // The image is shown only after a successful download, and syncCoroutineForRecord
                // hides it again when the next recording starts.
                Imagem.gameObject.SetActive(true);
                Texture2D texture = ((DownloadHandlerTexture)request.downloadHandler).texture;
                Imagem.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            }
        }
    }
}
