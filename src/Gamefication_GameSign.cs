using UnityEngine;

/// <summary>
/// Map sign that shows its game's info while the object named Player stands inside its trigger.
/// </summary>
public class Gamefication_GameSign : MonoBehaviour
{
    private Animator anim;
    public int sceneNumber;    // DEFINE O NUMERO DA CENA A SER CARREGADA
    private bool isShowing;
    public Gamification_GameInfo thisInfo; // ENGLOBA A CLASSE Gamification_GameInfo

    //DESCOBRE SE O PERSONAGEM ENCOSTOU NO PLACA
    public void OnTriggerEnter2D(Collider2D info)
    {
        // Match is by object name, so the character must be named exactly "Player".
        if (info.name == "Player")
        { //checa se o colisor que entrou é o do personagem
            // isShowing stops a repeated enter from resending the info before an exit.
            if (!isShowing)
            {
                Gamification_HUDControl.instance.ReceiveInfo(thisInfo, sceneNumber);
                isShowing = true;
            }
        }
    }
    public void OnTriggerStay2D() { }
    //DESCOBRE SE O PERSONAGEM SAIU DE CIMA PLACA
    public void OnTriggerExit2D(Collider2D info)
    {
        if (info.name == "Player")
        { //checa se o colisor que saiu é o do personagem
            if (isShowing)
            {
                Gamification_HUDControl.instance.HideInfo();
                isShowing = false;
            }
        }
    }
}
