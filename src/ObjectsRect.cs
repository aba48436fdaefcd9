/*
 * Runs an endless horizontal carousel of the child rects. Update rotates an item from one end of
 * the list to the other whenever the content drifts more than space from lastCheckpoint, and names
 * the item now at list index 3 in the Status text; releasing the pointer starts AdjustToCenter,
 * which snaps the content back to the nearest checkpoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ObjectsRect : MonoBehaviour
{
    public List<RectTransform> rects;
    RectTransform thisRect;
    Text txtStatus;
    bool adjusting;
    public float space;
    /// <summary>
    /// Content x at which the current item is centred; it moves by space on each rotation.
    /// </summary>
    float lastCheckpoint;
    void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
            rects.Add(transform.GetChild(i).GetComponent<RectTransform>());
        
        thisRect = GetComponent<RectTransform>();
        lastCheckpoint = thisRect.anchoredPosition.x;
        txtStatus = GameObject.Find("Status").GetComponent<Text>();
    }
    IEnumerator AdjustToCenter(){
        Vector2 lastPos = thisRect.anchoredPosition;
        float moveAmount = 99;
        // Waits for the drag's inertia to settle: it stops once the content moved 15 units or less
        // in 0.15 seconds.
        while(moveAmount>15){
            yield return new WaitForSecondsRealtime(0.15f);
            moveAmount = Vector2.Distance(lastPos,thisRect.anchoredPosition);
            lastPos = thisRect.anchoredPosition;
        }

        float yFactor = thisRect.anchoredPosition.y;
        float speed = 1;
        adjusting = true;
        // y is the current y, so this compares only x; more than half a space away means the next
        // slot is nearer, so the carousel rotates once toward it.
        if(Vector2.Distance(thisRect.anchoredPosition,new Vector2(lastCheckpoint,yFactor))>space/2){
            if(thisRect.anchoredPosition.x>lastCheckpoint)
                AdvanceObj(true);
            else
                AdvanceObj(false);
        }
        yield return new WaitForEndOfFrame();


        while(adjusting){
            if(thisRect.anchoredPosition.x==lastCheckpoint)
                break;
            Vector2 mov = Vector2.MoveTowards(thisRect.anchoredPosition, new Vector2(lastCheckpoint,yFactor), speed);
            thisRect.anchoredPosition = mov;
            // Speed starts at 1 unit per fixed step and grows by 8 per second, capped at 9.
            if(speed<9){
                speed+= 8*Time.deltaTime;
            }else{
                speed = 9;
            }
            yield return new WaitForFixedUpdate();
        }
        adjusting = false;

    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetMouseButtonDown(0)){
            // A new press cancels the snap, so the user drags freely and the threshold checks
            // below resume.
            adjusting = false;
            StopAllCoroutines();
        }
        if(Input.GetMouseButtonUp(0)){
            StartCoroutine(AdjustToCenter());
        }
        float x = thisRect.anchoredPosition.x;
        if(!adjusting){
            if(x>lastCheckpoint+space){
                AdvanceObj(true);
            }else if(x<lastCheckpoint-space){
                AdvanceObj(false);
            }
        }

    }
    void AdvanceObj(bool positive){
        if(positive){
            
            RectTransform lastLeftObj = rects[rects.Count-1];
            Vector2 lastPos = lastLeftObj.anchoredPosition;
            // Moving the last item left by space times the count puts it just before the first;
            // with 5 items 200 apart, an item at 400 goes to -600.
            lastLeftObj.anchoredPosition = new Vector2(lastPos.x-(space*rects.Count),lastPos.y);
            rects.RemoveAt(rects.Count-1);
            rects.Insert(0,lastLeftObj);
            lastCheckpoint += space;
        }else{
            RectTransform firstLeftObj = rects[0];
            Vector2 lastPos = firstLeftObj.anchoredPosition;
            firstLeftObj.anchoredPosition = new Vector2(lastPos.x+(space*rects.Count),lastPos.y);
            rects.RemoveAt(0);
            rects.Add(firstLeftObj);
            lastCheckpoint -= space;
        }
        switch(rects[3].gameObject.name){
            
            case "Conversation":
            txtStatus.text = "Conversation";
            break;
            case "Configs":
            txtStatus.text = "Settings";
            break;
            case "AppClass":
            txtStatus.text = "Go to class";
            break;
            case "EditIxneno":
            txtStatus.text = "Customize";
            break;
            case "Gaming":
            txtStatus.text = "Games";
            break;
        }
    }

}
