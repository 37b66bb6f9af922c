using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Evvavo.DesktopEditor.UI;

namespace Evvavo.DesktopEditor
{
    /// <summary>
    /// Registers and checks hotkey inputs for the Editor, such as CTRL+C, CTRL+V, CTRL+S, etc.
    /// </summary>
    public class EditorHotkeyManager : MonoBehaviour, IDesktopEditorManager
    {
        /// <summary>
        /// Evaluated in order after Start sorts it by key count; Update stops at the first bind
        /// that fires, so a longer combination wins over its sub-sets within one frame.
        /// </summary>
        private List<HotkeyBind> _binds = new List<HotkeyBind>();
        private static readonly List<KeyCode> modKeys = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.LeftShift, KeyCode.RightControl, KeyCode.RightAlt, KeyCode.RightShift, KeyCode.LeftCommand, KeyCode.RightCommand };
        public EditorController EditorController;
        public EditorInputManager EditorInputManager;

        /// <summary>
        /// Makes inputs like CTRL-O and Delete execute once on press rather than repeatedly on hold
        /// </summary>
        private static bool GetKeyPress(KeyCode keyCode)
        {
            // Modifiers count while held, so a modifier pressed earlier still completes a
            // combination; only the final non-modifier key needs its down edge, which is what
            // limits a bind to one firing per press.
            return IsModKey(keyCode) ? 
                Input.GetKey(keyCode) : 
                Input.GetKeyDown(keyCode);
        }

        public static bool IsModKey(KeyCode keyCode) => modKeys.Contains(keyCode);

        private void Start()
        {
            // Only logs a duplicate; every instance still registers its own binds and runs Update.
            var managers = FindObjectsOfType<EditorHotkeyManager>();

            if (managers.Length > 1)
            {
                Debug.LogError("there's more than one HotkeyManager present");
            }

            // Fetched before the binds are created, since they take their callbacks from it.
            EditorController = GetComponent<EditorController>();

            AddHotkeyBind(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.D }, EditorController.DuplicateObject);
            AddHotkeyBind(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.C }, EditorController.Copy);
            // Registered with an empty callback, so a Ctrl+X press fires this bind and stops
            // evaluation for that frame.
            AddHotkeyBind(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.X }, NullCallback);
            AddHotkeyBind(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.V }, EditorController.Paste);
            AddHotkeyBind(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.Z }, EditorController.Undo);
            AddHotkeyBind(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.Y }, EditorController.Redo);
            AddHotkeyBind(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.S }, EditorController.Save);
            // Only Save has a right-Control variant; the other Ctrl binds need the left key.
            AddHotkeyBind(new List<KeyCode>() { KeyCode.RightControl, KeyCode.S }, EditorController.Save);

            AddHotkeyBind(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.A }, EditorController.SelectAllObjects);
            AddHotkeyBind(new List<KeyCode>() { KeyCode.W }, EditorInputManager.EnableMoveTool);
            AddHotkeyBind(new List<KeyCode>() { KeyCode.E }, EditorInputManager.EnableRotateTool);
            AddHotkeyBind(new List<KeyCode>() { KeyCode.R }, EditorInputManager.EnableScaleTool);
            AddHotkeyBind(new List<KeyCode>() { KeyCode.Q }, EditorInputManager.EnableHandTool);
            AddHotkeyBind(new List<KeyCode>() { KeyCode.F }, EditorInputManager.FocusOnObject);
            AddHotkeyBind(new List<KeyCode>() { KeyCode.Delete }, EditorController.OnDeleteKeyPressed);

            // Shares X with Ctrl+X; during a Ctrl+X press the longer bind is reached first and
            // fires, so this one is not checked that frame.
            AddHotkeyBind(new List<KeyCode>() { KeyCode.X }, EditorController.SwitchSpaceMode);
            AddHotkeyBind(new List<KeyCode>() { KeyCode.Z }, EditorController.SwitchPivotMode);

            AddHotkeyBind(new List<KeyCode>() { KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.C }, EditorController.SwitchColliderVisualizationMode);

            // sorted by amount of keys descending - catch more complex hotkeys first to prevent false positives for sub-sets of hotkeys
            _binds = _binds.OrderByDescending(x => x.KeyCount).ToList();
        }

        /// <summary>
        /// This is to stop Hotkeys firing if a modal window is active
        /// we don't want people to delete objects while a modal is active!
        /// !!!WARNING!!!
        /// This logic has the side effect such that if a single key in a combined shortcut (ex. Ctrl + Z)
        /// is pressed separately before the modal opens, without any of the shortcut going off,
        /// the shortcut will still fire when all keys were released after the modal was already closed
        /// </summary>
        private void Update()
        {
            if (ModalWindow.IsModalWindowActive)
            {
                return;
            }

            for (int i = 0; i < _binds.Count; i++)
            {
                // HotkeyBind is a struct, so the copy has to be written back or its IsFired change
                // is lost.
                HotkeyBind bind = _binds[i];
                bind.Evaluate();
                _binds[i] = bind;
                // A fired bind ends evaluation for this frame, and binds after it keep their
                // previous IsFired state.
                if (bind.IsFired)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// If multiple keycodes are provided, this method assumes they should be pressed in combination
        /// </summary>
        public void AddHotkeyBind(List<KeyCode> codes, Action onPress)
        {
            // Throws on null or empty input and on a set of keys equal to an existing bind; an
            // ArgumentNullException is also thrown for an empty list.
            if (onPress == null)
            {
                throw new ArgumentNullException(nameof(onPress), "hotkey action cannot be null");
            }

            if (codes == null || codes.Count == 0)
            {
                throw new ArgumentNullException(nameof(codes), "keycode list cannot be null or contain 0 elements");
            }

            HotkeyBind newBind = new HotkeyBind(codes, onPress);
            // Equality ignores key order, so Ctrl+C and C+Ctrl count as the same bind.
            if (_binds.Any(bind => bind.Equals(newBind)))
            {
                throw new Exception("bind already exists");
            }

            _binds.Add(newBind);
        }

        private struct HotkeyBind
        {
            private readonly List<KeyCode> _keyCodes;
            private readonly Action _onHotkeyPress;

            public bool IsFired { get; private set; }
            /// <summary>
            /// Number of keys, used only as the sort key in Start.
            /// </summary>
            public int KeyCount { get; private set; }

            public HotkeyBind(List<KeyCode> codes, Action onPress)
            {
                KeyCount = codes.Count;
                _keyCodes = codes;
                _onHotkeyPress = onPress;
                IsFired = false;
            }


            /// <summary>
            /// All keys have to pass in the same frame. IsFired resets as soon as any key fails,
            /// and the action runs once, on the frame when the last key first passes.
            /// </summary>
            public void Evaluate()
            {
                foreach (var keyCode in _keyCodes)
                {
                    if (!GetKeyPress(keyCode))
                    {
                        IsFired = false;
                        return;
                    }
                }

                if (IsFired)
                {
                    return;
                }

                IsFired = true;
                _onHotkeyPress.Invoke();
            }


            /// <summary>
            /// Compares key sets by count and membership only; the callback is not compared.
            /// </summary>
            public bool Equals(HotkeyBind other)
            {
                if (other._keyCodes.Count != _keyCodes.Count)
                {
                    return false;
                }

                foreach (var keyCode in _keyCodes)
                {
                    if (!other._keyCodes.Contains(keyCode))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public void OnStateChange(bool isEditor)
        {
        }

        private static void NullCallback() { }
    }
}
