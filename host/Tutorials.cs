// Tutorials and the cut scene: the story cut scene over the main menu, the play scene's tutorial manager with its root,
// the booster tutorial popups (Toturial3..7), and the tutorial prefab it loads from Resources/GamePlay/Tutorials
// (FirstStart: the finger hint); and the sprite group that fades a combo or praise hint.
using System.Collections.Generic;
using SolneDex.Bubble;
using SolneDex.Bubble.Play;
using SolneDex.Bubble.Toturial;
using SolneDex.SeqAction;
using SolneDex.UI;
using SolneDex.UI.InOut;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Registers BuildFirstStartTutorial under the key "GamePlay/Tutorials/FirstStart", formed
        /// from the enum's name, so the key has to match that path exactly; only this one tutorial
        /// gets a builder here.
        /// </summary>
        static void RegisterTutorials()
        {
            Engine.RegisterPrefab("GamePlay/Tutorials/" + TutorialType.FirstStart, BuildFirstStartTutorial);
        }

        // ---- the cut scene (main menu) ----

        /// <summary>Two dialogs of two lines, each a portrait fading in and its line typed out; it starts by itself.</summary>
        static void BuildCutScene(Transform parent)
        {
            // A 720 by 1280 root matching the full screen; the panel, both dialogs and the skip
            // button are all built as its children.
            var go = Ui("CutScene", parent, 0, 0, 720, 1280).gameObject;
            go.AddComponent<CanvasGroup>();
            // This action manager is handed to the cut scene through _actionManager further down;
            // it has to be on the same root.
            var actions = go.AddComponent<SequenceActionManager>();
            var cutScene = go.AddComponent<SImpleCutScene>();
            // The panel is resized to the full 720 by 1280, so a tap anywhere on the screen
            // reaches OnPanelClick.
            var panel = Button("Panel", go.transform, "Story/Panel", 0, 0);
            ((RectTransform)panel.transform).sizeDelta = new Vector2(720, 1280);
            panel.onClick.AddListener(cutScene.OnPanelClick);
            // The dialogs are made after the panel, so as later siblings they draw above it.
            var dialogs = new[]
            {
                Dialog("Dialog1", go.transform, "Help! The bubble dragon has locked the little animals up in bubbles!", "Don't worry, I will shoot them free!"),
                Dialog("Dialog2", go.transform, "Three bubbles of one colour pop together.", "And whatever hangs under them falls. Let's go!"),
            };
            // The skip button comes last, so it draws above the dialogs and stays tappable.
            Button("SkipButton", go.transform, "Story/Skip", 260, 580).onClick.AddListener(cutScene.OnSkipButtonClick);
            // The cut scene gets its dialogs and action manager only through these named fields,
            // so the strings must match its field names.
            Set(cutScene, "Dialogs", dialogs);
            Set(cutScene, "_actionManager", actions);
        }

        /// <summary>
        /// Builds one 720 by 800 dialog panel: two portraits, each with its own CanvasGroup, and
        /// two text fields created empty while the full lines are kept in textStr01 and textStr02.
        /// </summary>
        static SImpleCutScene.DialogInfo Dialog(string name, Transform parent, string line1, string line2)
        {
            var dialog = Ui(name, parent, 0, 0, 720, 800);
            Image Portrait(string n, string sprite, float x, float y)
            {
                var image = Image(n, dialog, sprite, x, y, 240, 240);
                image.gameObject.AddComponent<CanvasGroup>();
                return image;
            }
            return new SImpleCutScene.DialogInfo
            {
                Dialog = dialog.gameObject,
                image01 = Portrait("Fairy", "Story/Fairy", -220, 200),
                text01 = Text<Text>("Line1", dialog, "", 100, 200),
                textStr01 = line1,
                image02 = Portrait("Cat", "Story/Cat", 220, -150),
                text02 = Text<Text>("Line2", dialog, "", -100, -150),
                textStr02 = line2,
            };
        }

        // ---- the play scene's tutorials ----

        static readonly Dictionary<UIPopupNameType, string> s_boosterTutorials = new Dictionary<UIPopupNameType, string>
        {
            { UIPopupNameType.Toturial3, "Aiming Line: see the whole way your bubble goes." },
            { UIPopupNameType.Toturial4, "Shield: tap it to put a shield on the bubble you shoot next." },
            { UIPopupNameType.Toturial5, "Rainbow Bubble: it takes the colour of the bubbles it touches." },
            { UIPopupNameType.Toturial6, "Bomb Bubble: it blows up the bubbles around where it lands." },
            { UIPopupNameType.Toturial7, "Fire Bubble: it burns through the bubbles it hits." },
        };

        /// <summary>The tutorial manager and its root over the HUD, and the booster tutorial popups.</summary>
        static void BuildTutorials(GameObject scene, Canvas canvas)
        {
            // The root covers the canvas and is given to the manager as m_rootTr, while the
            // manager itself lives on a scene object outside the canvas.
            var root = Ui("TutorialRoot", canvas.transform, 0, 0, 720, 1280);
            Go("TutorialManager", scene).AddComponent<TutorialManager>().m_rootTr = root;

            // One popup per dictionary entry: the key's name is both the object's name and its
            // picture sprite, for example "Tutorial/Toturial3", and the value is its text; adding
            // a tutorial needs an entry and a sprite of that name.
            foreach (var entry in s_boosterTutorials)
            {
                var popup = Ui(entry.Key.ToString(), canvas.transform, 0, 0, 720, 1280).gameObject;
                InOut(popup, MoveType.MiddleCenter);
                // The popup is known by its UIPopupNameType key.
                popup.AddComponent<UIPopup>().m_popupName = entry.Key;
                // Resized to full screen so any tap closes the tutorial through OnTouchPanelCLK,
                // wired below.
                var panel = Button("TouchPanel", popup.transform, "Tutorial/Panel", 0, 0);
                ((RectTransform)panel.transform).sizeDelta = new Vector2(720, 1280);
                Image("Picture", popup.transform, "Tutorial/" + entry.Key, 0, 150, 480, 360);
                Text<Text>("Text", popup.transform, entry.Value, 0, -100);
                Image("Pointer", popup.transform, "Tutorial/Pointer", 0, -250, 80, 80).gameObject.AddComponent<Animator>();
                panel.onClick.AddListener(popup.AddComponent<UIToturialPopup>().OnTouchPanelCLK);
            }
        }

        /// <summary>The finger that shows how to aim: it moves up from the turret.</summary>
        static GameObject BuildFirstStartTutorial()
        {
            // Built with no parent, as a free-standing object; whoever loads it places it.
            var go = Ui("FirstStart", null, 0, 0, 720, 1280).gameObject;
            var group = go.AddComponent<CanvasGroup>();
            var finger = Image("Finger", go.transform, "Tutorial/Finger", 0, -350, 100, 100);
            var anim = finger.gameObject.AddComponent<Animation>();
            // With playAutomatically off, the default clip set below does not start on enable; it
            // runs only when played.
            anim.playAutomatically = false;
            anim.AddClip(new AnimationClip { name = "MoveFinger", length = 1.5f, wrapMode = WrapMode.Loop }, "MoveFinger");
            anim.clip = anim.GetClip("MoveFinger");
            Text<Text>("Hint", go.transform, "Drag to aim, let go to shoot", 0, -200);
            // The tutorial gets its finger, animation and canvas group only through these named
            // fields.
            var tutorial = go.AddComponent<FirstStartTutorial>();
            Set(tutorial, "_fingerImage", finger);
            Set(tutorial, "_fingerAnimation", anim);
            Set(tutorial, "_canvasGroup", group);
            return go;
        }

        /// <summary>One group of all the hint's sprites, faded together.</summary>
        static SpriteGroup SpriteGroupOf(GameObject go)
        {
            // Renderers are collected once, here, including inactive children; any added later are
            // not in the group.
            var group = go.AddComponent<SpriteGroup>();
            var info = new SpriteGroupInfo { spriteRendererList = new List<SpriteRenderer>(go.GetComponentsInChildren<SpriteRenderer>(true)), updateAlpha = true };
            Set(group, "spriteGroups", new List<SpriteGroupInfo> { info });
            return group;
        }
    }
}
