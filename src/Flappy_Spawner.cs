/*
 * Runs a round of the flying minigame. It creates the player, holds the static speed values that
 * obstacles read, and spawns columns of pooled objects while Flappy_Control.ended is false. Each
 * column follows a five-slot layout, and the delay between columns shrinks as speed climbs toward
 * 3. Question boxes appear only after more than five columns without one and not while the
 * wrong-answer effect is on. Points tick up once a second from the first press. At the end they
 * are converted into coins, added to coins won from right answers and sent through APICustomize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Flappy_Spawner : MonoBehaviour
{
    [System.Serializable]
    public class ListOfObjects
    {
        /// <summary>
        /// Five codes per entry, one per lane from bottom to top. 0 leaves the lane empty, 2 places
        /// the question box from pool 1, and any other n takes an object from pool n-1.
        /// </summary>
        public List<int> objects;
    }

    public static Flappy_Spawner instance;
    /// <summary>
    /// Statics read by every moving obstacle. speed is reset to 1 when a round starts and on restart.
    /// </summary>
    public static float speed = 1f;
    /// <summary>
    /// Added to obstacle speed while the wrong-answer blur plays.
    /// </summary>
    public static float perkSpeed = 0f;
    /// <summary>
    /// Subtracted from obstacle speed and from the spawn delay computed in SpawnObjects.
    /// </summary>
    public static float perkSlowMotion = 0f;

    public GameObject playerPrefab;
    GameObject objPlayerActive;

    public List<ListOfObjects> listOfObjects;
    public List<GameObject> smokes;

    public GameObject objCoin;
    /// <summary>
    /// Coin objects earned from right answers. Their count is added to the payout at the end, and
    /// they are destroyed then.
    /// </summary>
    List<GameObject> coinsObjs;

    Animator animeThis;

    bool wrongAnime;
    /// <summary>
    /// Counts columns spawned since the last box; another box is allowed only once this exceeds 5.
    /// </summary>
    int levelsSinceQuestion;

    int points;

    private void Awake()
    {
        instance = this;
    }
    private void Start()
    {
        // Each round starts as RestartLevel leaves one: base speed, no perk, nothing moving before the first press.
        speed = 1f;
        perkSpeed = 0f;
        Flappy_Control.ended = true;
        objPlayerActive = Instantiate(playerPrefab);
        objPlayerActive.transform.position = new Vector2(-6.5f, 0);
        StartCoroutine(SpawnObjects());

        animeThis = this.GetComponent<Animator>();
        coinsObjs = new List<GameObject>();
    }

    public void StartCountingPoints()
    {
        StartCoroutine(CountPoints());
    }

    /// <summary>
    /// The wait uses scaled time, so counting pauses while time is frozen. The loop exits once
    /// ended is true, and the next player's first press starts a new counter.
    /// </summary>
    IEnumerator CountPoints()
    {
        Text txtPoints = GameObject.Find("Points").GetComponent<Text>();
        txtPoints.text = "0";
        while (!Flappy_Control.ended)
        {
            points += 1;
            txtPoints.text = points.ToString();
            yield return new WaitForSeconds(1);
        }
    }

    private void Update()
    {
        if (!Flappy_Control.ended)
        {

            if (speed < 3f)
            {
                // Adds 1 per 30 seconds of game time, so speed goes from 1 to about the cap of 3
                // in roughly a minute.
                speed += Time.deltaTime / 30;
            }
        }
    }

    IEnumerator SpawnObjects()
    {
        yield return new WaitForEndOfFrame();
        int lastOneDecided = 0;
        Flappy_Pooling pooling = Flappy_Pooling.instance;
        while (true)
        {
            if (!Flappy_Control.ended)
            {

                // The wait between columns is 4 minus this value. At speed 1 it is 3 s, at speed
                // 2.5 it is 1.5 s, and from speed 3 on it stays at 1 s, with perkSlowMotion added
                // each time.
                float timeToWait = 1 * speed;

                if (timeToWait > 3)
                {
                    timeToWait = 3;
                }
                timeToWait -= perkSlowMotion;

                int rand = Random.Range(0, listOfObjects.Count);
                // Avoids repeating the previous layout by stepping to the next one and wrapping to
                // 0. With a single layout, that layout is always used.
                if(rand == lastOneDecided)
                {
                    rand += 1;
                }
                if(rand >= listOfObjects.Count)
                {
                    rand = 0;
                }
                for (int i = 0; i < 5; i++)
                {
                    int whatToActivate = listOfObjects[rand].objects[i];
                    switch (whatToActivate)
                    {
                        case 0:
                            break;
                        case 2:
                            if (!wrongAnime && levelsSinceQuestion > 5)
                            {
                                GameObject clone2 = pooling.GetPooledObject(whatToActivate-1);
                                clone2.SetActive(true);
                                clone2.transform.position = new Vector3(10, -4 + (2 * i));
                                // The counter resets only when a box is actually placed, so
                                // columns that skip their box keep the count rising.
                                levelsSinceQuestion = 0;
                            }
                            break;
                        default:
                            GameObject clone = pooling.GetPooledObject(whatToActivate - 1);
                            clone.SetActive(true);
                            clone.transform.position = new Vector3(10, -4 + (2 * i));
                            break;
                    }
                }
                levelsSinceQuestion += 1;
                lastOneDecided = rand;
                yield return new WaitForSeconds(4 - timeToWait);
            }
            else
            {
                // While the round is over, polls once per frame instead of spawning.
                yield return new WaitForEndOfFrame();
            }
        }
    }
    public void EndFunction()
    {
        GameObject.Find("Score").GetComponent<Text>().text = "You scored " + points + " points";
        // One coin per 80 points by integer division, so 250 points give 3, plus one coin per
        // right answer.
        int coins = points / 80;
        coins += coinsObjs.Count;
        foreach(GameObject obj in coinsObjs)
        {
            Destroy(obj);
        }
        coinsObjs.Clear();
        // The coin grant runs as an APICustomize coroutine started on this object.
        AddCoinsToAPI(coins);
        Text coinTxt = GameObject.Find("CoinsWon").GetComponent<Text>();
        if (coins == 0)
        {
            coinTxt.text = "but received no coins...";
        }
        else if (coins == 1)
        {
            coinTxt.text = "and received a coin!";
        }
        else
        {
            coinTxt.text = "and received " + coins + " coins!";
        }
    }
    void AddCoinsToAPI(int coins)
    {
        StartCoroutine(APICustomize.instance.GiveCoins(coins));
    }

    public void RestartLevel()
    {
        // The old player is replaced. ended stays true from the collision, so spawning and scoring
        // wait for the new player's first press.
        Destroy(objPlayerActive);
        speed = 1f;
        Flappy_Pooling.instance.SetAllInactive();
        Flappy_Questions.instance.SetQuestionList();
        StopPlayingBlurParticle();
        animeThis.SetTrigger("cutBlur");
        animeThis.SetBool("started", false);
        GameObject.Find("Canvas - Ending").GetComponent<Animator>().SetBool("end", false);
        points = 0;
        GameObject.Find("Points").GetComponent<Text>().text = "0";

        objPlayerActive = Instantiate(playerPrefab);
        objPlayerActive.transform.position = new Vector2(-6.5f, 0);
    }

    #region AnswersQuestions

    /// <summary>
    /// A right answer adds a coin. A wrong one starts the blur animation and blocks new boxes until
    /// StopPlayingBlurParticle clears wrongAnime.
    /// </summary>
    public void AnswerQuestion(bool right)
    {
        if (right)
        {
            GetCoin();
            return;
        }
        animeThis.SetTrigger("blur");
        wrongAnime = true;
    }

    public void GetCoin()
    {
        coinsObjs.Add(Instantiate(objCoin, GameObject.Find("Perks").transform));
    }
    public void StartPlayingblurParticle()
    {
        GameObject.Find("Particle Blur").GetComponent<ParticleSystem>().Play();
        // With this perk on, obstacles move 0.75 × 2.5 = 1.875 units per second faster.
        perkSpeed = 0.75f;
    }
    public void StopPlayingBlurParticle()
    {
        GameObject.Find("Particle Blur").GetComponent<ParticleSystem>().Stop();
        perkSpeed = 0;
        wrongAnime = false;
    }

    #endregion
}
