// The settings scene Config (4): buttons, the microphone list (prefab MicroChoose), the microphone test
// and the shell script test.
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example.Scenes
{
    public static class Config
    {
        public static void Register()
        {
            Engine.RegisterScene("Config", 4, Scene);
            Engine.RegisterPrefab("MicroChoose", () =>
            {
                GameObject row = Ui("MicroChoose", null, typeof(Image));
                row.With<Button>().onClick.AddPersistent(row.With<MicroOption>(), "ClickOnThis");
                row.With<Named>(n => n.prefix = "Micro ");
                Label("Text", row.transform);
                return row;
            });
        }

        static void Scene()
        {
            Transform canvas = Ui("Canvas - Config", null, typeof(Canvas)).transform;
            GameObject btns = Ui("AllignBtns", canvas), micros = Ui("Micros", canvas);
            ConfigController config = Go("ConfigController").With<ConfigController>(c => { c.allignBtns = btns; c.allignMicros = micros; });
            Btn("BtnMicros", btns.transform, config, "GoToMicros");
            Btn("BtnWifi", btns.transform, config, "OpenAndroidSettings", "android.settings.WIFI_SETTINGS");
            Btn("BtnBluetooth", btns.transform, config, "OpenAndroidSettings", "android.settings.BLUETOOTH_SETTINGS");
            Btn("BtnRunShell", btns.transform, Go("TestRunShell").With<TestRunShell>(), "RunShell");
            Btn("BtnBack", canvas, config, "GoBack");

            // The microphone test panel, hidden by its CanvasGroup until a test runs.
            GameObject panel = Ui("TestPanel", canvas, typeof(CanvasGroup), typeof(AudioSource));
            Label("txtTest", panel.transform);
            Ui("SliderTime", panel.transform).With<Slider>();

            // The microphone list (ConfigController.allignMicros), its error text and the test button.
            Ui("AllignMicros", micros.transform);
            Label("txtError", micros.transform, "No microphone found").color = new Color(0.4f, 0.09f, 0.06f, 0);
            micros.With<MicroPhoneChoose_Contorl>(m =>
            {
                m.chosen = Art("MicChosen");
                m.notChosen = Art("MicNotChosen");
                m.chosenColor = new Color(0.64f, 0f, 0.44f);
                m.chosenMic = ""; // as Unity serializes a string left empty in the inspector
                m.objBtnTest = Btn("TestMicro", micros.transform, panel.With<TestMicro>(), "StartTest").gameObject;
            });
        }
    }
}
