/*
 * Runs a microphone test panel: it records five seconds from the chosen device, plays the take
 * back, then hides the panel again. The panel starts invisible and ignores clicks through its
 * CanvasGroup.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
public class TestMicro : MonoBehaviour
{
    void Start()
    {
        CanvasGroup cv = GetComponent<CanvasGroup>();
        cv.alpha = 0;
        cv.blocksRaycasts = false;
    }
    public void StartTest(){
        StartCoroutine(TestMicroCor());
    }
    IEnumerator TestMicroCor(){
        Debug.Log(MicroOption.chosenMic+", "+MicroPhoneChoose_Contorl.instance.chosenMic+", "+File.ReadAllText(Application.persistentDataPath+"/micro.txt"));
        Text txt = transform.Find("txtTest").GetComponent<Text>();
        // Cached here because Find only sees active objects, and the button is reactivated through
        // this reference at the end.
        GameObject objBtnTest = GameObject.Find("TestMicro");
        objBtnTest.SetActive(false);
        CanvasGroup cv = GetComponent<CanvasGroup>();
            cv.alpha = 1;
            cv.blocksRaycasts = true;
            txt.text = "Say something near your microphone";
            float time= 0;
            Slider sliderTime = GetComponentInChildren<Slider>();
            sliderTime.maxValue = 5;
            sliderTime.value = 0;
            // Non-looping five-second clip at 20000 Hz from the device at the index MicroOption
            // saved.
            AudioClip clip = Microphone.Start(Microphone.devices[MicroOption.chosenMic],false,5,20000);
            // Waits half a second past the clip length so the whole five seconds are captured
            // before End is called.
            while(time<5.5f){
                time+= Time.deltaTime;
                sliderTime.value = time;
                yield return new WaitForEndOfFrame();
            }
            time = 0;
            Microphone.End(Microphone.devices[MicroOption.chosenMic]);
            AudioSource source = GetComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            txt.text = "If you're hearing what you said, your microphone is working";
            // Holds the panel open for five seconds, the clip's length, while it plays back.
            while(time<5){
                time+= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
            cv.alpha = 0;
            cv.blocksRaycasts = false;
            objBtnTest.SetActive(true);
    }
}
