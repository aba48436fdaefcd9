/*
 * One selectable microphone entry; the static fields track the chosen device index and option, so
 * choosing one option deselects the previous one and saves the choice.
 */
using UnityEngine;
using UnityEngine.UI;
public class MicroOption : MonoBehaviour
{
    int thisIndexMicro;
    string nameMicro="";
    public static int chosenMic;
    public static MicroOption optionChosen;
    public void SetInfo(string name, int thisIndex){
        nameMicro = name;
        thisIndexMicro = thisIndex;
        GetComponentInChildren<Text>().text = nameMicro;
    }
    bool thisChosen;
    public void ClickOnThis(){
        SetThis(true);
    }
    /// <summary>
    /// firstTime skips deselecting the previous option, for freshly built lists; selecting an
    /// already chosen option does nothing, while deselecting only restyles it. Every new selection,
    /// first or not, is written through UpdateFile.
    /// </summary>
    public void SetThis(bool chosen, bool firstTime = false){
        MicroPhoneChoose_Contorl contorl = MicroPhoneChoose_Contorl.instance;
        if(chosen){
            if(!thisChosen){
                GetComponentInChildren<Text>().color = contorl.chosenColor;
                GetComponent<Image>().sprite = contorl.chosen;
                chosenMic = thisIndexMicro;
                if(!firstTime)
                    optionChosen.SetThis(false);
                optionChosen = this;
                thisChosen = true;
                MicroPhoneChoose_Contorl.instance.UpdateFile(thisIndexMicro.ToString());
            }
        }else{
            GetComponentInChildren<Text>().color = Color.white;
            GetComponent<Image>().sprite = contorl.notChosen;
            thisChosen = false;
        }
    }
}
