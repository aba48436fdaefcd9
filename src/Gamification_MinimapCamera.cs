using UnityEngine;

public class Gamification_MinimapCamera : MonoBehaviour
{
    public Vector2 dif = new Vector2(0f,0f);
    private Transform player;

    void Awake()
    {
        player = GameObject.Find("Player").GetComponent<Transform>();
    }
    private void FixedUpdate()
    {
        // Eases 5% of the way to the player plus dif each physics step, like the main camera, keeping its depth.
        this.transform.position = (Vector3)Vector2.Lerp(this.transform.position, ((Vector2)player.position + dif), 0.05f) + new Vector3(0, 0, this.transform.position.z);
    }
}
