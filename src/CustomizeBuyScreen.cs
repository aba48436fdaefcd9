/*
 * The purchase confirmation dialog. SetInfo fills in the prompt and price and enables or disables
 * confirming by comparing the price with the screen's coins. Buy asks APICustomize to make the
 * purchase. When the server confirms, APICustomize calls BoughtItemReady, which unlocks and
 * selects the item, lowers the shown balance and hides the dialog.
 */
using UnityEngine;

public class CustomizeBuyScreen : MonoBehaviour
{
    public static CustomizeBuyScreen instance;
    string nameResourceToBuy;
    int coinsValue;
    public UnityEngine.UI.Text txtCoins_01;
    public UnityEngine.UI.Text txtCoins_02;
    public UnityEngine.UI.Outline outline;
    public UnityEngine.UI.Text backTxt;
    void Awake(){
        instance = this;
    }

    /// <summary>
    /// Builds the group_resource key used in boughtItens, so the same key can be appended to the
    /// owned list and matched later by LiberarItemComprado.
    /// </summary>
    public void SetInfo(string group, string nameItem, string resource, int value){
        transform.Find("txtConfirm").GetComponent<UnityEngine.UI.Text>().text =  "Do you want to buy the <b>" + group + "</b> item: <color=#C02C89>"+nameItem+"</color> ?";
        nameResourceToBuy = group + "_" + resource;
        Debug.Log(nameResourceToBuy);
        coinsValue = value;
        txtCoins_01.text = coinsValue.ToString();
        txtCoins_02.text = coinsValue.ToString();
        CustomizeIxneno_Screen customizeScreen = CustomizeIxneno_Screen.instance;
        // For example, a cost of 50 against 40 coins disables the confirm button and turns the
        // outline and label red.
        if(coinsValue > customizeScreen.coins){
            // cant buy
            transform.Find("BtnConfirm").GetComponent<UnityEngine.UI.Button>().interactable = false;
            outline.effectColor = Color.red;
            backTxt.color = Color.red;

        }else{
            transform.Find("BtnConfirm").GetComponent<UnityEngine.UI.Button>().interactable = true;
            outline.effectColor = new Color(0.22f,0.22f,0.22f,1);
            backTxt.color = new Color(0.22f,0.22f,0.22f,1);
        }
    }
    public void Buy(){
        CustomizeIxneno_Screen customizeScreen = CustomizeIxneno_Screen.instance;
        // Checks the balance again, so an out-of-date dialog state cannot start a purchase the
        // screen's balance would not cover.
        if(coinsValue <= customizeScreen.coins){
            APICustomize.instance.BuyItem(nameResourceToBuy,coinsValue);
        }
    }
    /// <summary>
    /// Lowers the screen's coins, which is a separate field from APICustomize.coins; BuyItemCor has
    /// already lowered that one.
    /// </summary>
    public void BoughtItemReady(){
        CustomizeIxneno_Screen.instance.LiberarItemComprado(nameResourceToBuy);
        CustomizeIxneno_Screen.instance.coins -= coinsValue;
        CustomizeIxneno_Screen.instance.UpdateCoins();
        gameObject.SetActive(false);
    }
    public void NotBuy(){
        gameObject.SetActive(false);
    }
}
