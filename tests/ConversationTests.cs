using System.IO;
using NAudio.Wave;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests;

/// <summary>The conversation scene.</summary>
public class ConversationTests
{
    /// <summary>A WAV for the microphones: 440 Hz at half scale.</summary>
    internal static string Tone(float seconds)
    {
        string path = Path.GetTempFileName();
        // The tone is 16 kHz, 16-bit mono, with seconds * 16000 samples, so 2 s gives 32000
        // samples.
        using (var w = new WaveFileWriter(path, new WaveFormat(16000, 16, 1)))
            for (int i = 0; i < seconds * 16000; i++) w.WriteSample(0.5f * (float)System.Math.Sin(System.Math.Tau * 440 * i / 16000));
        return path;
    }

    static Image Img(string name) => App.Get<Image>(name);
    static string Micro => Path.Combine(App.Data, "micro.txt");
    static string Leg => App.Get<Text>("txtLeg").text;

    [Fact]
    public void FaceShowsTheSavedParts()
    {
        App.LogIn();
        App.Open("Conversation");
        foreach (string part in new[] { "Left_Eye", "Right_Eye", "Bochecha", "Bochecha_Right" })
            Assert.True(Img(part).sprite != null && Img(part).color.a == 1, part);
        foreach (string part in new[] { "FeatLeft", "FeatRight", "Eyeglass" }) // Face_0, Glasses_0
            Assert.True(Img(part).sprite == null && Img(part).color.a == 0, part);
        Assert.Null(App.Find("Load"));
    }

    [Fact]
    public void HoldingTheMicrophoneSendsWhatTheChosenMicHeardAndPlaysTheAnswer()
    {
        App.LogIn(settings: new[] { ("STANDIN_MICS", "Mic A;Mic B"), ("STANDIN_MIC_WAV", Tone(2)) });
        // The choice is an index into STANDIN_MICS, so "1" picks "Mic B".
        File.WriteAllText(Micro, "1");
        App.Open("Conversation");
        App.Do("down Micro", "wait 1");
        Assert.True(Microphone.IsRecording("Mic B"));
        App.Do("wait 0.5", "up Micro", "wait 0.5");
        Assert.Matches(@"^I heard 1\.4\d? seconds, loudest 0\.50\.<image>http://\S+</image>$", Leg);
        Assert.True(App.Find("Imagem").activeSelf && Img("Imagem").sprite != null);
        AudioSource source = App.Get<AudioSource>("Audio Source");
        Assert.True(source.isPlaying && source.clip.name == "Answer");
        Animator face = App.Get<Animator>("Canvas - Conversation");
        Assert.True(face.GetBool("Talking") && !App.Find("Micro").activeSelf);
        App.Do("wait 1.5");
        Assert.True(!face.GetBool("Talking") && App.Find("Micro").activeSelf);
    }

    [Fact]
    public void FailedUploadBringsTheMicrophoneBackWithoutReplayingAnAnswer()
    {
        App.LogIn(settings: ("STANDIN_MIC_WAV", Tone(3)));
        App.Open("Conversation");
        // Kept so that the working server can be put back between the failing uploads.
        string server = System.Environment.GetEnvironmentVariable("STANDIN_SERVER");
        Animator face = App.Get<Animator>("Canvas - Conversation");
        void Talk() => App.Do("down Micro", "wait 0.6", "up Micro", "wait 0.5");
        System.Environment.SetEnvironmentVariable("STANDIN_SERVER", "http://127.0.0.1:1"); // unreachable
        Talk(); // the first recording
        Assert.True(App.Find("Micro").activeSelf && !face.GetBool("Talking"));
        System.Environment.SetEnvironmentVariable("STANDIN_SERVER", server);
        Talk();
        App.Do("wait 1");
        System.Environment.SetEnvironmentVariable("STANDIN_SERVER", "http://127.0.0.1:1");
        Talk(); // after an answer
        Assert.True(App.Find("Micro").activeSelf && !face.GetBool("Talking") && !App.Get<AudioSource>("Audio Source").isPlaying);
    }

    [Fact]
    public void QuietTalkOnAStaleMicChoiceUsesTheFirstMicAndShowsNoImage()
    {
        App.LogIn();
        // There are fewer than three microphones, so index 2 is stale; the scene rewrites it as
        // "0".
        File.WriteAllText(Micro, "2");
        App.Open("Conversation");
        App.Do("down Micro", "wait 0.6", "up Micro", "wait 0.5");
        Assert.Equal("0", File.ReadAllText(Micro));
        // No STANDIN_MIC_WAV is set here, so the microphone hears only silence.
        Assert.Matches(@"^I heard nothing in 0\.\d+ seconds\.$", Leg);
        Assert.False(App.Find("Imagem").activeSelf);
    }

    [Fact]
    public void SubtitleTogglesWithACooldownAndBackAsksBeforeLeaving()
    {
        App.LogIn();
        App.Open("Conversation");
        Animator face = App.Get<Animator>("Canvas - Conversation");
        // The second click falls inside the cooldown and is ignored, so the subtitle stays on.
        App.Do("click BtnLeg", "click BtnLeg");
        Assert.True(face.GetBool("leg") && Img("BtnLeg").sprite.name == "Sprites/LegOn");
        // Waiting 1 s lets the cooldown pass, so this click turns the subtitle off.
        App.Do("wait 1", "click BtnLeg");
        Assert.True(!face.GetBool("leg") && Img("BtnLeg").sprite.name == "Sprites/LegOff");
        App.Do("click BtnBack");
        Assert.True(App.Find("Sair").activeSelf);
        App.Do("click BtnNo");
        Assert.False(App.Find("Sair").activeSelf);
        App.Do("click BtnBack", "click BtnYes", "wait 2");
        Assert.True(App.Loaded("SampleScene") && !App.Loaded("FaceConversation"));
    }

    [Fact]
    public void OfflineShowsTheErrorAndBackLeavesAtOnce()
    {
        App.LogIn(settings: ("STANDIN_OFFLINE", "1"));
        App.Open("Conversation");
        Assert.True(App.Find("txtError").activeSelf);
        App.Do("click BtnBack");
        // When offline, Back leaves without showing the confirmation.
        Assert.False(App.Find("Sair").activeSelf);
        App.Do("wait 2");
        Assert.True(App.Loaded("SampleScene"));
    }

    [Fact]
    public void MicLevelIsThePeakOfTheLatestSamples()
    {
        App.LogIn(settings: ("STANDIN_MIC_WAV", Tone(3)));
        App.Open("Conversation");
        Assert.InRange(CheckVolumeChanges.MicLoudness, 0.24f, 0.25f);
        App.Do("wait 2");
        Assert.Equal(0f, CheckVolumeChanges.MicLoudness);
        App.Do("pause", "resume", "wait 0.1"); // the microphone starts again, hearing the tone anew
        Assert.InRange(CheckVolumeChanges.MicLoudness, 0.24f, 0.25f);
    }
}
