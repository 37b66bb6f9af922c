// The start: the editor's toolbar along the top of the screen, its buttons wired as the scene wires them.
using System.Collections.Generic;
using Evvavo.DesktopEditor;
using Evvavo.DesktopEditor.UI;
using SmartLocalization.Editor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Evvavo.Start
{
    internal static class Toolbar
    {
        /// <summary>
        /// Every toolbar button is 60 by 30 and hangs from the bar's top-left corner, since
        /// UiKit.Rect uses the anchor as the pivot too; slots sit 64 apart, leaving a 4-unit gap,
        /// so slot 0 lands at x 10 and slot 3 at 10 + 64 * 3 = 202, both 5 down from the top edge.
        /// </summary>
        private static readonly Vector2 TopLeft = new Vector2(0f, 1f), Size = new Vector2(60f, 30f);
        /// <summary>
        /// The next free slot, counting from the left; Add and States advance it, so the order of
        /// calls in Build fixes each button's position.
        /// </summary>
        private static int _slot;

        /// <summary>The next button of the bar, left to right.</summary>
        private static Button Add(Transform bar, string name, string text = null)
            => UiKit.Button(bar, name, text ?? name, TopLeft, new Vector2(10f + 64f * _slot++, -5f), Size);

        /// <summary>A toolbar group that follows the editor's state.</summary>
        private static T Group<T>(Transform bar, string name, EditorController controller) where T : MonoBehaviour
        {
            // The group's own rectangle has zero size and only carries the component; its buttons
            // are parented to the bar, not to this rectangle.
            var group = UiKit.Rect(bar, name, TopLeft, Vector2.zero, Vector2.zero).gameObject.AddComponent<T>();
            // Hands the controller to the group by field name, so the string must match the
            // group's private field.
            Player.SetField(group, "_editorController", controller);
            return group;
        }

        /// <summary>The buttons of a group's states, in one slot: the group shows one of them at a time; each switches it.</summary>
        private static GameObject[] States(Transform bar, UnityAction onClick, params string[] names)
        {
            // All state buttons of one group take this single slot and overlap exactly; in Build
            // the pivot pair gets slot 4 (x 266), the space pair slot 5 and the three collider
            // views slot 6.
            int slot = _slot++;
            var states = new GameObject[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                Button button = UiKit.Button(bar, names[i], names[i], TopLeft, new Vector2(10f + 64f * slot, -5f), Size);
                // Every state button gets the same listener, so whichever one is showing, a click
                // goes to the group's switching method.
                button.onClick.AddListener(onClick);
                states[i] = button.gameObject;
            }

            return states;
        }

        private static InteractableButtonView View(Button button)
        {
            // Wraps the button so it can be greyed out: the view receives the button, its image
            // and gray as the disabled colour.
            var view = button.gameObject.AddComponent<InteractableButtonView>();
            Player.SetField(view, "_button", button);
            Player.SetField(view, "_image", button.image);
            Player.SetField(view, "_disableColor", Color.gray);
            return view;
        }

        internal static void Build(List<GameObject> roots)
        {
            // Starts the slot count again from the left edge, so a second Build does not place its
            // buttons after the first build's.
            _slot = 0;
            var controller = EditorScene.Find<EditorController>();
            var ui = controller.GetComponent<EditorUIManager>();
            // Sorting order 1 draws this canvas above canvases of order 0; UiKit.Canvas returns it
            // inactive, so it is switched on here.
            Canvas canvas = UiKit.Canvas("Toolbar", 1);
            canvas.gameObject.SetActive(true);
            canvas.gameObject.AddComponent<CanvasPointerHandler>();
            // Passing false keeps the canvas's local layout instead of adjusting it to preserve
            // its world position under EditorUI.
            canvas.transform.SetParent(EditorScene.EditorUI, false);
            RectTransform bar = UiKit.Rect(canvas.transform, "Bar", TopLeft, Vector2.zero, new Vector2(1920f, 40f));
            // Raising anchorMax to (1, 1) after Rect stretches the bar's anchors along the
            // canvas's top edge; its height stays 40 because both anchors share y = 1.
            bar.anchorMax = Vector2.one;
            UiKit.Image(bar, new Color(0.15f, 0.15f, 0.15f));

            // The tools group sits on the bar itself rather than on a rectangle of its own, and
            // its four buttons take slots 0 to 3.
            var tools = bar.gameObject.AddComponent<ToolsGroup>();
            Player.SetField(tools, "_editorController", controller);
            // Each pair gives the group's field name and the tool id passed to ChangeTool; the
            // label capitalises the id, so "hand" becomes "Hand", and each lambda captures its own
            // iteration's tool.
            foreach (var (field, tool) in new[] { ("_handTool", "hand"), ("_moveTool", "move"), ("_rotateTool", "rotate"), ("_scaleTool", "scale") })
            {
                Button button = Add(bar, char.ToUpper(tool[0]) + tool.Substring(1));
                button.onClick.AddListener(() => ui.ChangeTool(tool));
                Player.SetField(tools, field, button);
            }

            var pivot = Group<ToolsPivotGroup>(bar, "PivotGroup", controller);
            GameObject[] pivots = States(bar, pivot.ChangePivotMode, "Pivot", "Center");
            pivot.PivotButton = pivots[0];
            pivot.CenterButton = pivots[1];

            var space = Group<ToolsSpaceGroup>(bar, "SpaceGroup", controller);
            GameObject[] spaces = States(bar, space.ChangeSpaceMode, "Local", "World");
            space.LocalButton = spaces[0];
            space.WorldButton = spaces[1];

            var colliders = Group<ToolsCollidersGroup>(bar, "CollidersGroup", controller);
            GameObject[] views = States(bar, colliders.ChangeColliderVisualisationType, "Colliders: none", "Colliders: edges", "Colliders: solid");
            colliders.NoneButton = views[0];
            colliders.EdgesButton = views[1];
            colliders.SolidButton = views[2];

            var undoRedo = bar.gameObject.AddComponent<UndoRedoButtonsView>();
            Button undo = Add(bar, "Undo"), redo = Add(bar, "Redo");
            undo.onClick.AddListener(controller.Undo);
            redo.onClick.AddListener(controller.Redo);
            Player.SetField(undoRedo, "UndoButtonView", View(undo));
            Player.SetField(undoRedo, "RedoButtonView", View(redo));

            var copyPaste = bar.gameObject.AddComponent<CopyPasteButtonsView>();
            Button copy = Add(bar, "Copy"), paste = Add(bar, "Paste");
            Player.SetField(copyPaste, "CopyButtonView", View(copy));
            Player.SetField(copyPaste, "PasteButtonView", View(paste));

            var files = bar.gameObject.AddComponent<FilesButtonView>();
            Button save = Add(bar, "Save");
            // The search includes inactive children to reach the label UiKit.Button made from
            // "Save", and the localized key then supplies the shown text.
            save.GetComponentInChildren<TMP_Text>(true).gameObject.AddComponent<LocalizedTextMeshPro>().localizedKey = "SAVE";
            save.onClick.AddListener(controller.Save);
            Player.SetField(files, "_saveButtonView", View(save));

            // Play is named "Play" but labelled "Desktop", then localized; only the VR, AR and
            // NettleDesk buttons are handed to the group, while Play is wired straight to the
            // controller.
            var modes = UiKit.Rect(bar, "GameModes", TopLeft, Vector2.zero, Vector2.zero).gameObject.AddComponent<GameModeButtonsGroup>();
            Button play = Add(bar, "Play", "Desktop");
            play.onClick.AddListener(controller.SetDesktopPlayerMode);
            play.GetComponentInChildren<TMP_Text>(true).gameObject.AddComponent<LocalizedTextMeshPro>().localizedKey = "MULTIPLAYER_DESKTOP";
            Button vr = Add(bar, "VR"), ar = Add(bar, "AR"), nettleDesk = Add(bar, "NettleDesk");
            vr.onClick.AddListener(controller.SetVRMode);
            ar.onClick.AddListener(controller.SetARMode);
            nettleDesk.onClick.AddListener(controller.SetNettleDeskMode);
            modes.VRButton = vr.gameObject;
            modes.ARButton = ar.gameObject;
            modes.NettleDeskButton = nettleDesk.gameObject;

            Button versions = Add(bar, "Versions");
            // The version button takes slot 16 (x 1034) and gets two blank placeholder sprites,
            // one plain and one for the updated state.
            var checker = versions.gameObject.AddComponent<ToolbarVersionButtonUpdateChecker>();
            Player.SetField(checker, "_defaultSprite", UiKit.Blank("version"));
            Player.SetField(checker, "_highlightedSprite", UiKit.Blank("version-updated"));
        }
    }
}
