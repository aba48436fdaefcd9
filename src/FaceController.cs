/*
 * Any left click or tap clears OpenAp.faceOpened and unloads the "Rosto" scene with its objects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FaceController : MonoBehaviour
{
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            OpenAp.faceOpened = false;
            SceneManager.UnloadSceneAsync("Rosto", UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
        }
    }
}
