/*
 * Drives the avatar customization screen. Start builds one menu row per resource pack and waits
 * for APICustomize to load the profile, then sets each pack's chosen resource from the equipped
 * list, downloads those images, and shows the coins. Opening a pack lists its options as owned,
 * chosen or locked. Choosing an owned option swaps the preview image, and choosing a locked one
 * opens the purchase dialog. EndEditing saves the chosen set through APICustomize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
public class CustomizeIxneno_Screen : MonoBehaviour
{
    [System.Serializable]
    public class Resource{
        /// <summary>
        /// Display name shown on the option.
        /// </summary>
        public string name;
        /// <summary>
        /// Resource identifier; with the pack prefix it forms group_resource keys and image file
        /// names.
        /// </summary>
        public string resource;
        public int valueThis;
    }
    [System.Serializable]
    public class ResourcePack{
        /// <summary>
        /// Group name that must match the catalog's group field and the prefix used in item keys.
        /// </summary>
        public string prephrase;
        public Sprite imgModel;
        /// <summary>
        /// Resource identifier of the selected option in this pack, not its display name.
        /// </summary>
        public string chosen;
        /// <summary>
        /// UI images that show this pack's selected picture.
        /// </summary>
        public List<UnityEngine.UI.Image> imgsToAffect;
        public List<Resource> resources;
    }
    public List<ResourcePack> resources;
    public GameObject objModel;
    public GameObject objModelOption;
    public GameObject objOption;
    public GameObject ObjEdit;
    private GameObject loadObj;
    private GameObject blockObj;
    public Transform options;
    public Sprite sprChosen;
    public Sprite sprNotChosen;
    UnityEngine.UI.Text txtCoins_01;
    UnityEngine.UI.Text txtCoins_02;
    public int coins;
    GameObject confirmScreen;
    /// <summary>
    /// Options for the pack that is open now; GoBackToMenu clears the list.
    /// </summary>
    List<CustomizeOption> customizeOptions = new List<CustomizeOption>();
    public static CustomizeIxneno_Screen instance;
    void Awake(){
        instance = this;
    }

    /// <summary>
    /// The ConfirmBuy and Block objects are found while still active and then hidden, because
    /// GameObject.Find does not return inactive objects.
    /// </summary>
    void Start(){
        confirmScreen = GameObject.Find("ConfirmBuy");
        confirmScreen.SetActive(false);
       blockObj = GameObject.Find("Block");
        blockObj.SetActive(false);
        Transform grupoEditOptions =  GameObject.Find("Group_EditOptions").transform;
        for(int i = 0, len = resources.Count; i < len; i++){
            GameObject g =   Instantiate(objModel, grupoEditOptions);
            CustoMizeItem customItem = g.GetComponent<CustoMizeItem>();
            customItem.SetInfo(resources[i].prephrase,i,resources[i].imgModel);
            
        }
        StartCoroutine(CheckItensWait());
        

    }
    /// <summary>
    /// Rebuilds every pack's option list from the catalog. Each catalog entry goes to the first
    /// pack whose prephrase equals its group, and entries with no matching group are dropped.
    /// </summary>
    public void SetListOfOptions(APICustomize.GetItensResponse[] itensResponse){

        // EMPTY RESOURCES
        foreach(ResourcePack resourcesForEach in resources){
            resourcesForEach.resources = new List<Resource>();
            resourcesForEach.resources.Clear();
        }
        foreach(APICustomize.GetItensResponse oneResponse in itensResponse){
            for(int i = 0, len = resources.Count; i < len; i++){
                if(resources[i].prephrase == oneResponse.group){
                    Resource resource = new Resource();
                    resource.name = oneResponse.appearName;
                    resource.resource = oneResponse.resourceName;
                    resource.valueThis = oneResponse.cost;
                    resources[i].resources.Add(resource);
                    // Stops the pack loop once a match has been added.
                    i = 999999;
                }
            }    
        }
    }
    /// <summary>
    /// Polls every 0.25 seconds until the profile is loaded, so this depends on APICustomize
    /// reaching checkItens or InsertNewProfile.
    /// </summary>
    IEnumerator CheckItensWait(){
        APICustomize apiC = APICustomize.instance;
        while(!apiC.checkdItens){
            yield return new WaitForSecondsRealtime(0.25f);
        }
        // resources ok

        string[] thisResources = apiC.actualItens.Split(new char[]{';'});
        for(int i = 0, len = resources.Count; i < len; i++){
            string[] splRes = thisResources[i].Split(new char[]{'_'});
            // Takes the text after the last underscore, so "Eyes_Blue" gives "Blue".
            string thisChosen = splRes[splRes.Length-1];
            resources[i].chosen = thisChosen;
        }
        // Waits for all the initial images before hiding the Load overlay.
        yield return StartCoroutine(DownloadChosens());
        coins = apiC.coins;
        txtCoins_01 = GameObject.Find("txtCoinsBack").GetComponent<UnityEngine.UI.Text>();
        txtCoins_02 = GameObject.Find("txtCoins").GetComponent<UnityEngine.UI.Text>();
        UpdateCoins();

        loadObj = GameObject.Find("Load");
        loadObj.SetActive(false);
    }

    /// <summary>
    /// Shows the Load overlay; after a confirmed save, APICustomize changes scene.
    /// </summary>
    public void EndEditing(){
        loadObj.SetActive(true);
        List<string> strings = new List<string>();
        foreach(ResourcePack thisPack in resources){
            strings.Add(thisPack.prephrase + "_" + thisPack.chosen);
        }
        APICustomize.instance.UpdateActual(strings);

    }
    /// <summary>
    /// For each pack, downloads the image of the first option whose resource equals chosen, one
    /// download at a time. A pack with no match keeps its current images.
    /// </summary>
    IEnumerator DownloadChosens(){
        for(int i = 0, len = resources.Count; i < len; i++){
            for(int j = 0, len2 = resources[i].resources.Count; j < len2; j++){
                Debug.Log(resources[i].resources[j].resource + ", " + resources[i].chosen);
                if(resources[i].resources[j].resource == resources[i].chosen){
                    yield return StartCoroutine(DownloadPhoto(i,j));
                    Debug.Log("Downloading");
                    j = 99999;
                }
            }
        }
    }
    public void UpdateCoins(){
        txtCoins_01.text = coins.ToString();
        txtCoins_02.text = coins.ToString();
    }
    /// <summary>
    /// Blocked options are skipped, so they are neither highlighted nor turned off. Chosen is
    /// updated even if the download later fails.
    /// </summary>
    public void ChoseThisOne(int group, int which){
        for(int i = 0, len = customizeOptions.Count; i < len; i++){
            if(!customizeOptions[i].CheckBlockStatus()){
            if(customizeOptions[i].indexThis == which){
                customizeOptions[i].SetThisOn();
                StartCoroutine(DownloadPhoto(group,which));
               
            }else{
                customizeOptions[i].SetThisOff();
            }
            }
        }
        resources[group].chosen = resources[group].resources[which].resource;
    }

    /// <summary>
    /// Creates one option per resource in the pack. An option whose group_resource key is not found
    /// as a substring of boughtItens is locked; otherwise the chosen one is highlighted.
    /// </summary>
    public void OpenCustomization(int index){
        objOption.SetActive(false);
        ObjEdit.SetActive(true);
        string everyItensBought = APICustomize.instance.boughtItens;
       
        for(int i = 0, len = resources[index].resources.Count; i < len; i++){
            GameObject gPh = Instantiate(objModelOption, options);
           

            CustomizeOption cust = gPh.GetComponent<CustomizeOption>();
            customizeOptions.Add(cust);
            cust.SetInfo(resources[index].resources[i].name,false,index,i);
            string thisToCheck = resources[index].prephrase + "_" + resources[index].resources[i].resource;
            if(!everyItensBought.Contains(thisToCheck)){
                cust.SetThisBlocked();

            }else if(resources[index].chosen == resources[index].resources[i].resource){
                cust.SetThisOn();
            }

            
           
        }
        
        
        
    }
    /// <summary>
    /// Shows the Block overlay during the swap. A resource of "0" clears and hides the images
    /// instead of downloading.
    /// </summary>
    IEnumerator DownloadPhoto(int group, int which){
        blockObj.SetActive(true);
        if(resources[group].resources[which].resource == "0"){
            foreach(UnityEngine.UI.Image img in resources[group].imgsToAffect){
                img.sprite = null;
                img.color = new Color(1,1,1,0);
            }
        }else{
       
        // The URL is built from ReadingFile.iploc plus prefix_resource.png, the same key form used
        // in boughtItens.
        var www = new WWW(@"http://" + ReadingFile.iploc  + "/dorreDorResources/CustomizeIxneno/" + resources[group].prephrase + "_" +  resources[group].resources[which].resource + ".png");
        yield return www;

        // assign the downloaded image to sprite; a failed download keeps the part as it is
        if(string.IsNullOrEmpty(www.error)){
            Sprite newSpr = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
            foreach(UnityEngine.UI.Image img in resources[group].imgsToAffect){
                img.sprite = newSpr;
                img.color = new Color(1,1,1,1);
            }
        }
        if(www != null){
            www.Dispose();
        }
        www = null;
        }
        blockObj.SetActive(false);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount and GetChild indices stay valid
    /// through this loop.
    /// </summary>
    public void GoBackToMenu(){
        // DESTROY OPTIONS
        int len = options.childCount;
        for( int i=0;i<len;i++){
            Destroy(options.GetChild(i).gameObject);
        }
        customizeOptions.Clear();

        objOption.SetActive(true);
        ObjEdit.SetActive(false);
    }

    /// <summary>
    /// All current options belong to the open pack, so the first option's group gives the prefix.
    /// The first option whose key matches nameItem is unlocked and selected through ChooseThis;
    /// there is no effect when nothing matches.
    /// </summary>
    public void LiberarItemComprado(string nameItem){
        // TRANSLATE NAME TO CUSTOMIZEOPTION NAMES
        string prefixo = resources[customizeOptions[0].indexgroup].prephrase + "_";
        foreach(CustomizeOption customizeOption in customizeOptions){
            string thisName = prefixo + resources[customizeOption.indexgroup].resources[customizeOption.indexThis].resource;
            Debug.Log(thisName + ", " + nameItem);
            if(thisName == nameItem){
                customizeOption.Unblock();
                customizeOption.ChooseThis();
                return;
            }
        }
    }


    /// <summary>
    /// Fills the dialog with the pack name, the option's display name, its resource and its cost.
    /// </summary>
    public void ChooseToBuyItem(int group, int which){
        confirmScreen.SetActive(true);
        confirmScreen.GetComponent<CustomizeBuyScreen>().SetInfo(resources[group].prephrase,resources[group].resources[which].name,resources[group].resources[which].resource, resources[group].resources[which].valueThis);
    }
}
