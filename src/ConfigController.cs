/*
 * Drives the settings screen: it swaps between the button layout and the microphone list, leaves
 * for the main scene through an additive transition scene, and opens Android system settings
 * screens. GoToMicros asks the microphone controller singleton to rebuild its list, and showMics
 * makes GoBack close that list before it ever leaves the scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConfigController : MonoBehaviour
{
    public GameObject allignBtns, allignMicros;
    bool showMics, leaving;
    void Start()
    {
        allignMicros.SetActive(false);
    }
    public void GoToMicros(){
        allignBtns.SetActive(false);
        allignMicros.SetActive(true);
        MicroPhoneChoose_Contorl.instance.ListMicros();
        showMics = true;
    }
    /// <summary>
    /// Handle of the unload wait; it is non-null only from the transition scene finishing its load
    /// until the 0.6-second wait ends.
    /// </summary>
    Coroutine running;
    public void GoBack(){
        if(showMics){
            allignBtns.SetActive(true);
            allignMicros.SetActive(false);
            showMics =false;
        }else{
            // leaving is set at the first tap, so a second tap before the transition has loaded
            // queues no other one.
            if(running==null && !leaving){
            leaving = true;
            // The transition scene must be loaded before its canvas can be found, so the
            // main-scene load and the unload of this scene are chained in the completion callback.
            SceneManager.LoadSceneAsync("Transition",LoadSceneMode.Additive).completed +=(AsyncOperation asyncOperation)=>{
                GameObject.Find("Canvas - Transition").GetComponent<Transition_Controller>().StartLoadingScene("SampleScene");
                running = StartCoroutine(WaitToDeactivateScene());
                };
            }
        }
    }
    IEnumerator WaitToDeactivateScene(){
        // Realtime wait, so the delay holds even with a zero time scale, giving the transition 0.6
        // seconds before this scene is removed.
        yield return new WaitForSecondsRealtime(0.6f);
        running=null;
        SceneManager.UnloadSceneAsync("Config", UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
    }
    public void OpenAndroidSettings(string whichSettings){
        StartCoroutine(OpenSettingsWait(whichSettings));
    }
    /// <summary>
    /// activity is passed as the Intent action string; any failure in the Java calls is logged
    /// rather than thrown.
    /// </summary>
    IEnumerator OpenSettingsWait(string activity){
        yield return new WaitForSecondsRealtime(0.8f);
        try
            {
                using
                (AndroidJavaClass _UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using
                (AndroidJavaObject _ActivityInstance = _UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                using
                (AndroidJavaClass customClass = new AndroidJavaClass("android.net.Uri"))
                using (AndroidJavaObject _IntentInstance = new AndroidJavaObject("android.content.Intent", activity))
                {
                    _IntentInstance.Call<AndroidJavaObject>("addCategory", "android.intent.category.DEFAULT");
                    // 0x10000000 is Android's FLAG_ACTIVITY_NEW_TASK.
                    _IntentInstance.Call<AndroidJavaObject>("setFlags", 0x10000000);
                    _ActivityInstance.Call("startActivity", _IntentInstance);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
    }
}
