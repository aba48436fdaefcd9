using UnityEngine;
//necessario para carregar cenas
using UnityEngine.SceneManagement;
//necessario para editar textos
using UnityEngine.UI;

/// <summary>
/// Single info panel for the map. Signs fill it and the start button loads the chosen scene.
/// </summary>
public class Gamification_HUDControl : MonoBehaviour
{
    //InfoBox
    public Animator anim;
    public Text gameTitleTxt, gameDescTxt; //LUGAR ONDE SERAO INSERIDAS AS INFORMAÇÕES NA APP
    public static Gamification_HUDControl instance;

    public int sceneToLoad; // DEFINE A CENA CARREGADA
    private Gamification_GameInfo toShow; //ENGLOBA A CLASSE Gamification_GameInfo
    private Animator animeCamera;

    public void Awake()
    {
        instance = this;
        // An object named CameraMove with an Animator must exist, and its zoom bool follows the
        // panel.
        animeCamera = GameObject.Find("CameraMove").GetComponent<Animator>();
        //A CENA DEVE SER CARREGA PELA MAIN CAMERA
        if (Camera.main.name != "Main Camera") {
            Destroy(GameObject.Find("MainMenu Camera").gameObject); //Destroi cameraExtra
        }
    }

    public void ReceiveInfo (Gamification_GameInfo rInfo, int n) //RECEBE AS INFORMAÇÕES SOBRE O JOGO
    {
        Debug.Log("Scene is: " + n);
        toShow = rInfo;
        sceneToLoad = n;
        DisplayInfo();
    }
    public void DisplayInfo() //EXIBE O PAINEL QUANDO ACHAR ALGUMA SINALIZAÇÃO
    {
        // toShow is null until a sign reports, so nothing shows before then.
        if (toShow != null) {
            anim.SetTrigger("Display"); //APARECE PAINEL
            gameTitleTxt.text = toShow.gameTitle; //INSERE O TITULO
            gameDescTxt.text = toShow.gameDescription; //INSERE A DESCRIÇÃO
            //MOVE A CAMERA E O PERSONAGEM
            Gamification_CameraMove.instance.dif = new Vector2(4f, 0f);
            Gamification_PlayerMove.instance.SetAnime(true);
            animeCamera.SetBool("zoom", true);
        }
    }
    public void HideInfo() //MUDA POSIÇÃO DA CAMERA E DO PERSONAGEM
    {
        anim.SetTrigger("Hide");
        Gamification_CameraMove.instance.dif = new Vector2(0f, 0f);
        Gamification_PlayerMove.instance.SetAnime(false);
        animeCamera.SetBool("zoom", false);
    }
    public void LoadGame() //CARREGA A CENA PELO GAMEOBJECT StartBtn()
    {
        Debug.Log("Scene Loading: " + sceneToLoad);
        // Build index from the sign entered last, and HideInfo keeps it.
        SceneManager.LoadSceneAsync(sceneToLoad);
    }
}
