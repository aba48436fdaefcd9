// Helpers the example's scenes use to build, in code, the objects the scripts look up.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Build
    {
        /// <summary>Host-side only, for the driver: names a clone after its label ("Group Eyes", "Option Heart",
        /// "Micro Mic B"), since every clone of a prefab is otherwise named alike.</summary>
        public class Named : MonoBehaviour
        {
            public string prefix;
            void Start() => name = prefix + GetComponentInChildren<Text>().text;
        }

        /// <summary>A scene object (or, inside Engine.AsPrefab, a prefab object) with the given components.</summary>
        public static GameObject Go(string name, Transform parent = null, params Type[] components)
        {
            var g = new GameObject(name, components);
            if (parent != null) g.transform.SetParent(parent, false);
            return g;
        }

        /// <summary>A UI object: a RectTransform and the given components.</summary>
        public static GameObject Ui(string name, Transform parent = null, params Type[] components)
        {
            var g = Go(name, parent, typeof(RectTransform));
            foreach (Type t in components) g.AddComponent(t);
            return g;
        }

        public static T With<T>(this GameObject g, Action<T> set = null) where T : Component
        {
            T c = g.GetComponent<T>() ?? g.AddComponent<T>();
            set?.Invoke(c);
            return c;
        }

        /// <summary>Sets a private [SerializeField] inspector value.</summary>
        public static T Field<T>(this T c, string field, object value) where T : Component
        {
            c.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(c, value);
            return c;
        }

        /// <summary>A blank placeholder sprite from Resources/Sprites (the art is missing).</summary>
        public static Sprite Art(string name) => Resources.Load<Sprite>("Sprites/" + name);

        public static Text Label(string name, Transform parent, string text = "") => Ui(name, parent).With<Text>(t => t.text = text);

        /// <summary>A button wired in the inspector to target.method(args).</summary>
        public static Button Btn(string name, Transform parent, UnityEngine.Object target, string method, params object[] args)
        {
            Button b = Ui(name, parent, typeof(Image)).With<Button>();
            if (target != null) b.onClick.AddPersistent(target, method, args);
            return b;
        }
    }
}
