// The conversation scene FaceConversation (6): the robot's face, the microphone, subtitles, back, and
// the microphone level.
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example.Scenes
{
    public static class FaceConversation
    {
        /// <summary>
        /// The scene is registered under build index 6.
        /// </summary>
        public static void Register() => Engine.RegisterScene("FaceConversation", 6, Scene);

        static void Scene()
        {
            // A single Control object carries both WriteFile and Conversation.
            GameObject control = Go("Control");
            control.With<WriteFile>();
            Conversation conversation = control.With<Conversation>();
            // Unlike the other scenes, this APICustomize is told not to check items on start.
            Go("APICustomize").With<APICustomize>(a => a.checkItensOnStart = false);
            Go("MicLevel").With<CheckVolumeChanges>();
            Go("Audio Source", null, typeof(AudioSource));
            // The microphone: held down it records (Click.OnMouseDown/OnMouseUp on its collider).
            GameObject micro = Go("Micro", null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator));
            micro.transform.position = new Vector3(0, -3, 0);
            micro.With<Click>(c => { c.click = Art("MicOn"); c.not = Art("MicOff"); });

            // The face: its Animator has the bools leg (subtitles) and Talking.
            Transform canvas = Ui("Canvas - Conversation", null, typeof(Canvas), typeof(Animator)).transform;
            // The first seven names match the face images built in EditIxneno; Imagem and Load are
            // extra.
            foreach (string part in new[] { "Left_Eye", "Right_Eye", "Bochecha_Right", "Bochecha", "FeatRight", "FeatLeft", "Eyeglass", "Imagem", "Load" })
                Ui(part, canvas, typeof(Image));
            Label("txtLeg", canvas);
            Label("txtError", canvas, "No internet connection");
            Button leg = Btn("BtnLeg", canvas, null, null);
            // showSubtitle is given the button's own LegBtn, which holds the on and off sprites.
            leg.onClick.AddPersistent(conversation, "showSubtitle", leg.gameObject.With<LegBtn>(l => { l.on = Art("LegOn"); l.off = Art("LegOff"); }));
            Btn("BtnBack", canvas, conversation, "OpenBack");
            Transform leave = Ui("Sair", canvas).transform;
            // Both answers call GoBack: yes passes 1 and no passes 0.
            Btn("BtnYes", leave, conversation, "GoBack", 1);
            Btn("BtnNo", leave, conversation, "GoBack", 0);
        }
    }
}
