/*
 * Pressing this object's collider starts recording on the Conversation found on "Control" and
 * shows the pressed sprite; releasing stops recording and restores the other sprite.
 */
using UnityEngine;

public class Click : MonoBehaviour
{
    public Conversation conversation;
    SpriteRenderer thisRenderer;
    public Sprite click;
    public Sprite not;

    void Start()
    {
        conversation = GameObject.Find("Control").GetComponent<Conversation>();
        thisRenderer = GetComponent<SpriteRenderer>();
    }

    void OnMouseDown()
    {
        conversation.StartRecording();
        thisRenderer.sprite = click;
    }
    private void OnMouseUp()
    {
        conversation.StopRecording();
        thisRenderer.sprite = not;
    }
}
