/*
 * Plays a sleeping sprite sequence on this Image by loading numbered frames from Resources at 0.04
 * s each, looping frames 116 to 174 while clickAwake is false. StopNAwake halts that loop, sets
 * the child Animator's wakeup flag and plays frames 108 down to 0. It then removes "EffectSleep"
 * and calls WakeUpIxneno on the OpenAp attached to "Controller". The two frame players differ only
 * in the direction they count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IxnenoSleep : MonoBehaviour
{
    Image thisImg;
    public bool clickAwake;
    // Start is called before the first frame update
    void Start()
    {
        thisImg = GetComponent<Image>();
        StartCoroutine(RollImage());
    }

    public void StopNAwake()
    {
        // Stops the sleeping loop first, so it cannot keep replacing sprites while the reverse
        // sequence plays.
        StopAllCoroutines();
        GetComponentInChildren<Animator>().SetBool("wakeup",true);
        StartCoroutine(RollAwake());
    }

    IEnumerator RollAwake()
    {
        yield return runAnimeGlassNegative("Ixneno Sleeping - _00", "Sleeping", 0, 108);
        Destroy(GameObject.Find("EffectSleep"));
        GameObject.Find("Controller").GetComponent<OpenAp>().WakeUpIxneno();
    }

    IEnumerator RollImage()
    {
        while (clickAwake == false)
        {
            yield return runAnimeGlass("Ixneno Sleeping - _00", "Sleeping", 174, 116);
            yield return new WaitForEndOfFrame();
        }
    }
    IEnumerator runAnimeGlass(string nameBase, string folderName, int endframe, int startframe)
    {
        int index = startframe;
        while (index <= endframe)
        {
            string imageName;

            // Pads the index to three digits: 7 becomes "007", 42 becomes "042" and 116 stays
            // "116".
            if (index < 10)
            {
                imageName = nameBase + "00" + index.ToString();
            }
            else if (index < 100)
            {
                imageName = nameBase + "0" + index.ToString();
            }
            else
            {
                imageName = nameBase + index.ToString();
            }

            thisImg.sprite = Resources.Load<Sprite>("Mitsuku/" + folderName + "/" + imageName);
            index++;

            // A real-time wait, so the rate stays at 25 frames per second even when Time.timeScale
            // changes.
            yield return new WaitForSecondsRealtime(0.04f);
        }

    }
    IEnumerator runAnimeGlassNegative(string nameBase, string folderName, int endframe, int startframe)
    {
        int index = startframe;
        while (index >= endframe)
        {
            string imageName;

            if (index < 10)
            {
                imageName = nameBase + "00" + index.ToString();
            }
            else if (index < 100)
            {
                imageName = nameBase + "0" + index.ToString();
            }
            else
            {
                imageName = nameBase + index.ToString();
            }

            thisImg.sprite = Resources.Load<Sprite>("Mitsuku/" + folderName + "/" + imageName);
            index--;

            yield return new WaitForSecondsRealtime(0.04f);
        }

    }
}
