using UnityEngine;

public class Flappy_MoveObs : MonoBehaviour
{
    float speedRotate = 1f;
    private void Update()
    {
        // Speed is the spawner's speed plus the wrong-answer perk minus slow motion, times 2.5.
        // For example, a speed of 2 with perk 0.75 gives 6.875 units per second.
        transform.Translate(Vector3.left * (Flappy_Spawner.speed + Flappy_Spawner.perkSpeed - Flappy_Spawner.perkSlowMotion) * 2.5f * Time.deltaTime);
        transform.Rotate(new Vector3(0, 0, 25) * speedRotate * Time.deltaTime);
        // Past x = -10 the object returns to the pool by being deactivated.
        if (transform.position.x <= -10f)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Every reuse picks a new spin; negative values spin the other way.
        speedRotate = Random.Range(-1.5f, 1.6f);
    }

}
