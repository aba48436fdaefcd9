/*
 * Eases this camera toward the player each physics step. HUDControl sets the offset dif to shift
 * the view while a game's info is shown.
 */
using UnityEngine;

public class Gamification_CameraMove : MonoBehaviour
{
    public Vector2 dif = new Vector2(0f, 0f);
    private Transform player;
    public static Gamification_CameraMove instance;
    
    void Awake()
    {
        instance = this;
        player = GameObject.Find("Player").GetComponent<Transform>();
    }
    private void FixedUpdate()
    {
        // Moves 5% of the remaining gap per step; with the camera at x 0 and the target at x 10,
        // it reaches x 0.5 after one step.
        this.transform.position = Vector2.Lerp(this.transform.position, ((Vector2)player.position + dif),0.05f);
    }
}
