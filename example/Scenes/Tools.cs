// Scenes of the small screens and tools: Rosto (8), Demo (12), Relatorio (13).
using Mopsicus.InfiniteScroll;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example.Scenes
{
    public static class Tools
    {
        /// <summary>
        /// Rosto and Relatorio are each one object with one component, while Demo needs the longer
        /// builder below.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("Rosto", 8, () => Go("Face").With<FaceController>());
            Engine.RegisterScene("Demo", 12, Demo);
            Engine.RegisterScene("Relatorio", 13, () => Go("Relatorio").With<SplitNRelatorio>());
        }

        static void Demo()
        {
            Transform canvas = Ui("Canvas", null, typeof(Canvas)).transform;
            // The Row object with its Text label is made through Engine.AsPrefab and becomes the
            // scroll's Prefab, the template for its rows.
            GameObject row = Engine.AsPrefab(() =>
            {
                GameObject r = Ui("Row");
                Label("Text", r.transform);
                return r;
            });
            InfiniteScroll scroll = Ui("Scroll", canvas).With<InfiniteScroll>(s => s.Prefab = row);
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(400, 600);
            // The scroll is given to Demo1 as its "Scroll", so it has to be built before the Demo
            // object.
            Demo1 demo = Go("Demo").With<Demo1>().Field("Scroll", scroll);
            Btn("BtnBack", canvas, demo, "SceneLoad", 1);
        }
    }
}
