/*
 * Checks the main menu scene and the Login scene's face photo. Environment settings passed to
 * App.LogIn or App.Start set the battery, network, installed apps, camera image and a pending
 * screen. Engine exposes the log and quit requests, and Phone records the intents, toasts and
 * dialogs the app asked for. Each test logs in again instead of sharing menu state. The student
 * layout test sets the aluno preference and logs in by hand, and the photo test starts at scene 0
 * with a generated picture.
 */
using System;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The main menu and the face photo on the Login scene.</summary>
    public class MenuTests
    {
        [Fact]
        public void StatusBarShowsWifiClockAndBattery()
        {
            // The time is read both before and after login, so a minute turning during the call
            // still matches one of them.
            string before = DateTime.Now.ToShortTimeString();
            App.LogIn(settings: ("STANDIN_BATTERY", "0.5"));
            Assert.Equal("Sprites/WithWifi", App.Get<Image>("WifiLogo").sprite.name);
            Assert.Contains(App.Get<Text>("Hour").text, new[] { before, DateTime.Now.ToShortTimeString() }); // the minute may turn meanwhile
            // At a charge of 0.5 the two battery masks sit at -12.5 and 12.5.
            Assert.Equal(new Vector2(0, -12.5f), ((RectTransform)App.Find("MaskB").transform).anchoredPosition);
            Assert.Equal(new Vector2(0, 12.5f), ((RectTransform)App.Find("MaskB2").transform).anchoredPosition);
            Assert.Equal(Color.white, App.Get<Image>("Battery").color);
            Assert.Equal("Sprites/BatFull", App.Get<Image>("ImgFullB").sprite.name);

            // A low charge while charging tints the battery and shows the charging sprite. Going
            // offline sets NoWifi on the canvas, and it clears after five seconds.
            App.LogIn(settings: new[] { ("STANDIN_BATTERY", "0.1,charging"), ("STANDIN_OFFLINE", "1") });
            Assert.Equal("Sprites/NoWifi", App.Get<Image>("WifiLogo").sprite.name);
            Animator canvas = App.Get<Animator>("Canvas");
            Assert.True(canvas.GetBool("NoWifi"));
            Assert.NotEqual(Color.white, App.Get<Image>("Battery").color);
            Assert.Equal("Sprites/BatFullCharg", App.Get<Image>("ImgFullB").sprite.name);
            App.Do("wait 5");
            Assert.False(canvas.GetBool("NoWifi"));
        }

        [Fact]
        public void DraggingTheCarouselWrapsItemsAndNamesTheCentredOne()
        {
            App.LogIn();
            // A drag of 250 centres Go to class at full scale and shrinks Conversation below 0.8.
            // Further drags of -450 and 650 reach Settings and then Customize.
            App.Do("drag Content 250", "wait 1");
            Assert.Equal("Go to class", App.Get<Text>("Status").text);
            Assert.Equal(1f, App.Find("AppClass").transform.localScale.x, 2);
            Assert.True(App.Find("Conversation").transform.localScale.x < 0.8f);
            App.Do("drag Content -450", "wait 1");
            Assert.Equal("Settings", App.Get<Text>("Status").text);
            App.Do("drag Content 650", "wait 1");
            Assert.Equal("Customize", App.Get<Text>("Status").text);
        }

        [Fact]
        public void MenuItemsOpenTheirScreensThroughTheTransition()
        {
            App.LogIn();
            // Configs first loads Transition. About two seconds later only Config remains, with
            // the menu and the transition unloaded.
            App.Do("click Configs", "wait 0.1");
            Assert.True(App.Loaded("Transition"));
            App.Do("wait 2");
            Assert.True(App.Loaded("Config"));
            Assert.False(App.Loaded("SampleScene"));
            Assert.False(App.Loaded("Transition"));

            // A pending conversation screen sends a fresh boot to FaceConversation, and Cena ends
            // up empty.
            App.LogIn(settings: ("STANDIN_INTENT_SCREEN", "conversation"));
            Engine.Boot(0);
            App.Do("wait 3");
            Assert.True(App.Loaded("FaceConversation"));
            Assert.Equal("", PlayerPrefs.GetString("Cena"));
        }

        [Fact]
        public void OtherAppsOpenOnThePhone()
        {
            App.LogIn();
            App.Do("click AppClass", "wait 1");
            // Without the app installed, the launch logs an error instead of starting an intent.
            Assert.Contains(Engine.Log, l => l.StartsWith("Error: Erro ao abrir app"));

            App.LogIn(settings: ("STANDIN_APPS", "com.privalor.AppClass"));
            App.Do("click AppClass", "wait 1");
            // With the package listed, the click starts exactly one intent naming its
            // UnityPlayerActivity. Two more successful launches bring the count to three; missing
            // packages return false and add none.
            Assert.Contains("cmp=com.privalor.AppClass/com.unity3d.player.UnityPlayerActivity", Assert.Single(Phone.StartedIntents));
            Assert.True(AndroidAppLauncher.LaunchApp("com.privalor.AppClass"));
            Assert.False(AndroidAppLauncher.LaunchApp("com.missing"));
            Assert.True(AndroidAppLauncher.LaunchAppActivity("com.privalor.AppClass", "Main"));
            Assert.False(AndroidAppLauncher.LaunchAppActivity("com.missing", "Main"));
            Assert.Equal(3, Phone.StartedIntents.Count);
            AndroidAppLauncher.ShowToast("Hello");
            AndroidAppLauncher.ShowNativeDialog("Title", "Body");
            AndroidAppLauncher.SendAppToBackground();
            Engine.Frame(); // the UI thread runs what was posted to it
            Assert.Equal("Hello", Assert.Single(Phone.Toasts));
            Assert.Equal("Title - Body", Assert.Single(Phone.Dialogs));
            Assert.True(Phone.InBackground);
        }

        [Fact]
        public void VolumeSliderSetsTheVolumeAndTheSoundSprite()
        {
            App.LogIn();
            // The slider at 0 mutes and shows the silent sprite. From 0.5, two Plus presses reach
            // 0.7, so each press adds 0.1, and one Minus brings the test sound to 0.6.
            App.Do("slide SliderVolume 0");
            Assert.Equal(0f, OpenAp.volumeSystem);
            Assert.Equal("Sprites/SemSom", App.Get<Image>("Sound").sprite.name);
            App.Do("slide SliderVolume 0.5", "down Plus", "up Plus", "down Plus", "up Plus");
            Assert.Equal(0.7f, OpenAp.volumeSystem, 3);
            Assert.Equal("Sprites/Som", App.Get<Image>("Sound").sprite.name);
            App.Do("down Minus", "click MakeSound", "wait 0.05");
            Assert.Equal(0.6f, App.Get<AudioSource>("MakeSound").volume, 3);
            Assert.True(App.Get<AudioSource>("MakeSound").isPlaying);
            App.Do("click Sound");
            // Clicking Sound sets the volume flag that opens the panel, and a pointer down on
            // CloseVol clears it.
            Assert.True(App.Get<Animator>("Canvas").GetBool("volume"));
            App.Do("down CloseVol");
            Assert.False(App.Get<Animator>("Canvas").GetBool("volume"));
        }

        [Fact]
        public void SleepingRobotRollsAndWakesUp()
        {
            App.LogIn();
            Assert.False(App.Find("IxnenoSleep").activeSelf);
            // After 29 idle seconds the sleeping robot appears. Its frames advance in name order,
            // so a later frame's name compares greater.
            App.Do("wait 29");
            Assert.True(App.Find("IxnenoSleep").activeSelf);
            App.Do("wait 1");
            string frame = App.Get<Image>("IxnenoSleep").sprite.name;
            App.Do("wait 0.5");
            Assert.True(string.CompareOrdinal(App.Get<Image>("IxnenoSleep").sprite.name, frame) > 0, frame);
            // A tap jumps the animation to frame 00068 within two seconds. The sleep effect is
            // then destroyed, the face flag is set, and the overlay hides two seconds after that.
            App.Do("click IxnenoSleep", "wait 2");
            Assert.Equal("Mitsuku/Sleeping/Ixneno Sleeping - _00068", App.Get<Image>("IxnenoSleep").sprite.name);
            App.Do("wait 4");
            Assert.Null(App.Find("EffectSleep"));
            Assert.True(App.Get<Animator>("Canvas").GetBool("IxnenoFace"));
            App.Do("wait 2");
            Assert.False(App.Find("IxnenoSleep").activeSelf);
        }

        [Fact]
        public void UpdatePromptDismissesOrQuits()
        {
            App.LogIn();
            App.Do("click Update", "wait 0.1");
            // The update prompt is created under Canvas. Dismiss destroys it, and both its update
            // button and Close request quitting.
            Assert.Equal("Canvas", App.Find("UpdateScreen(Clone)").transform.parent.name);
            App.Do("click BtnDismiss", "wait 0.1");
            Assert.Null(App.Find("UpdateScreen(Clone)"));
            App.Do("click Update", "click BtnUpdate");
            Assert.True(Engine.QuitRequested);
            App.LogIn();
            App.Do("click Close");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void StudentRobotGetsItsLayout()
        {
            App.Start(0);
            PlayerPrefs.SetInt("aluno", 1);
            // Logging in as 1002 with aluno set gives the student layout: sound and logout hidden,
            // settings and conversation side by side.
            App.Do("type InputUsu 1002", "type InputSenha aluno", "click BtnLogin", "wait 1.5");
            Assert.False(App.Find("MakeSound").activeSelf);
            Assert.False(App.Find("LogOut").activeSelf);
            Assert.Equal(new Vector3(-165, 0), App.Find("SettingsAluno").transform.localPosition);
            Assert.Equal(new Vector3(165, 0), App.Find("EnterCv").transform.localPosition);
            Assert.Equal(new Vector3(165, -135), App.Find("cvText").transform.localPosition);
            Assert.Equal("Conversation", App.Get<Text>("cvText").text);
            Assert.Equal(0f, App.Get<Animator>("Canvas").GetLayerWeight(4));
            App.Do("drag Content 250", "wait 1");
            Assert.Equal("Go to class", App.Get<Text>("settingsText").text);
            // Only the prefix is checked, so any logged line starting with Exception fails the
            // test.
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void FacePhotoSendsThreeFramesAndShowsTheReply()
        {
            string png = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "camera.png");
            var picture = new Texture2D(64, 48);
            // A blank 64x48 PNG in the temp folder serves as the camera image. The view's aspect
            // ratio follows its width over height, 64/48 ≈ 1.333.
            System.IO.File.WriteAllBytes(png, picture.EncodeToPNG());
            App.Start(0, ("STANDIN_CAMERA", png));
            Assert.Equal(64f / 48f, App.Get<AspectRatioFitter>("CamView").aspectRatio, 3);
            App.Do("click TakePic", "wait 1.1");
            // The reply shown reports status 200, three photos of the same size and identical
            // content.
            Assert.Equal("{\"status\":200,\"photos\":3,\"sizes\":[\"64x48\",\"64x48\",\"64x48\"],\"same\":true}", App.Get<Text>("TextTeste").text);
        }
    }
}
