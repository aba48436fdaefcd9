/*
 * Walks the hub character to clicked points and swaps its sprites to match the way it faces.
 * Update accepts a click only over the PlayableArea collider or a Gamefication_GameSign and stores
 * it as the target. FixedUpdate steps toward that target, and Update stops the walk animation on
 * arrival. Gamification_HUDControl reaches this object through the static instance and calls
 * SetAnime to switch the startgame pose and the eye sprite. A coroutine fires a blink trigger
 * every two or three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gamification_PlayerMove : MonoBehaviour
{
    private Vector2 targetPosition = new Vector2(0f,0f);
    private Animator animethis;
    //Confirmações de posição
    private bool front = true;
    private List<SpriteRenderer> ixnenoEyes = new List<SpriteRenderer>();
    private SpriteRenderer ixnenoHead;
    private SpriteRenderer ixnenoBody;
    public GameObject objModel;
    public GameObject objModelCant;
    private Transform objEyes;
    //Static
    public static Gamification_PlayerMove instance;
    //Sprites
    public Sprite headFront, bodyFront, headBack, bodyBack, eyesNormal, eyesHappy;

    private void Awake()
    {
        instance = this;
        // Starting with the target set to the current spot keeps the character still until the
        // first accepted click.
        this.targetPosition = this.transform.position;
    }
    private void Start()
    {
        animethis = this.GetComponent<Animator>();
        ixnenoHead = this.transform.Find("IxnenoHead").GetComponent<SpriteRenderer>();
        ixnenoBody = this.GetComponent<SpriteRenderer>();
        objEyes = this.transform.Find("IxnenoHead").Find("Eyes");
        ixnenoEyes.AddRange(objEyes.GetComponentsInChildren<SpriteRenderer>());
        StartCoroutine(Blink());
    }
    private IEnumerator Blink()
    {
        while (true)
        {
            // Integer division makes the extra delay 0 or 1: Range returning 15 gives 15 / 10 = 1,
            // so the wait is 3 seconds.
            yield return new WaitForSecondsRealtime(2 + Random.Range(0, 20) / 10);
            animethis.SetTrigger("blink");
        }
    }
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (CheckClick())
            {
                // Converting to Vector2 drops the world point's z.
                targetPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                GameObject i = Instantiate(objModel);
                i.transform.position = targetPosition;
                Destroy(i, 1.0f);
                // A click above the character turns it to face away (1); a click level with it or
                // below turns it to face front (0).
                if (targetPosition.y > this.transform.position.y)
                {
                    ChangeSprites(1);
                }
                else
                {
                    ChangeSprites(0);
                }
                this.animethis.SetBool("walking", true);
            }
            else
            {
                // A rejected click shows the objModelCant marker at z 0 for one second.
                Vector3 s = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                GameObject i = Instantiate(objModelCant);
                i.transform.position = new Vector3(s.x, s.y,0);
                Destroy(i, 1.0f);
            }
        }
        // MoveTowards lands exactly on the target once it is within 0.1 units, so this test
        // becomes true when the walk ends.
        if(targetPosition == (Vector2)this.transform.position)
        {
            this.animethis.SetBool("walking", false);
            // While the info panel has set startgame, the character turns to face front when it
            // arrives.
            if (this.animethis.GetBool("startgame"))
            {
                ChangeSprites(0);
            }
        }
    }
    private bool CheckClick()
    {
        // A zero-length cast tests only the point under the cursor and returns the collider hit
        // there.
        RaycastHit2D click = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        if (click)
        {
            if(click.collider.name == "PlayableArea" || click.collider.GetComponent<Gamefication_GameSign>() != null)
            {
                return true;
            }
            else
                return false;
        }
        else
            return false;
    }
    private void ChangeSprites(int direction) //0 Frente, 1 Trás
    {
        //Troca os sprites e a direção que a cabeça gira conforme apertado botão de movimento.
        switch (direction)
        {
            case 0:
                ixnenoHead.sprite = headFront;
                ixnenoBody.sprite = bodyFront;
                // The front flag makes the turn trigger fire only when the facing changes, while
                // the sprites are reassigned on every call.
                if (front == false)
                {
                    animethis.SetTrigger("front");
                    front = true;
                    objEyes.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                }
                break;
            case 1:
                ixnenoHead.sprite = headBack;
                ixnenoBody.sprite = bodyBack;
                if (front == true)
                {
                    animethis.SetTrigger("back");
                    front = false;
                    // Facing away, the eyes are turned 90 degrees about the y axis.
                    objEyes.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
                }
                break;
        }
    }
    private void FixedUpdate()
    {
        // Covers at most 0.1 world units per physics step.
        this.transform.position = Vector2.MoveTowards(this.transform.position, this.targetPosition, 0.1f);
    }
    public void SetAnime(bool ready) //Prepara animação de parado caso esteja iniciando o jogo.
    {
        this.animethis.SetBool("startgame", ready);
        if (ready)
        {
            ChangeSprite(eyesHappy);
        }
        else
        {
            ChangeSprite(eyesNormal);
        }
    }
    public void ChangeSprite(Sprite spr)
    {
        foreach(SpriteRenderer i in ixnenoEyes)
        {
            i.sprite = spr;
        }
    }
}
