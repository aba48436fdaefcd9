/*
 * One action quits the application; the other destroys the GameObject holding this component.
 */
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;
using TMPro;
public class UpdateControl : MonoBehaviour
{
    public void updateApp()
    {
        Application.Quit();
    }
    public void DontUpdate()
    {
        Destroy(this.gameObject);
    }
}
