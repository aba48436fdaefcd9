/*
 * Shows the first webcam in a RawImage and, on request, uploads three snapshots taken half a
 * second apart, displaying the server's reply. Awake sets camAvailable, which Update and the
 * capture coroutine check before using webCamTexture. Update matches the preview's aspect ratio
 * and mirroring to the feed each frame.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Scripting;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.SceneManagement;
using UnityEngine.Windows.Speech;

public class TakePhoto : MonoBehaviour
{
    private WebCamTexture webCamTexture;
    private bool camAvailable;
    private Texture defaultBackground;
    public RawImage background;
    public AspectRatioFitter fit;
    public bool response = false;


    void Awake()
    {
        defaultBackground = background.texture;
        WebCamDevice[] devices = WebCamTexture.devices;
        // Without a camera, webCamTexture stays null and camAvailable stays false, so the other
        // methods exit early.
        if (devices.Length == 0){
            camAvailable = false;
            return;
        }

        // Screen size is only a requested resolution; later code reads the real size from the
        // texture.
        webCamTexture = new WebCamTexture(devices[0].name, Screen.width, Screen.height);
        webCamTexture.Play();
        background.texture = webCamTexture;

        camAvailable = true;
    }

    void Update()
    {
        if (!camAvailable){
            return;
        }

        float ratio = (float)webCamTexture.width / webCamTexture.height;
        fit.aspectRatio = ratio;

        // A vertically mirrored feed is flipped back by scaling Y to -1.
        float scaleY = webCamTexture.videoVerticallyMirrored ? -1f : 1f;
        background.rectTransform.localScale = new Vector3(1f, scaleY, 1f);

        background.rectTransform.localEulerAngles = new Vector3(0, 0, 0);
    }

    public void CorTakePhoto()
    {
        StartCoroutine(takePhoto());
    }

    public IEnumerator takePhoto()  // Start this Coroutine on some button click
    {
        if (!camAvailable)
            yield break;
        // Each snapshot copies the current frame into a temporary texture, encodes it as PNG, then
        // destroys the texture.
        Texture2D snap = new Texture2D(webCamTexture.width, webCamTexture.height);
        snap.SetPixels(webCamTexture.GetPixels());
        snap.Apply();
        byte[] photo1 = snap.EncodeToPNG();
        Destroy(snap);

        // Realtime waits keep the half-second spacing even if Time.timeScale changes.
        yield return new WaitForSecondsRealtime(0.5f);

        snap = new Texture2D(webCamTexture.width, webCamTexture.height);
        snap.SetPixels(webCamTexture.GetPixels());
        snap.Apply();
        byte[] photo2 = snap.EncodeToPNG();
        Destroy(snap);

        yield return new WaitForSecondsRealtime(0.5f);

        snap = new Texture2D(webCamTexture.width, webCamTexture.height);
        snap.SetPixels(webCamTexture.GetPixels());
        snap.Apply();
        byte[] photo3 = snap.EncodeToPNG();
        Destroy(snap);

        WWWForm formData = new WWWForm();

        formData.AddBinaryData("foto", photo1);
        formData.AddBinaryData("foto2", photo2);
        formData.AddBinaryData("foto3", photo3);
        string url = "https://facerecognition.example/api/alexa/recognizeFace/YOUR_API_KEY";
        using (UnityWebRequest www = UnityWebRequest.Post(url, formData))
        {
            www.downloadHandler = new DownloadHandlerBuffer();

            yield return www.SendWebRequest();
            UnityEngine.Debug.Log(www.downloadHandler.text);
            // Needs an active object named TextTeste with a Text component to show the reply.
            GameObject.Find("TextTeste").GetComponent<Text>().text = www.downloadHandler.text;
        }
    }
    
  
}
