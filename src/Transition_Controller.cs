using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine.SceneManagement;

public class Transition_Controller : MonoBehaviour
{
    public void StartLoadingScene(string scene)
    {
        StartCoroutine(LoadScene(scene));
    }

    /// <summary>
    /// The 0.6 second wait gives the transition animation time to cover the screen before loading
    /// starts.
    /// </summary>
    IEnumerator LoadScene(string sceneName)
    {
        yield return new WaitForSecondsRealtime(0.6f); // Espera de 0,6 segundo para cena de loading

        // Additive keeps the transition scene loaded, so its animation can play out and
        // DeactivateScene can unload it later.
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive); // Inicia carregamento da proxima cena

        operation.completed += (AsyncOperation asyncOperation) => // Quando a cena termina de carregar
        {
            // The Animator must have a bool parameter named loaded.
            GetComponent<Animator>().SetBool("loaded", true); // Se já foi carregada, volta animacao
        };

    }

    public void DeactivateScene()
    {
        SceneManager.UnloadSceneAsync("Transition", UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
    }
}
