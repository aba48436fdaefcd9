/*
 * Helpers that act on other scene objects: the persistent camera's logout flag, a fake background
 * with the login animation, and moving the background into its canvas.
 */
using UnityEngine;

public class SupportAnimeCall : MonoBehaviour
{
    public Transform trBackground;

    public void CameraLogOut()
    {
        GameObject.Find("MainMenu Camera").GetComponent<Animator>().SetBool("logOut", true);
    }

    public void CreateFakeBackground()
    {
        var go = Resources.Load<GameObject>("FundoFalso");
        GameObject fakeBackground = Instantiate(go, trBackground);
        // Index 1 places the copy second among trBackground's children; the rename drops the
        // "(Clone)" suffix.
        fakeBackground.transform.SetSiblingIndex(1);
        fakeBackground.name = "FundoFalso";
        GameObject.Find("Canvas - Login").GetComponent<Animator>().SetTrigger("login");
    }

    public void EndAnimeLoad()
    {
        Transform canvasBg = GameObject.Find("Canvas - Background").transform;
        trBackground.SetParent(canvasBg);
        // Rebind makes the canvas Animator pick up the newly parented background.
        canvasBg.GetComponent<Animator>().Rebind();
    }
}
