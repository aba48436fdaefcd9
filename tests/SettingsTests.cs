/*
 * Tests the settings scene's microphone list, its five-second mic test and its phone settings
 * button. OpenMics logs in with two devices, Mic A and Mic B, then writes or deletes the saved
 * index in micro.txt under the app data folder before opening Configs. The list reads that file
 * when BtnMicros opens it. Rows are AllignMicros' children in device order, and Sprite reads a
 * row's image to tell chosen from not chosen.
 */
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests;

/// <summary>The settings scene.</summary>
public class SettingsTests
{
    static string Micro => Path.Combine(App.Data, "micro.txt");
    static Transform Rows => App.Find("AllignMicros").transform;
    static string Sprite(int row) => Rows.GetChild(row).GetComponent<Image>().sprite.name;

    static void OpenMics(string saved, params (string, string)[] settings)
    {
        // Prepend puts the two-mic setting first, ahead of any extra settings such as the recorded
        // WAV.
        App.LogIn(settings: settings.Prepend(("STANDIN_MICS", "Mic A;Mic B")).ToArray());
        // Passing null deletes the file, which imitates a first run.
        if (saved == null) File.Delete(Micro); else File.WriteAllText(Micro, saved);
        App.Open("Configs");
        App.Do("click BtnMicros");
    }

    [Fact]
    public void MicListMarksTheSavedChoiceAndSavesANewOne()
    {
        OpenMics("1");
        Assert.Equal(new[] { "Mic A", "Mic B" }, Rows.Cast<Transform>().Select(r => r.GetComponentInChildren<Text>().text));
        Assert.Equal("Sprites/MicChosen", Sprite(1));
        Assert.Contains("\"micro\":\"1\"", App.Server("/api/robot/info/1001"));
        App.Do("click Micro Mic A");
        // Choosing Mic A marks row 0, unmarks row 1, writes "0" to the file and sends it to the
        // server.
        Assert.Equal("Sprites/MicChosen Sprites/MicNotChosen 0", Sprite(0) + " " + Sprite(1) + " " + File.ReadAllText(Micro));
        Assert.Contains("\"micro\":\"0\"", App.Server("/api/robot/info/1001"));
        App.Do("click BtnBack");
        Assert.True(App.Find("AllignBtns").activeSelf && App.Loaded("Config"));
    }

    [Fact]
    public void NoOrOutOfRangeSavedMicFallsBackToTheFirstAndNoMicShowsTheError()
    {
        // Joins the row count, the first row's sprite and the saved file into one string for
        // comparison.
        string Listed() => Rows.childCount + " " + Sprite(0) + " " + File.ReadAllText(Micro);
        OpenMics(null); // first run: nothing saved yet
        Assert.Equal("2 Sprites/MicChosen 0", Listed());
        File.WriteAllText(Micro, "2"); // no row has the saved index
        App.Do("click BtnBack", "click BtnMicros");
        Assert.Equal("2 Sprites/MicChosen 0", Listed());
        File.WriteAllText(Micro, "5"); // past the device count
        App.Do("click BtnBack", "click BtnMicros");
        Assert.Equal("2 Sprites/MicChosen 0", Listed());
        Environment.SetEnvironmentVariable("STANDIN_MICS", ";");
        App.Do("click BtnBack", "click BtnMicros");
        // With the device setting changed to ";", reopening the list finds no rows, shows the
        // error fully opaque and hides the test button.
        Assert.True(Rows.childCount == 0 && App.Get<Text>("txtError").color.a == 1 && !App.Find("TestMicro").activeSelf);
    }

    [Fact]
    public void MicTestRecordsFiveSecondsFromTheChosenMicAndPlaysThemBack()
    {
        OpenMics("1", ("STANDIN_MIC_WAV", ConversationTests.Tone(2)));
        App.Do("click TestMicro", "wait 1");
        // Recording uses Mic B, the index saved by OpenMics.
        Assert.True(Microphone.IsRecording("Mic B"));
        CanvasGroup panel = App.Get<CanvasGroup>("TestPanel");
        Assert.True(panel.alpha == 1 && !App.Find("TestMicro").activeSelf);
        App.Do("wait 5");
        AudioSource source = App.Get<AudioSource>("TestPanel");
        // After the five-second recording the clip plays back at 5 s long, and its loudest sample
        // lies between 0.49 and 0.5.
        Assert.True(source.isPlaying && source.clip.length == 5);
        float[] heard = new float[source.clip.samples];
        source.clip.GetData(heard, 0);
        Assert.InRange(heard.Max(), 0.49f, 0.5f);
        App.Do("wait 5.2");
        // After playback ends, the panel fades out and the test button returns.
        Assert.True(panel.alpha == 0 && App.Find("TestMicro").activeSelf);
    }

    [Fact]
    public void PhoneSettingsOpenAndBackLeavesToTheMenu()
    {
        App.LogIn();
        App.Open("Configs");
        App.Do("click BtnBluetooth", "wait 1");
        // The Bluetooth button starts an Android intent for the Bluetooth settings. Back then
        // returns to the menu, with Config and Transition both unloaded.
        Assert.Equal("Intent { act=android.settings.BLUETOOTH_SETTINGS cat=[android.intent.category.DEFAULT] flg=0x10000000 }", Phone.StartedIntents.Last());
        App.Do("click BtnBack", "wait 1.5");
        Assert.True(App.Loaded("SampleScene") && !App.Loaded("Config") && !App.Loaded("Transition"));
    }
}
