// Scenes of the start, login and main menu: Start (0), SampleScene (1), Login (2), Transition (3), LogOut (7),
// and the prefabs they load: MainMenu Camera, UpdateScreen/UpdateScreen, FundoFalso.
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example.Scenes
{
    public static class Menu
    {
        public static void Register()
        {
            // Start and LogOut, at indexes 0 and 7, build the same router scene. Program boots
            // index 0.
            Engine.RegisterScene("Start", 0, Router);
            Engine.RegisterScene("SampleScene", 1, SampleScene);
            Engine.RegisterScene("Login", 2, Login);
            Engine.RegisterScene("Transition", 3, Transition);
            Engine.RegisterScene("LogOut", 7, Router);
            // These prefabs are registered by name, the update screen under the path-like key
            // "UpdateScreen/UpdateScreen".
            Engine.RegisterPrefab("MainMenu Camera", () =>
            {
                GameObject cam = Go("MainMenu Camera", null, typeof(Camera), typeof(Animator));
                // The menu camera prefab is tagged MainCamera.
                cam.tag = "MainCamera";
                return cam;
            });
            Engine.RegisterPrefab("FundoFalso", () => Ui("FundoFalso", null, typeof(Image)));
            Engine.RegisterPrefab("UpdateScreen/UpdateScreen", () =>
            {
                GameObject screen = Ui("UpdateScreen");
                UpdateControl control = screen.With<UpdateControl>();
                Btn("BtnUpdate", screen.transform, control, "updateApp");
                Btn("BtnDismiss", screen.transform, control, "DontUpdate");
                return screen;
            });
        }

        static void Router()
        {
            // ReadParameters and LoginAPI share one object.
            GameObject router = Go("ReadParameters");
            router.With<ReadParameters>();
            router.With<LoginAPI>();
        }

        static void Login()
        {
            GameObject control = Go("Login");
            LoginAPI login = control.With<LoginAPI>();
            control.With<WriteFile>();
            Transform canvas = Ui("Canvas - Login", null, typeof(Animator)).transform;
            AnimeSupportLogin opening = canvas.gameObject.With<AnimeSupportLogin>();
            canvas.gameObject.With<AnimateOpening>();
            // All has a Mask, and the background, inputs and buttons go under it.
            Transform all = Ui("All", canvas, typeof(Image), typeof(Mask)).transform;
            Transform background = Ui("Background", all).transform;
            // Here trBackground is the inner Background, not All.
            SupportAnimeCall support = canvas.gameObject.With<SupportAnimeCall>(s => s.trBackground = background);
            Ui("FirstBackGround", background, typeof(Image));
            Ui("Plane", all, typeof(Image));
            Ui("Logo", all, typeof(Image));
            Ui("InputUsu", all).With<InputField>();
            Ui("InputSenha", all).With<InputField>();
            Btn("BtnLogin", all, login, "Login");
            Label("txtError", all);
            // The opening clip: its events start the opening, lay the fake background, then end it.
            Animator anim = canvas.GetComponent<Animator>();
            // The opening starts after half a second. The check skips the call if the script has
            // been destroyed by then.
            Engine.After(0.5f, true, () => { if (opening) opening.StartOpeningAnime(); });
            // Both events fire 1 s into their clips: on "opening" the fake background is laid, and
            // on "login" the opening ends.
            anim.AddEvent("opening", null, 1f, support.CreateFakeBackground);
            anim.AddEvent("login", null, 1f, opening.EndOpening);
            // The face photo.
            TakePhoto photo = Ui("PicTake", all).With<TakePhoto>(t =>
            {
                // The camera view is a RawImage whose AspectRatioFitter is handed to TakePhoto as
                // well.
                t.background = Ui("CamView", all).With<RawImage>();
                t.fit = t.background.gameObject.With<AspectRatioFitter>();
            });
            Btn("TakePic", all, photo, "CorTakePhoto");
            Label("TextTeste", all);
        }

        static void Transition()
        {
            GameObject canvas = Ui("Canvas - Transition", null, typeof(Animator));
            Transition_Controller controller = canvas.With<Transition_Controller>();
            // DeactivateScene is called half a second into the "loaded" clip.
            canvas.GetComponent<Animator>().AddEvent("loaded", true, 0.5f, controller.DeactivateScene);
        }

        static void SampleScene()
        {
            // The canvas comes first in the hierarchy, so the carousel starts before OpenAp renames Status.
            Transform canvas = Ui("Canvas", null, typeof(Animator)).transform;
            Animator anim = canvas.GetComponent<Animator>();
            // The background canvas is a separate root object, not under Canvas.
            Ui("Canvas - Background", null, typeof(Canvas), typeof(Animator));
            GameObject control = Go("Controller");
            control.With<WriteFile>();
            control.With<ChangeOrientation>();
            // The login background the menu takes over (SupportAnimeCall.EndAnimeLoad moves it).
            Transform all = Ui("All", canvas, typeof(Image), typeof(Mask)).transform;
            Transform background = Ui("Background", all).transform;
            foreach (string n in new[] { "Black", "Stars1", "Stars4" }) Ui(n, background, typeof(Image));
            // Unlike Login, trBackground here is All itself.
            SupportAnimeCall support = canvas.gameObject.With<SupportAnimeCall>(s => s.trBackground = all);
            // CameraLogOut is called 1 s into the "logOut" clip.
            anim.AddEvent("logOut", true, 1f, support.CameraLogOut);
            OpenAp open = control.With<OpenAp>(o =>
            {
                // A missing "aluno" key reads as 0, so aluno is false until it is stored as 1.
                o.aluno = PlayerPrefs.GetInt("aluno") == 1;
                o.corBaixaBateria = new Color(0.9f, 0.2f, 0.2f);
                o.batFullCharg = Art("BatFullCharg"); o.batEmptycharg = Art("BatEmptyCharg");
                o.batFullNot = Art("BatFull"); o.batEmptyNot = Art("BatEmpty");
            });
            // Status bar.
            Transform bar = Ui("StatusBar", canvas).transform;
            Ui("WifiLogo", bar, typeof(Image));
            Label("Hour", bar);
            open.imgBattery = Ui("Battery", bar).With<Image>();
            // With runs its callback before returning, so the charging sprites set on open above
            // are already there when these images take them.
            open.imgFullBattery = Ui("ImgFullB", Ui("MaskB", bar).transform).With<Image>(i => i.sprite = open.batFullCharg);
            open.imgLowBattery = Ui("ImgEmptyB", Ui("MaskB2", bar).transform).With<Image>(i => i.sprite = open.batEmptycharg);
            // The settings button carries two persistent calls, with OpenSettings added before
            // ConfigButtons.Clicked.
            Button settings = Btn("Wifi (1)", bar, open, "OpenSettings");
            settings.onClick.AddPersistent(settings.gameObject.With<ConfigButtons>(), "Clicked");
            settings.gameObject.With<Animator>();
            Btn("Close", bar, open, "CloseAplication");
            Btn("Update", bar, open, "ShowUpdateScreen");
            Btn("LogOut", bar, open, "ShowScreenLogOut");
            Transform logOut = Ui("LogOutScreen", canvas).transform;
            Btn("BtnLogOutYes", logOut, open, "LogOutSession");
            Btn("BtnLogOutNo", logOut, open, "HideScreenLogOut");
            // Volume.
            Btn("Sound", bar, open, "SetAnimeBoolInverse", "volume");
            Slider slider = Ui("SliderVolume", canvas).With<Slider>(s => s.value = 0.5f);
            // The slider passes itself to VolumeChange.
            slider.onValueChanged.AddPersistent(open, "VolumeChange", slider);
            // Plus and Minus sit at x 3 and x -3 under the slider and step it by 0.1 up or down.
            Ui("Plus", slider.transform, typeof(BoxCollider2D)).With<SliderCol>(c => c.add = 0.1f).transform.localPosition = new Vector3(3, 0);
            Ui("Minus", slider.transform, typeof(BoxCollider2D)).With<SliderCol>(c => c.add = -0.1f).transform.localPosition = new Vector3(-3, 0);
            Ui("CloseVol", canvas, typeof(BoxCollider2D)).With<CloseVol>().transform.localPosition = new Vector3(0, -4);
            VolumeSet sound = Btn("MakeSound", bar, null, null).gameObject.With<VolumeSet>();
            sound.GetComponent<Button>().onClick.AddPersistent(sound, "MakeSound");
            // The clip is 4410 mono samples at 44100 Hz, that is 0.1 s.
            sound.gameObject.With<AudioSource>(a => a.clip = AudioClip.Create("Beep", 4410, 1, 44100, false));
            // The menu carousel: the item at index 3 is the centred one.
            Ui("CenterBtns", canvas);
            Transform content = Ui("Content", canvas).transform;
            // These two arrays line up by index: items[i] is the button and calls[i] is its OpenAp
            // method, so both must keep the same length and order.
            string[] items = { "Gaming", "EditIxneno", "AppClass", "Conversation", "Configs" };
            string[] calls = { "OpenGamification", "GoToEdit", "OpenClass", "openApp", "OpenSettings" };
            for (int i = 0; i < items.Length; i++)
            {
                Button item = Btn(items[i], content, null, null);
                // The callback runs inside With during this iteration, so it reads the current i,
                // and only the first item, Gaming, gets talk set.
                RectObjAdjust adjust = item.gameObject.With<RectObjAdjust>(r => r.talk = i == 0);
                item.gameObject.With<Animator>();
                item.gameObject.With<AutoActivate>();
                // Each item first plays its press through RectObjAdjust, then calls its OpenAp
                // method.
                item.onClick.AddPersistent(adjust, "AnimePressed");
                item.onClick.AddPersistent(open, calls[i]);
                ((RectTransform)item.transform).anchoredPosition = new Vector2(-600 + 200 * i, -40);
            }
            // The spacing of 200 matches the step used to lay out the items; the rects list starts
            // empty.
            content.gameObject.With<ObjectsRect>(o => { o.rects = new System.Collections.Generic.List<RectTransform>(); o.space = 200; });
            // The status text starts as "Conversation", the item at index 3, which the layout
            // places at x 0.
            Label("Status", canvas, "Conversation");
            // This button gets speed 1.5 and its own Animator.
            Btn("Button OpenApp", canvas, open, "openApp").gameObject.With<changeSpeeedButton>(c => c.speed = 1.5f).gameObject.With<Animator>();
            // The sleeping robot: the menu's idle clip shows it 30 s after the menu opens.
            GameObject sleep = Btn("IxnenoSleep", canvas, null, null).gameObject;
            // Tapping the sleeping robot calls StopNAwake.
            IxnenoSleep sleeping = sleep.With<IxnenoSleep>();
            sleep.GetComponent<Button>().onClick.AddPersistent(sleeping, "StopNAwake");
            Ui("SleepFace", sleep.transform, typeof(Animator));
            Ui("EffectSleep", sleep.transform, typeof(Image));
            sleep.SetActive(false); // hidden until the idle clip shows it, so its Start runs then
            // 30 s into the "Open" clip, the robot is shown only if it still exists and the
            // IxnenoFace bool is false.
            anim.AddEvent("Open", true, 30f, () => { if (sleep && !anim.GetBool("IxnenoFace")) sleep.SetActive(true); });
        }
    }
}
