/*
 * StartOpeningAnime fires the login canvas's opening trigger and removes only the first
 * background's Image component; EndOpening then destroys the placeholder and logo objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimeSupportLogin : MonoBehaviour
{
    public void StartOpeningAnime()
    {
        GameObject.Find("Canvas - Login").GetComponent<Animator>().SetTrigger("opening");
        Destroy(GameObject.Find("FirstBackGround").GetComponent<Image>());
    }
    public void EndOpening()
    {
        Destroy(GameObject.Find("FundoFalso"));
        Destroy(GameObject.Find("Logo"));
    }
}
