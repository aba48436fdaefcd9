/*
 * Samples the first microphone into a looping clip and, each frame, publishes the peak squared
 * amplitude of the latest 128 samples through the static MicLoudness. Recording starts on enable
 * and when focus returns, and stops on disable and on focus loss. StopMicrophone clears _device,
 * which lets InitMic start again. A coroutine zeroes levelmic every half second, so between resets
 * it holds the sum of the per-frame peaks.
 */
using System.Collections;
using UnityEngine;

public class CheckVolumeChanges : MonoBehaviour
{
    public float testSound;
    public static float MicLoudness;
    private string _device;
    private AudioClip _clipRecord;
    private int _sampleWindow = 128;
    private bool _isInitialized;
    float levelmic;

    void Awake()
    {
        StartCoroutine(checklevel());
    }
    void InitMic()
    {
        if (_device == null)
        {
            _device = Microphone.devices[0];
            // Looping 999-second buffer at 44100 Hz, so the write position wraps back to zero when
            // the buffer fills.
            _clipRecord = Microphone.Start(_device, true, 999, 44100);
            Debug.Log(_clipRecord);
        }
    }
    void StopMicrophone()
    {
        Microphone.End(_device);
        _device = null;
    }
    float LevelMax()
    {
        float levelMax = 0;
        float[] waveData = new float[_sampleWindow];
        // The window ends one sample behind the write head: with the position at 1000, the read
        // covers samples 871 to 998. Below 129 the method returns 0, which happens right after
        // recording starts and after each wrap.
        int micPosition = Microphone.GetPosition(_device) - (_sampleWindow + 1);
        if (micPosition < 0)
        {
            return 0;
        }
        _clipRecord.GetData(waveData, micPosition);
        // Getting a peak on the last 128 samples
        for (int i = 0; i < _sampleWindow; i++)
        {
            float wavePeak = waveData[i] * waveData[i];
            if (levelMax < wavePeak)
            {
                levelMax = wavePeak;
            }
        }
        return levelMax;
    }
    void Update()
    {
        MicLoudness = LevelMax();
        testSound = MicLoudness;
        levelmic += testSound;
    }
    IEnumerator checklevel()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(0.5f);
            levelmic = 0;
        }
    }
    void OnEnable()
    {
        InitMic();
        _isInitialized = true;
    }
    void OnDisable()
    {
        StopMicrophone();
    }
    void OnDestory()
    {
        StopMicrophone();
    }
    void OnApplicationFocus(bool focus)
    {
        if (focus && !_isInitialized)
        {
            InitMic();
            _isInitialized = true;
        }
        if (!focus)
        {
            StopMicrophone();
            _isInitialized = false;
        }
    }
}
