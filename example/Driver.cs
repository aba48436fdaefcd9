// The typed-command driver: one command a line, acting as the user of the phone would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static class Driver
    {
        /// <summary>
        /// Parses with the invariant culture, so "0.5" reads the same whatever the machine's
        /// locale; a word that is not a number throws FormatException.
        /// </summary>
        static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        public static void Run(string line)
        {
            // Splitting into at most two pieces keeps everything after the first space together,
            // so "load Flappy" gives cmd "load" and rest "Flappy", and a name with spaces survives
            // in rest.
            string[] parts = line.Trim().Split(' ', 2);
            string cmd = parts[0], rest = parts.Length > 1 ? parts[1] : "";
            // Empty entries are dropped, so "tap 100  200" still gives exactly the two arguments
            // "100" and "200".
            string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (cmd)
            {
                case "": break;
                // The whole rest is the number of seconds, e.g. "wait 2" runs the engine for two
                // seconds.
                case "wait": Engine.Run(Num(rest)); break;
                // Press and release land on separate frames, so code reacting to the press sees
                // one frame of it before the release.
                case "tap": Engine.Press(new Vector2(Num(args[0]), Num(args[1]))); Engine.Frame(); Engine.Release(); Engine.Frame(); break;
                // Unlike tap, the press stays down until a later "release" line.
                case "hold": Engine.Press(new Vector2(Num(args[0]), Num(args[1]))); Engine.Frame(); break;
                case "release": Engine.Release(); Engine.Frame(); break;
                case "scenes": Console.WriteLine(string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name))); break;
                // The scene is added next to the open ones, not in their place, and one frame is
                // run after the load starts.
                case "load": SceneManager.LoadSceneAsync(rest, LoadSceneMode.Additive); Engine.Frame(); break;
                case "pause": Engine.Pause(true); Engine.Frame(); break;
                case "resume": Engine.Pause(false); Engine.Frame(); break;
                case "show": Show(rest); break;
                // Any other first word is an object command, with the object's name taken from the
                // arguments.
                default: OnObject(cmd, args); break;
            }
        }

        static void OnObject(string cmd, string[] args)
        {
            // click, down and up take all the words as the name, so "click Option Heart" looks up
            // "Option Heart". The other commands take only the first word, leaving later words for
            // values.
            string name = cmd == "click" || cmd == "down" || cmd == "up" ? string.Join(" ", args) : args.Length > 0 ? args[0] : "";
            // type takes the first word as the name and the remaining words as the text.
            if (cmd == "type") name = args[0];
            GameObject go = Find(name);
            // A lookup that fails is reported as a missing object only for the known object
            // commands; for any other word it is reported as an unknown command.
            if (go == null) { Console.WriteLine(cmd == "click" || cmd == "down" || cmd == "up" || cmd == "type" || cmd == "slide" || cmd == "drag" ? "no object " + name : "unknown command " + cmd); return; }
            switch (cmd)
            {
                // The object gets pointer down, pointer up and click in that order, and then a
                // single frame is run.
                case "click": Engine.PointerDown(go); Engine.PointerUp(go); Engine.Click(go); Engine.Frame(); break;
                case "down":
                    Engine.PointerDown(go);
                    // An object with a 2D collider also gets a screen press at its on-screen
                    // position, with the object passed along; UI objects without one get only the
                    // pointer event.
                    if (go.GetComponent<Collider2D>() != null) Engine.Press(ScreenOf(go), go);
                    Engine.Frame();
                    break;
                case "up":
                    Engine.PointerUp(go);
                    if (go.GetComponent<Collider2D>() != null) Engine.Release();
                    Engine.Frame();
                    break;
                // The text is set directly and no frame is run. The words are re-joined with
                // single spaces, so runs of spaces collapse.
                case "type": go.GetComponent<InputField>().text = string.Join(" ", args.Skip(1)); break;
                case "slide": go.GetComponent<Slider>().value = Num(args[1]); Engine.Frame(); break;
                case "drag":
                    {
                        var rect = (RectTransform)go.transform;
                        Engine.Press(ScreenOf(go)); Engine.Frame();
                        // Moves the object along x in ten equal steps, with a frame after each.
                        // For example, "drag Content -200" moves it 20 to the left each step. The
                        // cast needs a UI object with a RectTransform.
                        for (int i = 0; i < 10; i++) { rect.anchoredPosition += new Vector2(Num(args[1]) / 10, 0); Engine.Frame(); }
                        Engine.Release(); Engine.Frame();
                        break;
                    }
                // Reached when the object was found but the command word is not one of these.
                default: Console.WriteLine("unknown command " + cmd); break;
            }
        }

        /// <summary>An object by name: the active ones first, then inactive ones.</summary>
        public static GameObject Find(string name) => GameObject.Find(name) ?? Engine.FindAny(name);

        /// <summary>
        /// Without a main camera, the world position is used as if it were screen coordinates.
        /// </summary>
        static Vector2 ScreenOf(GameObject go) => Camera.main != null ? Camera.main.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;

        /// <summary>
        /// A missing or destroyed sprite gives "none". An unnamed sprite is described by its
        /// texture size, e.g. "(picture 64x64)".
        /// </summary>
        static string Name(Sprite s) => !s ? "none" : s.name != "" ? s.name : "(picture " + s.texture.width + "x" + s.texture.height + ")";

        static void Show(string name)
        {
            GameObject go = Find(name);
            if (go == null) { Console.WriteLine(name + ": not found"); return; }
            var facts = new List<string> { go.activeInHierarchy ? "active" : "inactive" };
            // A child's text is looked up only when the object has no Text of its own.
            // GetComponentInChildren without arguments skips inactive children.
            Text inner = go.GetComponent<Text>() == null ? go.GetComponentInChildren<Text>() : null;
            if (inner != null) facts.Add(inner.name + " text \"" + inner.text + "\"");
            foreach (Component c in go.GetComponents<Component>())
                switch (c)
                {
                    // The colour is listed only when it is not white.
                    case Text t: facts.Add("text \"" + t.text + "\""); if (t.color != Color.white) facts.Add("text colour " + t.color); break;
                    case InputField f: facts.Add("input \"" + f.text + "\""); break;
                    // Fill is listed only below 1, and "disabled" only when the Image is off.
                    case Image i: facts.Add("sprite " + Name(i.sprite) + ", colour " + i.color + (i.fillAmount < 1 ? ", fill " + i.fillAmount.ToString("0.##") : "") + (i.enabled ? "" : ", disabled")); break;
                    case RawImage r: facts.Add("picture " + (r.texture ? r.texture.width + "x" + r.texture.height : "none")); break;
                    case SpriteRenderer s: facts.Add("sprite " + Name(s.sprite)); break;
                    case Slider s: facts.Add("slider " + s.value.ToString("0.##")); break;
                    case Button b: facts.Add(b.interactable ? "interactable" : "not interactable"); break;
                    case CanvasGroup g: facts.Add("alpha " + g.alpha); break;
                    case Animator a: facts.Add("animator [" + a.Describe() + "]"); break;
                    case ParticleSystem p: facts.Add(p.isPlaying ? "particles playing" : "particles stopped"); break;
                    case AudioSource s: facts.Add("audio " + (s.clip ? s.clip.name : "none") + (s.isPlaying ? " playing" : "") + ", volume " + s.volume.ToString("0.##")); break;
                    // This case comes before Transform because a RectTransform is also a
                    // Transform, and the first matching case wins. Height is listed only when it
                    // is positive.
                    case RectTransform r: facts.Add("at " + r.anchoredPosition + ", scale " + r.localScale + (r.sizeDelta.y > 0 ? ", height " + r.sizeDelta.y : "")); break;
                    case Transform t: facts.Add("at " + t.position); break;
                }
            Console.WriteLine(name + ": " + string.Join("; ", facts));
        }
    }
}
