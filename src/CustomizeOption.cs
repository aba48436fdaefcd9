/*
 * Holds the state of one option button in an open pack: its indices, and whether it is locked.
 * Clicks go to the screen either to select the option or to open the purchase dialog.
 */
using UnityEngine;

public class CustomizeOption : MonoBehaviour
{
    public int indexgroup;
    public int indexThis;
    private bool chosen;
    private bool blocked;
    public void SetInfo(string name, bool chosen, int group, int thisIndex){
        GetComponentInChildren<UnityEngine.UI.Text>().text = name;
        indexgroup= group;
        indexThis = thisIndex;
    }

    /// <summary>
    /// Highlighting only; the screen's chosen field is updated separately by ChoseThisOne.
    /// </summary>
    public void SetThisOn(){
        transform.Find("Name").GetComponent<UnityEngine.UI.Text>().color = new Color(0.64f,0f,0.44f);
        GetComponent<UnityEngine.UI.Image>().sprite = CustomizeIxneno_Screen.instance.sprChosen;
    }
    public bool CheckBlockStatus(){
        return blocked;
    }
    public void SetThisOff(){
        transform.Find("Name").GetComponent<UnityEngine.UI.Text>().color = new Color(1f,1f,1f);
        GetComponent<UnityEngine.UI.Image>().sprite = CustomizeIxneno_Screen.instance.sprNotChosen;
    }

    /// <summary>
    /// Resets the dark tint from SetThisBlocked; the sprite and text color stay until the option is
    /// switched on or off.
    /// </summary>
    public void Unblock(){
        blocked = false;
        GetComponent<UnityEngine.UI.Image>().color = new Color(1f,1f,1f);
    }
    /// <summary>
    /// Uses the chosen sprite with a dark tint, so a locked option looks different from both
    /// selected and unselected ones.
    /// </summary>
    public void SetThisBlocked(){
        transform.Find("Name").GetComponent<UnityEngine.UI.Text>().color = new Color(0.64f,0f,0.44f);
         var image = GetComponent<UnityEngine.UI.Image>();
        image.sprite = CustomizeIxneno_Screen.instance.sprChosen;
       
        image.color = new Color(0.2830189f, 0.02f, 0.1996306f);
        blocked = true;
    }

    
    /// <summary>
    /// A locked option opens the purchase dialog instead of being selected.
    /// </summary>
    public void ChooseThis(){
        if(!blocked){
            CustomizeIxneno_Screen.instance.ChoseThisOne(indexgroup,indexThis);
        }else{
            CustomizeIxneno_Screen.instance.ChooseToBuyItem(indexgroup,indexThis);
        }
    }
}
