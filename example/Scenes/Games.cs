// Scenes of the games: the map Gaming (9) and the virus game Whack (10); the flyer game is in Flappy.cs.
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example.Scenes
{
    public static class Games
    {
        public static void Register()
        {
            // The map is registered as 9 and the virus game as 10; the map's signs use these
            // numbers.
            Engine.RegisterScene("Gaming", 9, Gaming);
            Engine.RegisterScene("Whack", 10, Whack);
        }

        /// <summary>
        /// Loads from the Resources root with the folder in the path, e.g. "Whack/Virus". Inside
        /// Games this member is chosen over Build.Art, which adds "Sprites/".
        /// </summary>
        internal static Sprite Art(string path) => Resources.Load<Sprite>(path);

        /// <summary>The scene's camera, tagged MainCamera (orthographic size 5: 72 screen pixels a unit).</summary>
        internal static void MainCamera(Transform parent = null)
        {
            GameObject cam = Go("Main Camera", parent, typeof(Camera));
            cam.tag = "MainCamera";
            // Sits 10 units back from z 0, where Box places everything, in local space when a
            // parent is given.
            cam.transform.localPosition = new Vector3(0, 0, -10);
        }

        /// <summary>Places an object and gives it a box collider.</summary>
        internal static GameObject Box(GameObject g, float x, float y, float w, float h, bool trigger)
        {
            // Places the object at z 0.
            g.transform.position = new Vector3(x, y, 0);
            // With reuses an existing BoxCollider2D, so calling Box again resizes the collider
            // instead of adding a second one.
            g.With<BoxCollider2D>(c => { c.size = new Vector2(w, h); c.isTrigger = trigger; });
            return g;
        }

        static void Gaming()
        {
            GameObject walk = Engine.AsPrefab(() => Go("WalkMarker", null, typeof(SpriteRenderer)));
            GameObject cant = Engine.AsPrefab(() => Go("CantMarker", null, typeof(SpriteRenderer)));
            // The map: taps inside PlayableArea or on a sign walk the robot there.
            Box(Go("PlayableArea"), 0, 0, 16, 9, true);
            // Scene number 10 is Whack, as registered above.
            Box(Go("SignWhack"), 5, 2, 1.5f, 1.5f, true).With<Gamefication_GameSign>(s =>
            {
                s.sceneNumber = 10;
                s.thisInfo = new Gamification_GameInfo { gameTitle = "Virus Whack", gameDescription = "Tap the viruses before they make the robot sick." };
            });
            Box(Go("SignFlyer"), -5, 2, 1.5f, 1.5f, true).With<Gamefication_GameSign>(s =>
            {
                // Scene number 11 is Flappy.
                s.sceneNumber = 11;
                s.thisInfo = new Gamification_GameInfo { gameTitle = "Flyer Quiz", gameDescription = "Hold to fly between the rocks and answer the questions." };
            });

            // The player has a solid 1 by 1 box, and its Rigidbody2D is kinematic.
            GameObject player = Box(Go("Player", null, typeof(SpriteRenderer), typeof(Animator)), 0, 0, 1, 1, false);
            player.With<Rigidbody2D>(r => r.isKinematic = true);
            // Builds the hierarchy Player, IxnenoHead, Eyes, with the two eye sprites added as
            // children of Eyes.
            Transform eyes = Go("Eyes", Go("IxnenoHead", player.transform, typeof(SpriteRenderer)).transform).transform;
            Go("EyeLeft", eyes, typeof(SpriteRenderer));
            Go("EyeRight", eyes, typeof(SpriteRenderer));
            player.With<Gamification_PlayerMove>(p =>
            {
                p.objModel = walk;
                p.objModelCant = cant;
                p.headFront = Art("Gaming/HeadFront"); p.bodyFront = Art("Gaming/BodyFront");
                p.headBack = Art("Gaming/HeadBack"); p.bodyBack = Art("Gaming/BodyBack");
                p.eyesNormal = Art("Gaming/EyesNormal"); p.eyesHappy = Art("Gaming/EyesHappy");
            });

            // The main camera is a child of CameraMove, 10 units back in local space, so it
            // follows that object's movement.
            MainCamera(Go("CameraMove", null, typeof(Animator), typeof(Gamification_CameraMove)).transform);
            // The minimap camera has no parent and sits 10 units back in world space.
            Go("Minimap Camera", null, typeof(Camera), typeof(Gamification_MinimapCamera)).transform.position = new Vector3(0, 0, -10);

            GameObject hud = Ui("Canvas - HUD", null, typeof(Canvas));
            GameObject info = Ui("InfoBox", hud.transform, typeof(Animator));
            hud.With<Gamification_HUDControl>(h =>
            {
                h.anim = info.GetComponent<Animator>();
                h.gameTitleTxt = Label("GameTitle", info.transform);
                h.gameDescTxt = Label("GameDescription", info.transform);
            });
            // The start button gets no persistent call; only a Gamification_StartBtn is added to
            // it.
            Btn("StartBtn", info.transform, null, null).gameObject.With<Gamification_StartBtn>();
        }

        static void Whack()
        {
            MainCamera();
            GameObject virus = Engine.AsPrefab(() =>
            {
                // The virus prefab is tagged Virus, and its sprites for dead and gone are set on
                // VirusBehaviour.
                GameObject v = Ui("Virus", null, typeof(Animator));
                v.tag = "Virus";
                v.With<Image>(i => i.sprite = Art("Whack/Virus"));
                v.With<VirusBehaviour>(b => { b.dead = Art("Whack/VirusDead"); b.rs = Art("Whack/VirusGone"); });
                return v;
            });
            Transform canvas = Ui("Canvas - UI", null, typeof(Canvas), typeof(Animator)).transform;
            GameObject slots = Ui("Spawners", canvas);
            for (int i = 0; i < 6; i++)
                Ui("Slot " + i, slots.transform).With<WhackSpawner>(s => s.toSpawn = virus).transform.localPosition = new Vector3(-400 + 400 * (i % 3), 150 - 300 * (i / 3), 0);
            // The spawn manager sits on the parent of the six slots.
            slots.With<WhackSpawnManager>();

            GameObject start = Ui("StartPanel", canvas, typeof(Animator));
            Btn("StartBtn", start.transform, null, null);
            start.With<WhackStartBehaviour>();

            GameObject giveUp = Ui("GiveUpBtn", canvas, typeof(Image));
            // The give-up fill starts empty.
            Image fill = Ui("GiveUpFill", giveUp.transform).With<Image>(i => i.fillAmount = 0);
            giveUp.With<GiveUpBtnBehaviour>(g => g.loadImg = fill);

            Transform over = Ui("GameOver", canvas).transform;
            WhackManager manager = Go("WhackManager").With<WhackManager>(m =>
            {
                m.canvasAnim = canvas.GetComponent<Animator>();
                m.pointsTxt = Label("PointsTxt", canvas, "00000");
                m.healthSld = Ui("HealthBar", canvas).With<Slider>();
                m.finalPTxt = Label("FinalPoints", over, "00000");
            });
            // Restart and leave both call the WhackManager built just above.
            Btn("RestartBtn", over, manager, "RestartGame");
            Btn("LeaveBtn", over, manager, "LeaveGame");
        }
    }
}
