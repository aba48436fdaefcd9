/*
 * Each row in the edit menu shows one resource pack's label and image and remembers its pack
 * index; clicking it opens that pack's options on the customize screen.
 */
using UnityEngine;

public class CustoMizeItem : MonoBehaviour
{
    int indexThisResource;
    /// <summary>
    /// thisIndex is the position in CustomizeIxneno_Screen.resources, which OpenCustomization uses
    /// to pick the pack.
    /// </summary>
    public void SetInfo(string nameCustomize, int thisIndex, Sprite thisSprite){
        indexThisResource = thisIndex;
        GetComponentInChildren<UnityEngine.UI.Text>().text = nameCustomize;
        transform.Find("EditImg").GetComponent<UnityEngine.UI.Image>().sprite = thisSprite;
    }
    
    public void CustomizeThisItem(){
        CustomizeIxneno_Screen.instance.OpenCustomization(indexThisResource);
    }
}
