using UnityEngine;
//necessario para editar textos
using UnityEngine.UI;

public class Gamification_StartBtn : MonoBehaviour
{
    private Button thisBtn;

    public void Awake()
    {
        thisBtn = this.GetComponent<Button>(); //OBTEM GameObject PARA UM BOTAO(OBJETO DEVE TER O COMPONENTE BOTAO)
        // Needs a Button on this object. A click loads whatever scene the last sign set on the
        // HUD.
        thisBtn.onClick.AddListener(StartGame); //RECEBE FUNÇÃO DO BOTAO
    }

    public void StartGame()
    {
        Gamification_HUDControl.instance.LoadGame(); //INICIA JOGOO COM O GAMEOBJECT Gamification_HUDControl
    }
}
