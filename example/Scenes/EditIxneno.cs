// The customize scene EditIxneno (5): the face preview, the four part groups (prefab CustoMizeItem), the
// options of a group (prefab CustomizeOption), the coins and the buy prompt.
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;
using Pack = CustomizeIxneno_Screen.ResourcePack;

namespace Example.Scenes
{
    public static class EditIxneno
    {
        /// <summary>
        /// The scene is registered under build index 5.
        /// </summary>
        public static void Register() => Engine.RegisterScene("EditIxneno", 5, Scene);

        /// <summary>A prefab button running T.method, with a label (and the group's picture).</summary>
        static GameObject Clickable<T>(string method, string prefix, string label, bool picture = false) where T : MonoBehaviour => Engine.AsPrefab(() =>
        {
            // A null target adds no call here; the call to T is added on the next line, to the T
            // component on the button itself.
            Button b = Btn(typeof(T).Name, null, null, null);
            b.onClick.AddPersistent(b.gameObject.With<T>(), method);
            // Named later renames each clone from its label, e.g. "Group Eyes" or "Option Heart".
            b.gameObject.With<Named>(n => n.prefix = prefix);
            Label(label, b.transform);
            // Only the group prefab gets the EditImg child picture.
            if (picture) Ui("EditImg", b.transform, typeof(Image));
            return b.gameObject;
        });

        static void Scene()
        {
            Go("APICustomize").With<APICustomize>();
            Transform canvas = Ui("Canvas - Edit", null, typeof(Canvas)).transform;
            Transform face = Ui("Face", canvas).transform;
            // Builds one part group. The group name is the prefix, its model sprite is "Edit" plus
            // the group name, it starts with an empty resource list, and each image name becomes a
            // new Image under Face. For example, Part("Glasses", "Eyeglass") affects a single
            // image.
            Pack Part(string group, params string[] images) => new Pack
            {
                prephrase = group, imgModel = Art("Edit" + group), resources = new List<CustomizeIxneno_Screen.Resource>(),
                imgsToAffect = images.Select(n => Ui(n, face).With<Image>()).ToList(),
            };

            GameObject groups = Ui("Groups", canvas), edit = Ui("Edit", canvas);
            Ui("Group_EditOptions", groups.transform);
            // Group buttons are labelled by a "Text" child and carry the picture; option buttons
            // are labelled by a "Name" child.
            GameObject item = Clickable<CustoMizeItem>("CustomizeThisItem", "Group ", "Text", true);
            GameObject option = Clickable<CustomizeOption>("ChooseThis", "Option ", "Name");

            CustomizeIxneno_Screen screen = Go("CustomizeScreen").With<CustomizeIxneno_Screen>(s =>
            {
                // Four groups in this order: Eyes, Cheek, Face and Glasses, each with its own face
                // images.
                s.resources = new List<Pack>
                {
                    Part("Eyes", "Left_Eye", "Right_Eye"), Part("Cheek", "Bochecha_Right", "Bochecha"),
                    Part("Face", "FeatRight", "FeatLeft"), Part("Glasses", "Eyeglass"),
                };
                s.objModel = item;
                s.objModelOption = option;
                s.objOption = groups;
                s.ObjEdit = edit;
                s.options = Ui("Options", edit.transform).transform;
                s.sprChosen = Art("OptionChosen");
                s.sprNotChosen = Art("OptionNotChosen");
            });
            Btn("BtnBackGroups", edit.transform, screen, "GoBackToMenu");
            Btn("BtnSave", groups.transform, screen, "EndEditing");
            // The option editor starts hidden, so the scene opens on the group list.
            edit.SetActive(false);
            Label("txtCoins", canvas);
            Label("txtCoinsBack", canvas);
            Ui("Block", canvas, typeof(Image));
            Ui("Load", canvas, typeof(Image));

            GameObject confirm = Ui("ConfirmBuy", canvas);
            // The buy prompt's script sits on the prompt object, and its outline and texts are
            // filled in from the children below.
            CustomizeBuyScreen buy = confirm.With<CustomizeBuyScreen>();
            Label("txtConfirm", confirm.transform);
            Button ok = Btn("BtnConfirm", confirm.transform, buy, "Buy");
            buy.outline = ok.gameObject.With<Outline>();
            // The confirm button's inner label starts as "Buy".
            buy.backTxt = Label("txtConfirmLabel", ok.transform, "Buy");
            buy.txtCoins_01 = Label("txtPrice", confirm.transform);
            buy.txtCoins_02 = Label("txtPriceBack", confirm.transform);
            Btn("BtnNotBuy", confirm.transform, buy, "NotBuy");
        }
    }
}
