/*
 * Reads mouse and Alt input each frame and turns it into editor tool changes and camera calls.
 * Unity runs Update before LateUpdate, so Update first restores the stored tool once the right and
 * middle buttons and Alt are up, shows the grabbing cursor during a Hand drag, and records whether
 * a new press began over UI. LateUpdate then reads the mouse axes and, unless that press began
 * over UI, picks one camera action in priority order: middle drag, scroll zoom, right drag, Alt
 * orbit, left-drag Hand, otherwise idle. The public Enable*Tool and FocusOnObject methods do
 * nothing while an input field has focus.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    /// <summary>
    /// Provides editor camera movement functionality, such as zoom (scroll wheel), rotation (alt+LMC), offsetting
    /// (RMC), target focus (F), etc. Also provides base editor functionality without keyboard actions, like clicking
    /// Main Toolbar buttons cause Tool change events here
    /// </summary>
    public class EditorInputManager : MonoBehaviour, IDesktopEditorManager
    {
        [SerializeField] private EditorController _editorController;
        
        /// <summary>
        /// Scales the raw scroll-axis value before MagnifierTool, e.g. a wheel value of 0.1 becomes
        /// a zoom input of 35.
        /// </summary>
        private const float WheelScrollMultiplier = 350f;
        private const float RotationSpeedMultiplier = 3f;
        /// <summary>
        /// Seconds of inertia granted by each right-drag frame; LateUpdate counts it down by
        /// Time.deltaTime once the right button is up.
        /// </summary>
        private const float InertialMoveDefaultTime = 0.5f;
        
        private Vector3 _lastPos;
        private float _inertialMoveTime;
        /// <summary>
        /// Set only when a mouse button goes down, and cleared by OnStateChange; while true,
        /// LateUpdate skips every camera action.
        /// </summary>
        public bool IsStartOverUI;

        /// <summary>
        /// The bounds are inclusive, so a cursor exactly at Screen.width or Screen.height still
        /// counts as inside.
        /// </summary>
        public static bool CursorIsOverWindow => Input.mousePosition.x >= 0 && Input.mousePosition.y >= 0 && Input.mousePosition.x <= Screen.width && Input.mousePosition.y <= Screen.height;

        private EditorCameraController _editorCameraController => EditorCameraController.Instance;
        private bool IsPointerOverUI => EditorCanvasEventSystem.IsPointerOverUI;

        /// <summary>
        /// Generalizes most camera logic, multiple key inputs can use one tool logic if we want to
        /// for example, no difference between <see cref="EditorCameraController.MagnifierTool"/> on Scroll Wheel/Alt+RMC
        /// </summary>
        private void Update()
        {
            // The tool cannot be restored until all keys are up.
            if (!IsModKeysPressed() && _editorController.CanBeRestored() && _editorController.CurrentTool != EditorTool.ObjectPlacing)
            {
                _editorController.RestoreCurrentTool();
            }
            
            if (_editorController.CurrentTool == EditorTool.Hand && 
                Input.GetMouseButton(0) && 
                !IsPointerOverUI && 
                !IsStartOverUI)
            {
                CursorChanger.AddCursorOverriding(CursorChanger.Instance.Grabbing, false);
            }
            else
            {
                CursorChanger.RemoveCursorOverriding(CursorChanger.Instance.Grabbing);
            }
            

            if (Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKeyDown(KeyCode.Mouse1) || Input.GetKeyDown(KeyCode.Mouse2))
            {
                // Because this is sampled only on the press frame, a drag that starts over a panel
                // stays blocked after the cursor leaves it, and the reverse also holds.
                IsStartOverUI = IsPointerOverUI;
            }
        }

        private void LateUpdate()
        {
            float hor = Input.GetAxis("Mouse X");
            float ver = Input.GetAxis("Mouse Y");
            float wheel = Input.GetAxis("Mouse ScrollWheel");

            // Calculating inertial movement direction
            Vector3 direction = (_lastPos - Input.mousePosition) * 0.5f;
            // Updated before the UI early return so the delta stays correct on the first frame
            // after blocking ends; moving from (100,100) to (110,96) gives a direction of
            // (-5,2,0).
            _lastPos = Input.mousePosition;

            if (IsStartOverUI)
            {
                return;
            }

            // Middle drag outranks every other branch and returns early, which also skips the
            // inertia countdown that frame.
            if (Input.GetMouseButton(2/*middle mouse button*/))
            {
                _editorCameraController.HandTool(hor, -ver);
                _editorController.ChangeTool(EditorTool.HandMMB);
                return;
            }

            // A wheel turn over UI or outside the window falls through to the right-button and Alt
            // checks instead of zooming.
            if (Mathf.Abs(wheel) > 0 && !IsPointerOverUI && CursorIsOverWindow)
            {
                _editorCameraController.MagnifierTool(wheel * WheelScrollMultiplier, 0);
            }
            else if (Input.GetMouseButton(1/*right mouse button*/))
            {
                if (Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.LeftAlt))
                {
                    _editorController.ChangeTool(EditorTool.Magnify);
                    _editorCameraController.MagnifierTool(-direction.x, direction.y);
                }
                else
                {
                    _editorController.ChangeTool(EditorTool.Eye);
                    // Refilled on every right-drag frame, so inertia only starts draining after
                    // the button is released.
                    _inertialMoveTime = InertialMoveDefaultTime;
                    _editorCameraController.EyeTool(hor * RotationSpeedMultiplier, ver * RotationSpeedMultiplier, false);
                }
            }
            else if ((Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.LeftAlt)) && !BoxSelector.IsSelecting)
            {
                // Alt alone switches to Eye even without a click; EyeTool itself is called only
                // while the left button is held, and the branch is skipped during box selection.
                _editorController.ChangeTool(EditorTool.Eye);
                
                if (Input.GetMouseButton(0))
                {
                    _editorCameraController.EyeTool(hor * RotationSpeedMultiplier, ver * RotationSpeedMultiplier, true);
                }
            }
            else if (Input.GetMouseButton(0/*left mouse button*/) && _editorController.CurrentTool == EditorTool.Hand)
            {
                _editorCameraController.HandTool(hor, -ver);
            }
            else
            {
                _editorCameraController.Idle();
            }
            
            // Sits after the branch chain, so inertia keeps running during scroll, Alt or idle
            // frames; the timer can end slightly below zero.
            if (!Input.GetMouseButton(1) && _inertialMoveTime > 0)
            {
                _editorCameraController.InerialMovement();
                _inertialMoveTime -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Update waits for all of these to be released before restoring the tool; Ctrl and Shift
        /// are not included.
        /// </summary>
        private bool IsModKeysPressed() => 
            Input.GetMouseButton(1) ||
            Input.GetMouseButton(2) ||
            Input.GetKey(KeyCode.LeftAlt) || 
            Input.GetKey(KeyCode.RightAlt);

        public void FocusOnObject()
        {
            if (InputFieldHandler.AnyIsFocused)
            {
                return;
            }

            _editorCameraController.FocusOnObjects();
        }

        public void EnableMoveTool() => EnableTool(EditorTool.Move);
        public void EnableRotateTool() => EnableTool(EditorTool.Rotate);
        public void EnableScaleTool() => EnableTool(EditorTool.Scale);
        public void EnableHandTool() => EnableTool(EditorTool.Hand);

        private void EnableTool(EditorTool tool)
        {
            if (InputFieldHandler.AnyIsFocused)
            {
                return;
            }

            // Tool hotkeys are ignored during a right-button drag, so the Eye tool set by
            // LateUpdate is not replaced mid-drag.
            if (Input.GetMouseButton(1))
            {
                return;
            }

            _editorController.ChangeTool(tool);
        }

        public void OnStateChange(bool isEditor)
        {
            // Clears the flag so that a press begun before the state change does not keep the
            // camera blocked.
            IsStartOverUI = false;
        }
    }
}
