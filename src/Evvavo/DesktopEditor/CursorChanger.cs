/*
 * Picks the mouse cursor from three sources in order of priority. First comes a static stack of
 * overriding cursors, where the last one added wins. Next, the default cursor is used whenever the
 * pointer is over UI. Otherwise a cursor is mapped from the current editor tool. The state is
 * static and shared, but the cursor assets live on the first instance, so the static methods do
 * nothing until Awake sets Instance. Every change ends in UpdateCursor, and while OnSpawn is true
 * the stack ignores adds and removes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    [System.Serializable]
    public class CursorData
    {
        public Texture2D Texture;
        public Vector2 Pivot;
    }
    
    public class CursorChanger : MonoBehaviour
    {
        public static CursorChanger Instance { get; private set; }
        public static CursorData CurrentCursor { get; set; }

        public bool OnSpawn
        {
            get => _onSpawn;
            set
            {
                if (value)
                {
                    // Grabbing is pushed before the flag is set, because AddCursorOverriding
                    // returns early once _onSpawn is true.
                    AddCursorOverriding(Grabbing);
                    UpdateCursor();
                    
                    _onSpawn = true;
                }
                else
                {
                    _onSpawn = false;
                    
                    // Turning off empties the whole stack, not just Grabbing, so overrides added
                    // before the spawn are dropped too.
                    ClearAndUpdateCursor();
                    UpdateCursor();
                }
            }
        }
        
        private bool _onSpawn;
        
        /// <summary>
        /// Overriding cursors in rising priority, and the last element is shown. Entries are
        /// unique, because AddCursorOverriding removes an existing copy before inserting it again.
        /// </summary>
        private static List<CursorData> _overriding = new List<CursorData>();
        private static EditorTool _currentTool = EditorTool.None;
        
        public CursorData Default;
        public CursorData Eye;
        public CursorData Grab;
        public CursorData Grabbing;
        public CursorData Pointer;
        public CursorData Zoom;
        public CursorData Text;
        public CursorData HorizontalResize;
        public CursorData VerticalResize;

        private void Awake()
        {
            if (Instance == null)
            {
                // Only the first instance is kept, so the static methods read the cursor assets
                // from that one.
                Instance = this;
            }
        }

        public static void SetToolCursor(EditorTool newTool)
        {
            // Going from object placing to no tool pushes Grab as an override. It stays until it
            // is removed or the stack is cleared.
            if (_currentTool == EditorTool.ObjectPlacing && newTool == EditorTool.None)
            {
                AddCursorOverriding(Instance.Grab);
            }
            
            _currentTool = newTool;
            UpdateCursor();
        }

        public static void RevertToolCursor()
        {
            // Drops all overrides so the UI or tool cursor shows again. The current tool itself is
            // unchanged.
            _overriding.Clear();
            UpdateCursor();
        }

        public static void AddCursorOverriding(CursorData cursor, bool first = false)
        {
            if (!Instance)
            {
                return;
            }
            
            if (Instance._onSpawn)
            {
                return;
            }
            
            // Re-adding a cursor moves it. With the stack [Pointer, Text], adding Pointer gives
            // [Text, Pointer], and Pointer is shown.
            if (_overriding.Contains(cursor))
            {
                _overriding.Remove(cursor);
            }
            
            if (first)
            {
                // Inserting at the bottom means this cursor shows only when no other override is
                // present.
                _overriding.Insert(0, cursor);
            }
            else
            {
                _overriding.Add(cursor);
            }

            UpdateCursor();
        }

        public static void RemoveCursorOverriding(CursorData cursor)
        {
            if (!Instance)
            {
                return;
            }
            
            if (Instance._onSpawn)
            {
                return;
            }
            
            if (_overriding.Contains(cursor))
            {
                _overriding.Remove(cursor);
            }
            
            UpdateCursor();
        }

        private static void UpdateCursor()
        {
            if (!Instance)
            {
                return;
            }

            if (_overriding.Count > 0)
            {
                SetCursor(_overriding.LastOrDefault());
                return;
            }

            // Over UI, the default cursor beats the tool cursor but not an override.
            if (EditorCanvasEventSystem.IsPointerOverUI)
            {
                SetCursor(Instance.Default);
                return;
            }
            
            switch (_currentTool)
            {
                case EditorTool.Hand:
                    SetCursor(Instance.Grab);
                    break;
                case EditorTool.HandMMB:
                    SetCursor(Instance.Grabbing);
                    break;
                case EditorTool.Eye:
                    SetCursor(Instance.Eye);
                    break;
                case EditorTool.Magnify:
                    SetCursor(Instance.Zoom);
                    break;
                default:
                    SetCursor(Instance.Default);
                    break;
            }
        }

        public static void ClearAndUpdateCursor()
        {
            _overriding.Clear();
            UpdateCursor();
        }

        private static void SetCursor(CursorData cursor)
        {
            // The comparison is by reference, so choosing the cursor already in use skips the
            // platform call.
            if (CurrentCursor == cursor)
            {
                return;
            }
            
            CurrentCursor = cursor;
            
            // With CursorMode.Auto, Unity uses a hardware cursor where the platform supports one.
            Cursor.SetCursor(cursor.Texture, cursor.Pivot, CursorMode.Auto);
        }
    }
}
