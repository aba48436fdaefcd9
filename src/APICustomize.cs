/*
 * Keeps the player's customization profile in step with a web API: the equipped item list, the
 * owned item list and the coin balance. Every request waits on or reads settings from ReadingFile
 * and sends the stored token as a header. On start it fetches the item catalog, hands it to the
 * customize screen and then loads the profile, creating a default profile when none comes back.
 * Setting checkdItens is the signal that the screen's CheckItensWait polls for before it reads
 * actualItens and coins. Buying, saving the equipped set and granting coins each post a form and,
 * on success, update the local copies or change scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Net.Security;
using UnityEngine.SceneManagement;

public class APICustomize : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other components should only read it from Start onward.
    /// </summary>
    public static APICustomize instance;
    /// <summary>
    /// Read once in Awake; a token saved to PlayerPrefs later is not seen by this instance.
    /// </summary>
    string token;
    /// <summary>
    /// Semicolon-terminated list of equipped items in group_resource form, for example
    /// "Eyes_Blue;Face_0;".
    /// </summary>
    public string actualItens;
    public string boughtItens;
    public int  coins;
    /// <summary>
    /// Stays false until checkItens or InsertNewProfile has filled the three fields above.
    /// </summary>
    public bool checkdItens;
    /// <summary>
    /// When false, Start skips the catalog and only loads the profile.
    /// </summary>
    public bool checkItensOnStart = true;

    void Awake()
    {
        instance = this;
        token = PlayerPrefs.GetString("token");
    }
    void Start(){
        if(checkItensOnStart){
            StartCoroutine(GetItensCustomize());
        }else{
            StartCoroutine(checkItens());
        }
    }
    /// <summary>
    /// Loops until the request succeeds: a network or HTTP error waits 5 real seconds and starts a
    /// fresh copy of this coroutine. A reply with a status other than 200 ends the chain without
    /// loading the profile.
    /// </summary>
    IEnumerator GetItensCustomize(){
        // ReadingFile.route is not usable until canGo is set, so this waits one frame at a time.
        while(!ReadingFile.canGo){
            yield return new WaitForEndOfFrame();
        }
        string url = ReadingFile.route + "/api/customize/getItensCustomize";
        
        using(UnityWebRequest www = UnityWebRequest.Get(url)){
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("token", Uri.EscapeUriString(token));
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError){
                Debug.LogError(www.error);
                yield return new WaitForSecondsRealtime(5f);
                StartCoroutine(GetItensCustomize());
            }else{
                string dataD = www.downloadHandler.text;
                GlobalFunctions.CheckStatus(dataD);
                GetItens retorno = JsonUtility.FromJson<GetItens>(dataD);
                Debug.Log(dataD);

                if(retorno.status == 200){
                    // The catalog has to reach the screen before checkItens runs, because the
                    // screen's CheckItensWait reads those option lists as soon as checkdItens
                    // turns true.
                    if(CustomizeIxneno_Screen.instance != null){
                        CustomizeIxneno_Screen.instance.SetListOfOptions(retorno.response);
                    }
                    yield return new WaitForEndOfFrame();

                    StartCoroutine(checkItens());

                }

            }
        }

    }


    
        /// <summary>
        /// Loads the stored profile for the current idmatricula and idUnit. It has no retry: on a
        /// transport error checkdItens stays false.
        /// </summary>
        public IEnumerator checkItens(){
        while(!ReadingFile.canGo){
            yield return new WaitForEndOfFrame();
        }
        string url = ReadingFile.route + "/api/customize/getInfo/" + ReadingFile.idmatricula + "/" + ReadingFile.idUnit;
        Debug.Log(ReadingFile.idmatricula + ", " + ReadingFile.idUnit);
        using(UnityWebRequest www = UnityWebRequest.Get(url)){
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("token", Uri.EscapeUriString(token));
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError){
                Debug.LogError(www.error);

            }else{
                string dataD = www.downloadHandler.text;
                GlobalFunctions.CheckStatus(dataD);
                GetInfo retorno = JsonUtility.FromJson<GetInfo>(dataD);
                Debug.Log(dataD);

                // Only the first entry of the response array is used.
                if(retorno.status == 200 && retorno.response.Length > 0){
                    actualItens = retorno.response[0].actualItens;
                    boughtItens = retorno.response[0].boughtItens;
                    coins = retorno.response[0].coins;
                    checkdItens = true;
                }else if(retorno.error == ""){
                    StartCoroutine(InsertNewProfile());
                }

            }
        }

    }

    /// <summary>
    /// After any successful reply it sets the same defaults locally, without reading the response
    /// status.
    /// </summary>
    IEnumerator InsertNewProfile(){
        string url = ReadingFile.route + "/api/customize/insertNew";
        WWWForm form = new WWWForm();
        form.AddField("idUser",ReadingFile.idmatricula);
        form.AddField("idUnit", ReadingFile.idUnit);
        using(UnityWebRequest www = UnityWebRequest.Post(url, form)){
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("token", Uri.EscapeUriString(token));
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError){

                Debug.LogError(www.error);

            }else{
                string dataD = www.downloadHandler.text;
                GlobalFunctions.CheckStatus(dataD);
                // Local defaults: no coins, and the equipped and owned lists shown here, in the
                // same group_resource; format.
                coins = 0;
                actualItens = "Eyes_Blue;Cheek_Basica;Face_0;Glasses_0;";
                boughtItens = "Eyes_Blue;Eyes_Green;Eyes_Red;Eyes_Yellow;Eyes_White;Cheek_Basica;Face_0;Glasses_0;";
                checkdItens = true;

            }
        }
    }

    public void BuyItem(string itemToBuy, int coinsValue){
        StartCoroutine(BuyItemCor(itemToBuy, coinsValue));
    }
    /// <summary>
    /// Sends the whole owned list with the new item appended, not just the item. For example,
    /// "Eyes_Blue;Face_0;" plus "Glasses_2" becomes "Eyes_Blue;Face_0;Glasses_2;".
    /// </summary>
    IEnumerator BuyItemCor(string itemToBuy, int coinsValue){
        string newBoughtItens = boughtItens + itemToBuy + ";";
        string url = ReadingFile.route + "/api/customize/updateItens" ;
        WWWForm form = new WWWForm();
        form.AddField("coinsToRemove",coinsValue);
        form.AddField("itemToAdd",newBoughtItens);
        form.AddField("idUser",ReadingFile.idmatricula);
        form.AddField("idUnit", ReadingFile.idUnit);
        using(UnityWebRequest www = UnityWebRequest.Post(url, form)){
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("token", Uri.EscapeUriString(token));
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError){

                Debug.LogError(www.error);

            }else{
                string dataD = www.downloadHandler.text;

                GlobalFunctions.CheckStatus(dataD);
                BasicResponseToCheckStatus basicResponse =  JsonUtility.FromJson<BasicResponseToCheckStatus>(dataD);

                // Local state changes only after the server confirms the purchase, and then the
                // buy screen finishes the UI side.
                if(basicResponse.status == 200){
                    boughtItens = newBoughtItens;
                    coins -= coinsValue;
                    CustomizeBuyScreen.instance.BoughtItemReady();
                }

            }
        }
    }

    /// <summary>
    /// Joins the names with a trailing separator, so ["Eyes_Blue","Face_0"] becomes
    /// "Eyes_Blue;Face_0;", the same shape as actualItens.
    /// </summary>
    public void UpdateActual(List<string> itens){
        
        string thisItens = "";
        foreach(string thisone in itens){
            thisItens = thisItens + thisone + ";";
        }
        Debug.Log("Got Here");
        StartCoroutine(UpdateActualCor(thisItens));
    }

    /// <summary>
    /// Leaves the scene for SampleScene when the save is confirmed. A status other than 200 retries
    /// every 5 real seconds; a transport error only logs.
    /// </summary>
    IEnumerator UpdateActualCor(string newActual){
         string url = ReadingFile.route + "/api/customize/updateActualItens" ;
        Debug.Log("Got There");
        WWWForm form = new WWWForm();
        form.AddField("newActuals",newActual);
        form.AddField("idUser",ReadingFile.idmatricula);
        form.AddField("idUnit",ReadingFile.idUnit);
        using(UnityWebRequest www = UnityWebRequest.Post(url, form)){
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("token", Uri.EscapeUriString(token));
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError){

                Debug.LogError(www.error);

            }else{
                string dataD = www.downloadHandler.text;
                GlobalFunctions.CheckStatus(dataD);
                BasicResponseToCheckStatus basicResponse = JsonUtility.FromJson<BasicResponseToCheckStatus>(dataD);

                if(basicResponse.status == 200){
                    SceneManager.LoadSceneAsync("SampleScene");
                }else{
                    yield return new WaitForSecondsRealtime(5f);
                    StartCoroutine(UpdateActualCor(newActual));
                }

            }
        }
    }



    /// <summary>
    /// Public coroutine that callers must run with StartCoroutine. It does not change the local
    /// coins field.
    /// </summary>
    public IEnumerator GiveCoins(int coinsToAdd){
         string url = ReadingFile.route + "/api/customize/updateCoins" ;
        WWWForm form = new WWWForm();
        form.AddField("idUser",ReadingFile.idmatricula);
        form.AddField("idUnit",ReadingFile.idUnit);
        form.AddField("coinsToAdd",coinsToAdd);
        using(UnityWebRequest www = UnityWebRequest.Post(url, form)){
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("token", Uri.EscapeUriString(token));
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError){

                Debug.LogError(www.error);

            }else{
                string dataD = www.downloadHandler.text;

                GlobalFunctions.CheckStatus(dataD);
              

            }
        }
    }


    // ACTUAL RESPOSTA API
    [System.Serializable]
    public class GetInfo
    {
        public int status;
        public string error;
        public GetInfoResponse[] response;
    }
    [System.Serializable]
    public class GetInfoResponse
    {
        public int coins;
        public string actualItens;
        public string boughtItens;
    }
    [System.Serializable]
    public class BasicResponseToCheckStatus{
        public int status;
    }



    // GET ITENS RESPOSTA API
    [System.Serializable]
    public class GetItens
    {
        public int status;
        public GetItensResponse[] response;
    }
    [System.Serializable]
    public class GetItensResponse
    {
        public string appearName;
        public string resourceName;
        public string group;
        public int cost;
    }

} 
