/*
 * Runs the main menu. Awake ensures one persistent menu camera exists and binds the background
 * canvas to it. Start and secondAwake set up the layout and start polling coroutines for
 * connectivity, clock, battery level and charging state. The public methods show or hide the
 * logout screen, set volume, change animator flags, launch another Android app, or move to another
 * scene. Logging out, or finding the login file gone on pause or resume, clears the login flag and
 * loads "LogOut", destroying the persistent camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class OpenAp : MonoBehaviour
{
    /// <summary>
    /// True only when this instance created the persistent menu camera; LogOutSessionCoroutine
    /// resets it after destroying that camera.
    /// </summary>
    public static bool cameraDonDestroy;
    Text txt;

    Animator controlAnimator;
    //Variaveis Wifi Logo
    Image ImgWifi;
    Sprite sprWithWifi;
    Sprite sprNoWifi;
    //Variaveis da Hora;
    Text hour;
    //Variaveis da Bateria
    RectTransform mask1;
    RectTransform mask1child;
    RectTransform mask2;
    RectTransform mask2child;
    //Variaveis de Logout
    public GameObject logInOut;
    //Variaveis de volume;
    public static float volumeSystem;
    Sprite spriteNoSong;
    Sprite spriteWithSong;
    Image ImageSong;

    //Trocar Cor
    public Color afterColor;
    Vector2 mousedown;
    Vector2 mouseUp;
    bool changed;
    /// <summary>
    /// When set, secondAwake skips the login-file check and applies the student layout.
    /// </summary>
    public bool aluno;

    public Sprite batEmptycharg;
    public Sprite batEmptyNot;
    public Sprite batFullCharg;
    public Sprite batFullNot;
    public Image imgFullBattery;
    public Image imgLowBattery;
    public Image imgBattery;
    public Color corBaixaBateria;
    private string sceneLoading;
    public static bool faceOpened;
    public GameObject particles;

    private void Awake()
    {
        // A Unity object converts to false when it is null, so this branch runs only when no
        // camera is found. The new camera survives scene loads, so later OpenAp instances find it
        // and skip creation.
        if (GameObject.Find("MainMenu Camera") == false)
        {
            GameObject cameraBase = Instantiate(Resources.Load<GameObject>("MainMenu Camera"));
            cameraBase.name = "MainMenu Camera";
            DontDestroyOnLoad(cameraBase);
            cameraDonDestroy = true;
        }
        else
        {
            cameraDonDestroy = false;
        }
        StartCoroutine(AdjustMenu());
        // For a student account, or when there is no login canvas, the intro is skipped. The
        // background is reparented at once and its intro-only layers are destroyed.
        if (PlayerPrefs.GetInt("aluno") == 1 || GameObject.Find("Canvas - Login") == null)
        {
            GameObject.Find("Canvas").GetComponent<SupportAnimeCall>().EndAnimeLoad();
            Transform bgTransform = GameObject.Find("Canvas - Background").transform.Find("All").Find("Background");
            Destroy(bgTransform.Find("Black").gameObject);
            Destroy(bgTransform.Find("Stars1").gameObject);
            Destroy(bgTransform.Find("Stars4").gameObject);
        }
    }


    /// <summary>
    /// Waits frame by frame until the canvas has children before stretching "All", because
    /// Transform.Find returns null while the canvas is still empty.
    /// </summary>
    IEnumerator AdjustMenu()
    {
        Canvas canvasMenu = GameObject.Find("Canvas - Background").GetComponent<Canvas>();
        canvasMenu.renderMode = RenderMode.ScreenSpaceCamera;
        // This Find succeeds because Awake has already created the camera, or found an existing
        // one, before this coroutine's first step runs.
        canvasMenu.worldCamera = GameObject.Find("MainMenu Camera").GetComponent<Camera>();
        while (canvasMenu.transform.childCount == 0)
        {
            yield return new WaitForEndOfFrame();
        }
        RectTransform allImages = canvasMenu.transform.Find("All").GetComponent<RectTransform>();
        allImages.localScale = new Vector3(1, 1, 1);
        allImages.anchorMax = new Vector2(1, 1);
        allImages.anchorMin = new Vector2(0, 0);
        allImages.anchoredPosition = new Vector2(1, 1);

    }

    void Start()
    {
        // Keeps the device screen from dimming while the menu is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        controlAnimator = GameObject.Find("Canvas").GetComponent<Animator>();
        txt = GameObject.Find("Status").GetComponent<Text>();
        logInOut = GameObject.Find("LogOutScreen");

        StartCoroutine(secondAwake());
    }
    /// <summary>
    /// Skips the opening animation; LogOutSession later re-enables the Mask turned off here.
    /// </summary>
    void DontMakeOpening()
    {
        controlAnimator.SetTrigger("DontMakeOp");
        Destroy(GameObject.Find("FirstBackGround"));
        GameObject.Find("All").GetComponent<UnityEngine.UI.Mask>().enabled = false;
    }

    IEnumerator checkFace()
    {
        GameObject.Find("InputUsu").GetComponent<InputField>().interactable = false;
        TakePhoto takePhoto = GameObject.Find("PicTake").GetComponent<TakePhoto>();
        while (true)
        {
            // Locks the user field and keeps taking photos indefinitely; after an attempt without
            // a response it waits half a second, otherwise it retries on the next frame.
            yield return StartCoroutine(takePhoto.takePhoto());
            yield return new WaitForEndOfFrame();
            if (!takePhoto.response)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
    }


    /// <summary>
    /// Runs after Start. The status coroutines start one frame apart, and the scene stored under
    /// PlayerPrefs "Cena" is read last and cleared before use, so it is acted on only once.
    /// </summary>
    IEnumerator secondAwake()
    {
        GameObject thisCanvas = GameObject.Find("All");
        WriteFile thisWriteFile = GetComponent<WriteFile>();
        if (!aluno)
        {
            thisWriteFile.checkFile();
        }
        GameObject ixnenoSleep = GameObject.Find("IxnenoSleep");
        if (ixnenoSleep != null)
        {
            ixnenoSleep.SetActive(false);
        }
        if (aluno)
        {
            differencesForStudentRobot();
        }
        // logInOut was found in Start while it was still active. GameObject.Find cannot locate it
        // once hidden, so the stored reference is what ShowScreenLogOut later uses.
        logInOut.SetActive(false);
        controlAnimator.SetBool("Open", true);

        ImgWifi = GameObject.Find("WifiLogo").GetComponent<Image>();
        sprWithWifi = Resources.Load<Sprite>("Sprites/WithWifi");
        sprNoWifi = Resources.Load<Sprite>("Sprites/NoWifi");
        StartCoroutine(CheckInternetConnection());
        yield return new WaitForEndOfFrame();
        StartCoroutine(checkHour());
        yield return new WaitForEndOfFrame();
        StartCoroutine(checkBattery());
        StartCoroutine(checkCharging());
        yield return new WaitForEndOfFrame();
        spriteNoSong = Resources.Load<Sprite>("Sprites/SemSom");
        spriteWithSong = Resources.Load<Sprite>("Sprites/Som");
        ImageSong = GameObject.Find("Sound").GetComponent<Image>();
        Destroy(GameObject.Find("TakePic"));
        string gotoScene = PlayerPrefs.GetString("Cena");
        if (!string.IsNullOrEmpty(gotoScene))
        {
            PlayerPrefs.SetString("Cena", "");
            if (gotoScene == "conversation")
            {
                ChangeToConversation();
            }
        }
    }

    /// <summary>
    /// Applies the student layout. It zeroes animator layer 4, hides the objects named MakeSound
    /// and LogOut, and moves three controls into two columns at x = -165 and 165. It then clones
    /// the status label as a "Conversation" caption for the second column.
    /// </summary>
    void differencesForStudentRobot()
    {
        controlAnimator.SetLayerWeight(4, 0);
        string[] objNames = { "MakeSound","LogOut"};
        GameObject thisobj;
        for(int x = 0; x< objNames.Length;x++)
        {
            thisobj = GameObject.Find(objNames[x]);
            thisobj.SetActive(false);
        }

        ChangePositionNNameObj("Wifi (1)", "SettingsAluno", new Vector2(-165, 0));
        ChangePositionNNameObj("Button OpenApp", "EnterCv", new Vector2(165, 0));
        ChangePositionNNameObj("Status", "settingsText", new Vector2(-165, -135));
        
        GameObject settingsText = GameObject.Find("settingsText");
        GameObject cvText = Instantiate(settingsText, settingsText.transform.parent);
        ChangePositionNNameObj(cvText.name, "cvText", new Vector2(165, -135));
        cvText.GetComponent<Text>().text = "Conversation";
    }
    void ChangePositionNNameObj(string objName, string newname, Vector2 pos)
    {
        GameObject thisObj = GameObject.Find(objName);
        thisObj.name = newname;
        // Rebind after the rename makes the Animator re-resolve its object bindings, which are
        // addressed by name.
        controlAnimator.Rebind();
        thisObj.transform.localPosition = pos;
        thisObj.transform.localScale = new Vector2(1, 1);

    }
    public void ShowUpdateScreen()
    {
        GameObject screenUpdate = Instantiate(Resources.Load<GameObject>("UpdateScreen/UpdateScreen"));
        screenUpdate.transform.parent = GameObject.Find("Canvas").GetComponent<Transform>();
        screenUpdate.transform.localScale = new Vector3(1, 1, 1);
        RectTransform screenUpdateRect = screenUpdate.GetComponent<RectTransform>();
        screenUpdateRect.anchoredPosition = new Vector2(0, 0);
        // Zero offsets put the screen's edges exactly on its anchors inside "Canvas".
        screenUpdateRect.offsetMax = new Vector2(0, 0);
        screenUpdateRect.offsetMin = new Vector2(0, 0);
    }

    /// <summary>
    /// Checks reachability only once. When offline, it shows the no-Wi-Fi sprite and holds the
    /// animator's NoWifi flag for five seconds.
    /// </summary>
    IEnumerator CheckInternetConnection()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {

            ImgWifi.sprite = sprNoWifi;
            controlAnimator.SetBool("NoWifi", true);
            yield return new WaitForSecondsRealtime(5);
            controlAnimator.SetBool("NoWifi", false);
        }
        else
        {
            ImgWifi.sprite = sprWithWifi;
        }

    }
    IEnumerator checkHour()
    {
        hour = GameObject.Find("Hour").GetComponent<Text>();
        while (true)
        {
            string time = System.DateTime.Now.ToShortTimeString();
            hour.text = time;
            // Refreshed once a minute, so the shown time can trail the clock by up to 60 s.
            yield return new WaitForSecondsRealtime(60);
        }
    }
    IEnumerator checkCharging()
    {
        // Starts true, so the first poll while not charging swaps in the not-charging sprites.
        // Sprites change only on a transition. Any status other than Charging, Full included,
        // counts as not charging.
        bool isLoad = true;

        while (true)
        {
            if (SystemInfo.batteryStatus == BatteryStatus.Charging)
            {
                if (isLoad == false)
                {
                    imgFullBattery.sprite = batFullCharg;
                    imgLowBattery.sprite = batEmptycharg;
                    isLoad = true;
                }
            }
            else
            {
                if (isLoad == true)
                {
                    imgFullBattery.sprite = batFullNot;
                    imgLowBattery.sprite = batEmptyNot;
                    isLoad = false;
                }
            }
            yield return new WaitForSecondsRealtime(1);
        }
    }
    IEnumerator checkBattery()
    {
        while (true)
        {
            // Maps a level of 0 to 1 onto an offset of 25 down to 0. At a level of 0.6 the steps
            // give 60, then 15, then -10, then 10.
            float batteryPercentage = SystemInfo.batteryLevel;
            batteryPercentage *= 100;
            batteryPercentage /= 4;
            batteryPercentage -= 25;
            batteryPercentage = -batteryPercentage;
            // The four RectTransforms are looked up again on every pass.
            mask1 = GameObject.Find("MaskB").GetComponent<RectTransform>();
            mask1child = GameObject.Find("ImgFullB").GetComponent<RectTransform>();
            mask2 = GameObject.Find("MaskB2").GetComponent<RectTransform>();
            mask2child = GameObject.Find("ImgEmptyB").GetComponent<RectTransform>();

            // Each mask moves one way and its child the opposite way, so the images stay still
            // while the visible window slides. At 0.6, mask1 sits at -10 and mask2 at 15, and the
            // two offset sizes always add up to 25.
            mask1.anchoredPosition = new Vector2(0, -batteryPercentage);
            mask1child.anchoredPosition = new Vector2(0, batteryPercentage);
            float fullEmpty = 25 - batteryPercentage;
            mask2.anchoredPosition = new Vector2(0, fullEmpty);
            mask2child.anchoredPosition = new Vector2(0, -fullEmpty);

            // Below 15 % all three battery images take the low-battery colour. batteryLevel is -1
            // where the platform cannot report it, which also lands here and makes the offset 50.
            if (SystemInfo.batteryLevel < 0.15f)
            {
                imgBattery.color = corBaixaBateria;
                imgLowBattery.color = corBaixaBateria;
                imgFullBattery.color = corBaixaBateria;
            }
            else
            {
                imgBattery.color = Color.white;
                imgFullBattery.color = Color.white;
                imgLowBattery.color = Color.white;
            }
            yield return new WaitForSecondsRealtime(120);
        }
    }
    /// <summary>
    /// Called by IxnenoSleep when its wake sequence ends. It raises the IxnenoFace animator flag
    /// and hides the sleep object two seconds later.
    /// </summary>
    public void WakeUpIxneno()
    {
        SetAnimeBool("IxnenoFace");
        StartCoroutine(waitToDestroyIxneno());
    }
    IEnumerator waitToDestroyIxneno()
    {
        yield return new WaitForSecondsRealtime(2);
        GameObject.Find("IxnenoSleep").SetActive(false);
    }

    public void OpenSettings()
    {
        ChangeToSettingsScene();
    }
    public void OpenGamification()
    {
        ChangeToGamification();
    }
    public void GoToEdit()
    {
        ChangeToEditScene();
    }
    /// <summary>
    /// Each scene change follows the same steps. It loads "Transition" additively, hands it the
    /// target scene once loading completes, then unloads "SampleScene" and its embedded objects
    /// after 0.6 s in WaitToDeactivateScene.
    /// </summary>
    void ChangeToEditScene()
    {
        SceneManager.LoadSceneAsync("Transition", LoadSceneMode.Additive).completed += (AsyncOperation asyncOperation) =>
        {
            GameObject.Find("Canvas - Transition").GetComponent<Transition_Controller>().StartLoadingScene("EditIxneno");
            StartCoroutine(WaitToDeactivateScene());
        };
    }
    void ChangeToSettingsScene()
    {
        SceneManager.LoadSceneAsync("Transition", LoadSceneMode.Additive).completed += (AsyncOperation asyncOperation) =>
        {
            GameObject.Find("Canvas - Transition").GetComponent<Transition_Controller>().StartLoadingScene("Config");
            StartCoroutine(WaitToDeactivateScene());
        };
    }
    void ChangeToGamification()
    {
        SceneManager.LoadSceneAsync("Transition", LoadSceneMode.Additive).completed += (AsyncOperation asyncOperation) =>
        {
            GameObject.Find("Canvas - Transition").GetComponent<Transition_Controller>().StartLoadingScene("Gaming");
            StartCoroutine(WaitToDeactivateScene());
        };
    }

    IEnumerator WaitToDeactivateScene()
    {
        yield return new WaitForSecondsRealtime(0.6f);
        SceneManager.UnloadSceneAsync("SampleScene", UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);

    }
    public void OpenClass()
    {
        StartCoroutine(openAppwait("com.privalor.AppClass"));
    }

    /// <summary>
    /// Only an exact 0 shows the muted icon; any other slider value shows the sound icon.
    /// </summary>
    public void VolumeChange(Slider volumeset)
    {
        volumeSystem = volumeset.value;
        if (volumeSystem == 0)
        {
            ImageSong.sprite = spriteNoSong;
        }
        else
        {
            ImageSong.sprite = spriteWithSong;
        }
    }

    public void SetAnimeBool(string name)
    {
        controlAnimator.SetBool(name, true);
    }
    public void SetAnimeBoolFalse(string name)
    {
        controlAnimator.SetBool(name, false);
    }
    /// <summary>
    /// Flips the named animator bool, so calling it twice restores the original value.
    /// </summary>
    public void SetAnimeBoolInverse(string name)
    {
        bool boolAnime = controlAnimator.GetBool(name);
        controlAnimator.SetBool(name, !boolAnime);
    }
    public void openApp()
    {
        ChangeToConversation();
    }
    public void ChangeToConversation()
    {
        // Targets "FaceConversation"; secondAwake also calls this when "Cena" held "conversation".
        SceneManager.LoadSceneAsync("Transition", LoadSceneMode.Additive).completed += (AsyncOperation asyncOperation) =>
        {
            GameObject.Find("Canvas - Transition").GetComponent<Transition_Controller>().StartLoadingScene("FaceConversation");

            StartCoroutine(WaitToDeactivateScene());
        };
    }

    /// <summary>
    /// Launches another Android app by explicit component: the given package plus Unity's default
    /// player activity, started as a new task. Exceptions while building or starting the intent are
    /// logged instead of propagating, and the activity and UnityPlayer references are disposed
    /// either way.
    /// </summary>
    IEnumerator openAppwait(string bundleid)
    {

        yield return new WaitForSecondsRealtime(0.75f);
        string classN = "com.unity3d.player.UnityPlayerActivity";

        AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");

        try
        {
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            AndroidJavaClass intentClassObject = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject component = new AndroidJavaObject("android.content.ComponentName", bundleid, classN);
            intentObject.Call<AndroidJavaObject>("setComponent", component);
            intentObject.Call<AndroidJavaObject>("addFlags", intentClassObject.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK"));

            currentActivity.Call("startActivity", intentObject);
            Debug.Log("Abrindo app: " + bundleid + "/" + classN);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Erro ao abrir app: " + e.Message);
        }

        unityClass.Dispose();
        currentActivity.Dispose();

    }

    /// <summary>
    /// Launches the package through the launch intent from the package manager instead of naming an
    /// activity. If that lookup throws, nothing is started.
    /// </summary>
    IEnumerator openAppwait2(string bundleid)
    {

        yield return new WaitForSecondsRealtime(0.75f);
        bool failed = false;
        AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject launchIntent = null;
        try
        {
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleid);
        }
        catch (System.Exception)
        {
            failed = true;
        }
        if (!failed)
        {
            currentActivity.Call("startActivity", launchIntent);
        }

        unityClass.Dispose();
        currentActivity.Dispose();
        packageManager.Dispose();
        // launchIntent stays null when the lookup threw, so it is disposed only when it was set.
        if (launchIntent != null)
        {
            launchIntent.Dispose();
        }
    }

    public void CloseAplication()
    {
        Application.Quit();
    }
    public void ShowScreenLogOut()
    {
        logInOut.SetActive(true);
    }
    public void HideScreenLogOut()
    {
        logInOut.SetActive(false);
    }
    /// <summary>
    /// Restores the Image and Mask on "All", clears the "Logado" preference and plays the logout
    /// animation. The scene switch waits 2.5 s in LogOutSessionCoroutine.
    /// </summary>
    public void LogOutSession()
    {
        GameObject.Find("All").GetComponent<Image>().enabled = true;
        GameObject.Find("All").GetComponent<Mask>().enabled = true;
        PlayerPrefs.SetInt("Logado", 0);
        SetAnimeBool("logOut");
        StartCoroutine(LogOutSessionCoroutine());
    }


    IEnumerator LogOutSessionCoroutine()
    {
        yield return new WaitForSecondsRealtime(2.5f);
        // The camera is found before the load because it survives the non-additive load of
        // "LogOut". It is destroyed once that load completes, and the flag is reset so the next
        // OpenAp creates a fresh camera.
        var thisCamera = GameObject.Find("MainMenu Camera");
        SceneManager.LoadSceneAsync("LogOut").completed += (AsyncOperation asyncOperation) =>
        {
            Destroy(thisCamera);
            cameraDonDestroy = false;
        };
    }

    /// <summary>
    /// Runs on both pause and resume; a missing login file at either point ends the session.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        WriteFile thisWriteFile = GetComponent<WriteFile>();
        if (!thisWriteFile.checkFile())
        {
            LogOutSession();
        }
    }
}
