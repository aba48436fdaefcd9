/*
 * Builds the microphone option list from the devices Unity reports and keeps the chosen index in a
 * micro.txt file under persistentDataPath. ListMicros reads that file, rebuilds one option per
 * device and selects the saved one, while every selection change passes back through UpdateFile,
 * which rewrites the file and sends the value to RobotData.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
public class MicroPhoneChoose_Contorl : MonoBehaviour
{
    public Sprite chosen, notChosen;
    public Color chosenColor;
    public GameObject objBtnTest;
    public static MicroPhoneChoose_Contorl instance;
    public string chosenMic;
    void Awake()
    {
        // Assigned in Awake so ConfigController and MicroOption can reach it through instance
        // before any Start runs.
        instance = this;
    }
    List<GameObject> objsMicros = new List<GameObject>();
    public void ListMicros(){
        Transform allign = transform.Find("AllignMicros");
        foreach(GameObject item in objsMicros)
            Destroy(item.gameObject);

        if(Microphone.devices.Length!=0){
            // Alpha 0 hides the no-device error text while keeping its colour.
            transform.Find("txtError").GetComponent<Text>().color = new Color(0.4f,0.09f,0.06f,0);
            objBtnTest.SetActive(true);
            CheckFile();
            int chosen = System.Convert.ToInt32(chosenMic);
            // A saved index past the device count resets to 0; an index equal to the count passes
            // here but matches no option, so the fallback below picks the first. For example, with
            // 2 devices a saved 5 becomes 0, while a saved 2 falls to the fallback.
            if(chosen>Microphone.devices.Length){
                chosen=0;
                UpdateFile(chosen.ToString());
            }
            MicroOption.chosenMic = chosen;
            string[] micros = Microphone.devices;
            bool chosenFounded = false;
            objsMicros.Clear();
            GameObject objMicroOpt = Resources.Load<GameObject>("MicroChoose");
            for(int i=0; i<micros.Length;i++){
                GameObject obj = Instantiate(objMicroOpt, allign);
                obj.GetComponent<MicroOption>().SetInfo(micros[i], i);
                objsMicros.Add(obj);
                if(i==chosen){
                    chosenFounded= true;
                    obj.GetComponent<MicroOption>().SetThis(true, true);
                }
            }
            if(!chosenFounded){
                objsMicros[0].GetComponent<MicroOption>().SetThis(true, true);
                UpdateFile("0");
            }
        }else{
            transform.Find("txtError").GetComponent<Text>().color = new Color(0.4f,0.09f,0.06f,1);
            objBtnTest.SetActive(false);
        }
    }
    public void UpdateFile(string newMic){
        chosenMic = newMic;
        string path = Application.persistentDataPath+"/micro.txt";
        if(File.Exists(path))
            File.Delete(path);
        File.WriteAllText(path, newMic);
        StartCoroutine(RobotData.RegisterRobotMicro(newMic));
    }
    void CheckFile(){
        string path = Application.persistentDataPath+"/micro.txt";
        if(File.Exists(path)){
            string read = File.ReadAllText(path);
            chosenMic = read;
        }else{
            File.WriteAllText(path,"0");
            chosenMic = "0";
        }
    }
    
}
