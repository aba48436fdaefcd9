// The flyer game scene Flappy (11): player, obstacle and question box pools, smokes, coin, questions,
// pause and ending, and APICustomize to send the coins won.
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;
using static Example.Scenes.Games;

namespace Example.Scenes
{
    public static class Flappy
    {
        /// <summary>
        /// The scene is registered under build index 11.
        /// </summary>
        public static void Register() => Engine.RegisterScene("Flappy", 11, Scene);

        // Row patterns, five slots bottom to top: 0 empty, 1 rock, 2 question box. The middle stays open.
        static readonly int[][] Rows = { new[] { 1, 0, 0, 1, 1 }, new[] { 1, 1, 0, 0, 1 }, new[] { 1, 0, 2, 0, 1 }, new[] { 0, 1, 0, 1, 0 }, new[] { 1, 1, 0, 1, 1 } };
        /// <summary>
        /// Each entry holds the question, the right answer and the wrong answer, in the order the
        /// mapping in Scene reads them.
        /// </summary>
        static readonly string[][] Questions =
        {
            new[] { "How much is 2 + 3?", "5", "6" },
            new[] { "Which one is a planet?", "Mars", "Moon" },
            new[] { "Water freezes at how many degrees Celsius?", "0", "10" },
            new[] { "How many legs does a spider have?", "8", "6" },
        };

        /// <summary>
        /// A pooled prefab with a 1 by 1 trigger box at the origin and the given tag; rocks and
        /// question boxes differ only in name and tag.
        /// </summary>
        static GameObject Moving(string name, string tag) => Engine.AsPrefab(() =>
        {
            GameObject g = Box(Go(name, null, typeof(SpriteRenderer), typeof(Flappy_MoveObs)), 0, 0, 1, 1, true);
            g.tag = tag;
            return g;
        });

        static void Scene()
        {
            MainCamera();
            // The player prefab has a solid 0.8 box, a mass of 2, and frozen x position and
            // rotation, so the physics can move it only up and down.
            GameObject player = Engine.AsPrefab(() =>
            {
                GameObject p = Box(Go("Player", null, typeof(SpriteRenderer)), 0, 0, 0.8f, 0.8f, false);
                p.With<Rigidbody2D>(r => { r.mass = 2; r.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation; });
                p.With<Flappy_Control>();
                return p;
            });
            var smokes = new List<GameObject>
            {
                Engine.AsPrefab(() => Go("Smoke White", null, typeof(ParticleSystem))),
                Engine.AsPrefab(() => Go("Smoke Blue", null, typeof(ParticleSystem))),
            };
            GameObject coin = Engine.AsPrefab(() => Ui("Coin", null, typeof(Image)));

            // The top and bottom bounds share the FlappyLimit tag with the rocks, and they lie 11
            // units apart, at y 5.5 and y -5.5.
            Box(Go("LimitTop"), 0, 5.5f, 30, 1, true).tag = "FlappyLimit";
            Box(Go("LimitBottom"), 0, -5.5f, 30, 1, true).tag = "FlappyLimit";
            Go("Particle Blur", null, typeof(ParticleSystem));
            // The pools hold 15 rocks and 2 question boxes.
            Go("Pooling").With<Flappy_Pooling>(p => p.pools = new List<Flappy_Pooling.Pool>
            {
                new Flappy_Pooling.Pool { objectToPool = Moving("Rock", "FlappyLimit"), amountToPool = 15 },
                new Flappy_Pooling.Pool { objectToPool = Moving("QuestionBox", "FlappyBox"), amountToPool = 2 },
            });
            GameObject spawnerGo = Go("Spawner", null, typeof(Animator));
            Flappy_Spawner spawner = spawnerGo.With<Flappy_Spawner>(s =>
            {
                s.playerPrefab = player;
                s.smokes = smokes;
                s.objCoin = coin;
                // Each row pattern is copied into its own list, in the order the patterns appear
                // in Rows.
                s.listOfObjects = Rows.Select(r => new Flappy_Spawner.ListOfObjects { objects = r.ToList() }).ToList();
            });
            // The blur clip's events: the particles start after half a second and stop at its end.
            spawnerGo.GetComponent<Animator>().AddEvent("blur", null, 0.5f, spawner.StartPlayingblurParticle);
            // The stop event at 6 s pairs with the start event at 0.5 s on the same clip.
            spawnerGo.GetComponent<Animator>().AddEvent("blur", null, 6f, spawner.StopPlayingBlurParticle);
            Go("API").With<APICustomize>();

            Transform ui = Ui("Canvas - UI", null, typeof(Canvas), typeof(Animator)).transform;
            Label("Points", ui, "0");
            Ui("Perks", ui);
            GameObject pause = Ui("Canvas - Pause", null, typeof(Canvas), typeof(Animator), typeof(CanvasGroup));
            // The pause script is given the CanvasGroup of its own canvas.
            Flappy_PauseControl pc = pause.With<Flappy_PauseControl>(p => p.thisCG = pause.GetComponent<CanvasGroup>());
            Btn("PauseBtn", ui, pc, "PauseGame");
            Btn("ResumeBtn", pause.transform, pc, "UnpauseGame");
            Btn("PauseMenuBtn", pause.transform, pc, "BackToMenu");

            GameObject end = Ui("Canvas - Ending", null, typeof(Canvas), typeof(Animator));
            Flappy_EndControl ec = end.With<Flappy_EndControl>();
            Label("Score", end.transform);
            Label("CoinsWon", end.transform);
            Btn("RetryBtn", end.transform, ec, "RetryScene");
            Btn("MenuBtn", end.transform, ec, "BackToMenu");

            GameObject qc = Ui("Canvas - Question", null, typeof(Canvas));
            GameObject panel = Ui("Question", qc.transform);
            Flappy_Questions q = qc.With<Flappy_Questions>(x =>
            {
                x.objQuestion = panel;
                // Maps each string triple to a question: the first string is the statement, the
                // second the right answer and the third the wrong one.
                x.questions = Questions.Select(s => new Flappy_Questions.Question { enunciado = s[0], rightOne = s[1], wrongOne = s[2] }).ToList();
                x.txtEnunciado = Label("Enunciado", panel.transform);
            });
            // Two answer buttons, each passing its own Text to AnswerThis, so the script can tell
            // which one was pressed.
            var answers = new Text[2];
            for (int i = 0; i < 2; i++)
            {
                Button b = Btn("Answer" + (i + 1), panel.transform, null, null);
                answers[i] = Label("TxtAnswer" + (i + 1), b.transform);
                b.onClick.AddPersistent(q, "AnswerThis", answers[i]);
            }
            q.txtBtn01 = answers[0];
            q.txtBtn02 = answers[1];
            // The question panel starts hidden.
            panel.SetActive(false);
        }
    }
}
