/*
 * Drives the player in the flying minigame. The body is frozen at a -45 degree tilt until the
 * first mouse press. After that, holding the button pushes it up and tilts it upward, and
 * releasing lets it fall and tilt down. The first press restores the saved constraints, starts the
 * UI animation and tells the spawner to count points. The static ended flag, read by the spawner,
 * gates spawning and scoring. Touching a limit ends the round and freezes time; touching a box
 * hides the box and opens a question.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Flappy_Control : MonoBehaviour
{
    Rigidbody2D thisRigidbody;
    ParticleSystem thisParticle;
    /// <summary>
    /// Static so the spawner can read it. It stays true until the first press, so nothing spawns or
    /// scores before the player starts.
    /// </summary>
    public static bool ended = true;
    bool started;

    private void Awake()
    {
        transform.rotation = Quaternion.Euler(0, 0, -45);
        StartCoroutine(WaitForStart());
    }

    private void Start()
    {
        // Picks one smoke prefab at random from the spawner's list and parents it to the player.
        // The player is created by the spawner, so the spawner instance is already set here.
        thisParticle = Instantiate(Flappy_Spawner.instance.smokes[Random.Range(0, Flappy_Spawner.instance.smokes.Count)], this.transform).GetComponent<ParticleSystem>();
    }

    IEnumerator WaitForStart()
    {
        thisRigidbody = GetComponent<Rigidbody2D>();
        // The prefab's own constraints are saved so they can be restored unchanged once the player
        // presses.
        RigidbodyConstraints2D savedConstraints = thisRigidbody.constraints;
        thisRigidbody.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY;
        while (!Input.GetMouseButton(0))
        {
            // Polls once per frame, so a button already held down, not only a fresh click, starts
            // the round.
            yield return new WaitForEndOfFrame();
        }
        thisRigidbody.constraints = savedConstraints;
        GameObject.Find("Canvas - UI").GetComponent<Animator>().SetBool("started", true);
        started = true;
        ended = false;
        Flappy_Spawner.instance.StartCountingPoints();
    }
    private void Update()
    {
        if (started)
        {
            if (Input.GetMouseButton(0))
            {
                // The force scales with frame time: at 60 fps one frame adds about 41.7 along y.
                thisRigidbody.AddForce(Vector2.up * 2500 * Time.deltaTime);
                // eulerAngles.z lies in 0 to 360, so the starting -45 reads as 315. Holding turns
                // the player up at 350 degrees per second until the angle passes 350, and
                // releasing turns it down at 90 per second until it drops below 265.
                if (transform.eulerAngles.z < 350)
                {
                    transform.Rotate(new Vector3(0, 0, 350) * Time.deltaTime);
                }
            }
            else
            {
                if (transform.eulerAngles.z > 265)
                {
                    transform.Rotate(new Vector3(0, 0, -90) * Time.deltaTime);
                }
            }

            if (Input.GetMouseButtonDown(0))
            {
                thisParticle.Play();
            }
            if (Input.GetMouseButtonUp(0))
            {
                thisParticle.Stop();
            }
        }

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "FlappyLimit")
        {
            GameObject.Find("Canvas - Ending").GetComponent<Animator>().SetBool("end", true);
            Flappy_Spawner.instance.EndFunction();
            ended = true;
            // Freezing time stops physics and every scaled wait; Flappy_EndControl sets it back to
            // 1.
            Time.timeScale = 0f;

        }
        if (collision.gameObject.tag == "FlappyBox")
        {
            // Boxes come from the pool, so the box is deactivated rather than destroyed and can be
            // handed out again.
            collision.gameObject.SetActive(false);
            Flappy_Questions.instance.ShowQuestion();
        }
    }
}
