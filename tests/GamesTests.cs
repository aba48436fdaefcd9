/*
 * Plays the games map, the flyer quiz and the virus whack game through simulated taps, holds and
 * clicks, comparing user 1001's coins on the server before and after. Walk turns a world point
 * into screen pixels through the main camera and taps there. Play logs in, walks to a game's sign,
 * seeds UnityEngine.Random with 7 and clicks StartBtn. Fly steps frames while steering the bird
 * and stops once Time.timeScale reaches zero, which is how the tests notice a question, a pause or
 * the end of a round. Answer then reads the shown question to click the right or wrong button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The games map, the flyer game and the virus game.</summary>
    public class GamesTests
    {
        static void Walk(float x, float y, int wait = 3)
        {
            Vector3 s = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
            // The cast truncates the screen coordinates. Passing a wait of 0 lets a test inspect
            // the walk marker before the robot arrives.
            App.Do($"tap {(int)s.x} {(int)s.y}", "wait " + wait);
        }

        /// <summary>From the start to a game through its sign on the map (flyer at x -5, virus at 5).</summary>
        static void Play(float signX)
        {
            App.LogIn();
            App.Open("Gaming");
            Walk(signX, 2);
            // The seed is set just before StartBtn, after the walk on the map, so the round's
            // random draws start from the same state on every run.
            UnityEngine.Random.InitState(7);
            App.Do("click StartBtn", "wait 0.5");
        }

        static int Coins() => int.Parse(Regex.Match(App.Server("/api/customize/getInfo/1001/7"), "\"coins\":(\\d+)").Groups[1].Value);
        static string Text(string name) => App.Get<Text>(name).text;
        static string Art(string name) => App.Get<SpriteRenderer>(name).sprite.name;
        static Transform Bird => GameObject.Find("Player(Clone)").transform;

        /// <summary>Holds and releases to keep the bird at mid height, until time stops (a question, the end, a pause).</summary>
        static void Fly(float seconds)
        {
            // Treats a frame as 1/60 s, so Fly(2) runs at most 120 frames. Fly(200) ends when time
            // stops, normally at the first question.
            for (int i = 0; i < seconds * 60 && Time.timeScale > 0; i++)
            {
                // Predicts the height a quarter second ahead from the current velocity and asks
                // for lift when that falls below 0.1. For example, y 0.5 with velocity -2 gives
                // 0.5 - 0.5 = 0, so it holds.
                bool up = Bird.position.y + Bird.GetComponent<Rigidbody2D>().velocity.y * 0.25f < 0.1f;
                // Sends hold or release only when the wanted state differs from the current mouse
                // button; otherwise it just advances one frame.
                if (up != Input.GetMouseButton(0)) App.Do(up ? "hold 640 360" : "release"); else Engine.Frame();
            }
        }

        static void Answer(bool right)
        {
            // Single finds the question by its statement text and throws if no question, or more
            // than one, matches.
            var q = Flappy_Questions.instance.questions.Single(x => x.enunciado == Text("Enunciado"));
            // Clicks Answer1 when "Answer1 is right" equals the wanted outcome. With the right
            // answer in Answer1, right=true clicks Answer1 and right=false clicks Answer2.
            App.Do((Text("TxtAnswer1") == q.rightOne) == right ? "click Answer1" : "click Answer2");
        }

        [Fact]
        public void MapWalksTheRobotAndASignOpensItsGame()
        {
            App.LogIn();
            App.Open("Gaming");
            // A tap in the screen corner lands where the robot cannot walk, so it drops a
            // CantMarker instead of a WalkMarker.
            App.Do("tap 10 10");
            Assert.NotNull(App.Find("CantMarker(Clone)"));
            Walk(2, 3, 0);
            Assert.NotNull(App.Find("WalkMarker(Clone)"));
            App.Do("wait 3");
            // After three seconds the robot stands exactly on the tapped point, showing the back
            // of its head, and the marker is gone.
            Assert.Equal(new Vector3(2, 3, 0), App.Find("Player").transform.position);
            Assert.Equal("Gaming/HeadBack", Art("IxnenoHead"));
            Assert.Null(App.Find("WalkMarker(Clone)"));

            Walk(-5, 2);
            // Reaching the flyer sign logs the scene, shows its title, and turns the robot to face
            // front with happy eyes. The camera moves to about x -1 and zooms in.
            Assert.Contains("Scene is: 11", Engine.Log);
            Assert.Equal("Flyer Quiz", Text("GameTitle"));
            Assert.Equal("Gaming/EyesHappy", Art("EyeLeft"));
            Assert.Equal("Gaming/HeadFront", Art("IxnenoHead"));
            // The last argument of Assert.Equal sets the precision, so the values are compared
            // rounded to one decimal place.
            Assert.Equal(-1, App.Find("CameraMove").transform.position.x, 1);
            Assert.Equal(-10, App.Find("Minimap Camera").transform.position.z); // it follows, keeping its depth
            Assert.True(App.Get<Animator>("CameraMove").GetBool("zoom"));
            // Walking away from the sign fires Hide on the info box, drops the zoom and brings
            // back the normal eyes.
            Walk(-2, 0);
            Assert.Equal("Hide", App.Get<Animator>("InfoBox").firedTriggers.Last());
            Assert.False(App.Get<Animator>("CameraMove").GetBool("zoom"));
            Assert.Equal("Gaming/EyesNormal", Art("EyeLeft"));

            Walk(5, 2);
            // The virus sign shows its own title, and its StartBtn loads the Whack scene.
            Assert.Equal("Virus Whack", Text("GameTitle"));
            App.Do("click StartBtn", "wait 0.5");
            Assert.True(App.Loaded("Whack"));
        }

        [Fact]
        public void FlyerRoundEndsWithScoreAndCoinsSentToTheServer()
        {
            Play(-5);
            int coins = Coins();
            App.Do("wait 1");
            // A second after start the bird is still at its spawn point.
            Assert.Equal(new Vector3(-6.5f, 0, 0), Bird.position);
            Fly(200);
            Assert.True(App.Find("Question").activeInHierarchy);
            Answer(true);
            // A right answer adds one perk under Perks.
            Assert.Equal(1, App.Find("Perks").transform.childCount);
            // Releasing lets the bird fall and end the round. The ending shows the score and one
            // coin, and the server balance rises by one.
            App.Do("release", "wait 5");
            Assert.True(App.Get<Animator>("Canvas - Ending").GetBool("end"));
            Assert.Equal("You scored " + Text("Points") + " points", Text("Score"));
            Assert.Equal("and received a coin!", Text("CoinsWon"));
            Assert.Equal(coins + 1, Coins());
            App.Do("click MenuBtn", "wait 0.5");
            Assert.True(App.Loaded("Gaming"));
            // Leaving through the menu button restores Time.timeScale to 1.
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void VirusGameScoresATapAndGivesUpByHolding()
        {
            Play(5);
            // Play's click only loads Whack; this second StartBtn starts the game. After two
            // seconds a virus is there to tap, and one kill shows 10 points padded to five digits.
            App.Do("click StartBtn", "wait 2", "click Virus(Clone)", "wait 0.3");
            Assert.Equal("00010", Text("PointsTxt"));
            Assert.Equal("Whack/VirusDead", App.Get<Image>("Virus(Clone)").sprite.name);
            // Holding give-up for half a second fills about half the bar. After release it drains
            // at the same rate, 0.3 in 0.3 s. Holding for a full second leaves to the map.
            App.Do("down GiveUpBtn", "wait 0.5", "up GiveUpBtn");
            float held = App.Get<Image>("GiveUpFill").fillAmount;
            Assert.Equal(0.5, held, 1);
            App.Do("wait 0.3");
            Assert.Equal(held - 0.3, App.Get<Image>("GiveUpFill").fillAmount, 1);
            App.Do("down GiveUpBtn", "wait 1");
            Assert.True(App.Loaded("Gaming"));
        }

        [Fact]
        public void VirusWavesComeEveryFiveKillsFasterAndRicherAndTheFourthMissEndsTheGame()
        {
            Play(5);
            App.Do("click StartBtn");
            var kills = new List<float>();
            // Each frame clicks the first live virus and records the time. waveCount equals kills
            // divided by five in integer division, so the fifth kill starts wave 1 and the tenth
            // starts wave 2.
            for (; kills.Count < 15; Engine.Frame())
            {
                VirusBehaviour v = GameObject.FindGameObjectsWithTag("Virus").Select(g => g.GetComponent<VirusBehaviour>()).FirstOrDefault(b => b.isAlive);
                if (v == null) continue;
                Engine.Click(v.gameObject);
                kills.Add(Time.time);
                Assert.Equal(kills.Count / 5, WhackSpawnManager.instance.waveCount);
            }
            // A virus every 2 s in wave 0, 1.5 s in wave 1, 1 s in wave 2; the wait under way when a wave starts keeps its length.
            Assert.Equal(new[] { 2, 2, 2, 2, 2, 1.5, 1.5, 1.5, 1.5, 1.5, 1, 1, 1, 1 }, kills.Skip(1).Select((t, i) => Math.Round(t - kills[i], 1)));
            App.Do("wait 0.3");
            // Kills 1 to 10 score 100 and kills 11 to 15 score 5 × 20 = 100.
            Assert.Equal("00200", Text("PointsTxt")); // 10 a kill in waves 0 and 1, 20 in wave 2

            // The HashSet counts a gone virus once, even though it is seen on many frames. The
            // loop gives up after 1800 frames if the game never ends.
            var missed = new HashSet<GameObject>();
            for (int f = 0; f < 1800 && !WhackManager.instance.isOver; f++)
            {
                Engine.Frame();
                missed.UnionWith(GameObject.FindGameObjectsWithTag("Virus").Where(g => g.GetComponent<Image>().sprite.name == "Whack/VirusGone"));
            }
            Assert.Equal(4, missed.Count);
            Assert.Equal(0, App.Get<Slider>("HealthBar").value);
            Assert.Contains("GameOver", App.Get<Animator>("Canvas - UI").firedTriggers);
            Assert.Equal("00200", Text("FinalPoints"));
            // The 200 points earn no coins in this game.
            Assert.Contains("Total amount of coins given :0", Engine.Log);

            // Restart refills health, clears the over flag and resets the waves to 0.
            App.Do("click RestartBtn", "wait 1.5");
            Assert.Equal(1, App.Get<Slider>("HealthBar").value);
            Assert.False(WhackManager.instance.isOver);
            Assert.Equal(0, WhackSpawnManager.instance.waveCount);
            App.Do("click LeaveBtn", "wait 0.5");
            Assert.True(App.Loaded("Gaming"));
        }

        [Fact]
        public void FlyerSpeedsUpWrongAnswersBlurAndPointsTurnIntoCoins()
        {
            Play(-5);
            int coins = Coins();
            Fly(200);
            int points = int.Parse(Text("Points"));
            // Speed starts at 1 and grows by 1/30 per point. The range allows one point of lag, so
            // 30 points gives a speed between 1 + 29/30 and 2.
            Assert.InRange(Flappy_Spawner.speed, 1 + (points - 1) / 30f, 1 + points / 30f);
            Answer(false);
            Fly(2);
            // A wrong answer starts the blur particles.
            Assert.True(App.Get<ParticleSystem>("Particle Blur").isPlaying);
            // The rock furthest right is the newest one spawned, so it stays on screen for the
            // whole measurement.
            Transform rock = GameObject.FindGameObjectsWithTag("FlappyLimit").Where(g => g.name.StartsWith("Rock")).OrderBy(g => g.transform.position.x).Last().transform;
            float x = rock.position.x;
            Fly(0.5f);
            // The expected distance over half a second is (speed + 0.75) × 2.5 × 0.5. For example,
            // speed 2 gives 3.4375.
            Assert.Equal((Flappy_Spawner.speed + 0.75f) * 2.5f * 0.5f, x - rock.position.x, 1);
            Fly(5);
            Assert.False(App.Get<ParticleSystem>("Particle Blur").isPlaying);
            // Five seconds later the blur has stopped and perkSpeed is back at 0.
            Assert.Equal(0, Flappy_Spawner.perkSpeed);

            int rights = 0;
            // Flies to 80 points, answering every question right and counting the answers. A time
            // scale of 0 after Fly(1) means a question is up.
            while (int.Parse(Text("Points")) < 80)
            {
                Fly(1);
                if (Time.timeScale == 0) { Answer(true); rights++; }
            }
            // 1 + 80/30 would be about 3.67, yet the speed sits at 3, so it stops growing there.
            Assert.InRange(Flappy_Spawner.speed, 3, 3.01);
            App.Do("release", "wait 5");
            // The coins paid equal the right answers plus one.
            Assert.Equal($"and received {rights + 1} coins!", Text("CoinsWon"));
            Assert.Equal(coins + rights + 1, Coins());
        }

        [Fact]
        public void FlyerPausesResumesAndRetries()
        {
            Play(-5);
            Fly(3);
            // While paused, the points and the bird's height stay frozen through two seconds of
            // waiting.
            App.Do("release", "click PauseBtn");
            string points = Text("Points");
            float y = Bird.position.y;
            App.Do("wait 2");
            Assert.Equal(points, Text("Points"));
            Assert.Equal(y, Bird.position.y);
            App.Do("click ResumeBtn", "wait 0.2");
            // Resume ramps the time scale up: it is between 0.1 and 0.9 after 0.2 s and back at 1
            // after another 0.5 s.
            Assert.InRange(Time.timeScale, 0.1f, 0.9f);
            App.Do("wait 0.5");
            Assert.Equal(1, Time.timeScale);

            // Five seconds without input let the round end. Retry then resets points, speed and
            // the bird's position, and removes the spawned rocks.
            App.Do("wait 5", "click RetryBtn", "wait 1");
            Assert.False(App.Get<Animator>("Canvas - Ending").GetBool("end"));
            Assert.Equal("0", Text("Points"));
            Assert.Equal(1, Flappy_Spawner.speed);
            Assert.Equal(new Vector3(-6.5f, 0, 0), Bird.position);
            Assert.Equal(2, GameObject.FindGameObjectsWithTag("FlappyLimit").Length); // the limits, no rocks
            Fly(1.5f);
            // In the seeded run, 1.5 s of flying scores exactly 2 points.
            Assert.Equal("2", Text("Points"));
            App.Do("release", "click PauseBtn", "click PauseMenuBtn", "wait 0.5");
            Assert.True(App.Loaded("Gaming"));
            Assert.Equal(1, Time.timeScale);

            Walk(-5, 2);
            App.Do("click StartBtn", "wait 2");
            // Starting again from the map also resets the static speed left over from the last
            // round.
            Assert.Equal(1, Flappy_Spawner.speed);
            Assert.Equal(new Vector3(-6.5f, 0, 0), Bird.position);
            Assert.Equal(2, GameObject.FindGameObjectsWithTag("FlappyLimit").Length); // nothing moves before the first press
        }
    }
}
