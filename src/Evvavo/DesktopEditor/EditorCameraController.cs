/*
 * Drives the desktop editor camera: it publishes its Camera to other systems, moves to the scene's
 * spawn pose, and runs the focus, move, rotate, pan and zoom tools on request. UpdateUsingTool
 * tracks the tool in use and resets tool values whenever the tool changes or the camera was marked
 * idle. Platform and game mode events switch the whole object on or off. Those subscriptions
 * therefore live in Awake and OnDestroy rather than OnEnable and OnDisable, so a disabled camera
 * can still be turned back on.
 */
using System.Collections.Generic;
using UnityEngine;
using Evvavo.Data.ServerData;
using Evvavo.DesktopEditor.Tools;
using Evvavo.Models.Data;
using Evvavo.Public;

namespace Evvavo.DesktopEditor
{
    /// <summary>
    /// Editor camera
    /// </summary>
    public class EditorCameraController : MonoBehaviour
    {
        /// <summary>
        /// <see cref="EditorCameraController"/> instance
        /// </summary>
        public static EditorCameraController Instance;

        /// <summary>
        /// While true, the next tool call resets tool values even when the same tool is used again.
        /// Idle sets it and UpdateUsingTool clears it.
        /// </summary>
        private bool _isIdle = true;

        [SerializeField] private FocusOnObjectTool _focusOnObjectTool = null;

        [SerializeField] private MagnifierTool _magnifierTool = null;

        [SerializeField] private HandTool _handTool = null;

        [SerializeField] private RotateTool _rotateTool = null;

        [SerializeField] private MoveTool _moveTool = null;

        /// <summary>
        /// Editor <see cref="Camera"/> instance
        /// </summary>
        public Camera Camera;

        [SerializeField] private EditorController _editorController = null;

        /// <summary>
        /// Tool in use; its values are reset when another tool takes over or the mode changes.
        /// </summary>
        private CameraTool _lastTool = null;
        /// <summary>
        /// Set by FocusOnObjects and cleared by HandTool; EyeTool can orbit the selection only
        /// while it is set.
        /// </summary>
        private bool _isFocusedOnObject = false;
        private Scene currentScene;

        private void Awake()
        {
            if (!Instance)
            {
                Instance = this;
            }
            // Filled here as well when it is not assigned in the inspector, since OnEnable runs
            // only afterwards.
            if (!Camera)
            {
                Camera = GetComponent<Camera>();
            }
            // Published here so other systems can reach the camera once this object has woken.
            CameraManager.DesktopEditorCamera = Camera;
            ObjectPlacingHelper.MainCam = Camera;
            // Kept for the object's whole life: the mode handlers deactivate this object and must
            // still run to reactivate it.
            ProjectData.PlatformModeChanged += OnPlatformModeChanged;
            global::PlayerAnchorManager.SpawnPointInitialized += MoveToSpawnPoint;
            global::PlayerAnchorManager.SceneLoaded += BindCurrentScene;
        }
        
        private void OnDestroy()
        {
            ProjectData.PlatformModeChanged -= OnPlatformModeChanged;
            // GameModeChanged is subscribed only in editor platform mode; removing a handler that
            // was never added does nothing.
            ProjectData.GameModeChanged -= OnGameModeChanged;
            global::PlayerAnchorManager.SpawnPointInitialized -= MoveToSpawnPoint;
            global::PlayerAnchorManager.SceneLoaded -= BindCurrentScene;
        }

        private void OnEnable()
        {
            if (!Camera)
            {
                Camera = GetComponent<Camera>();
            }
        }

        private void Start()
        {
            if (gameObject.GetComponent<Rigidbody>())
            {
                // Freezing rotation keeps physics from turning a camera that carries a Rigidbody.
                gameObject.GetComponent<Rigidbody>().freezeRotation = true;
            }
        }

        private void BindCurrentScene(Scene scene)
        {
            // Stores the loaded scene so later spawn point events use its camera pose.
            currentScene = scene;
            MoveToSpawnPoint();
        }

        private void MoveToSpawnPoint()
        {
            // A scene pose wins, with position and rotation each applied only when set. Otherwise
            // the camera goes to the shared spawn point raised 1.6 units: a spawn at (2, 0, 5)
            // gives (2, 1.6, 5).
            if (currentScene?.Data != null)
            {
                if (currentScene.Data.CameraSpawnPosition != null)
                {
                    transform.position = currentScene.Data.CameraSpawnPosition;
                }

                if (currentScene.Data.CameraSpawnRotation != null)
                {
                    transform.rotation = currentScene.Data.CameraSpawnRotation;
                }
            }
            else
            {
                transform.position = global::PlayerAnchorManager.SpawnPoint.position + new Vector3(0, 1.6f, 0);
                transform.rotation = global::PlayerAnchorManager.SpawnPoint.rotation;
            }
        }

        /// <summary>
        /// Sets camera to idle
        /// </summary>
        public void Idle()
        {
            // The next tool call then starts from reset values, even for the same tool.
            _isIdle = true;
        }

        private Coroutine _smoothMoveCorutine;

        /// <summary>
        /// To focus on selected objects
        /// </summary>
        public void FocusOnObjects()
        {
            UpdateUsingTool(_focusOnObjectTool);
            // With nothing selected, only the tool switch happens.
            if (_editorController.SelectedObjectsTransform.Count > 0)
            {
                // A running smooth move is stopped first; the ref argument receives the new
                // coroutine so later calls can stop it.
                StopFocusing();
                _focusOnObjectTool.SmoothMoveToTarget
                (
                          _editorController.SelectedObjectsTransform,
                          Camera,
                                this,
                    ref _smoothMoveCorutine
                );
                _isFocusedOnObject = true;
                _editorController.InputManager.IsStartOverUI = false;
            }
        }

        private void StopFocusing()
        {
            // Stops a smooth focus move still in progress so direct camera input takes over.
            if (_smoothMoveCorutine != null)
            {
                StopCoroutine(_smoothMoveCorutine);
            }
        }

        /// <summary>
        /// Move and rotate camera
        /// </summary>
        public void EyeTool(float xAxis, float yAxis, bool canOrbit)
        {
            // Move counts as the last tool and rotate as affected, so both are reset only when
            // coming from another tool or from idle.
            UpdateUsingTool(_moveTool, _rotateTool);
            StopFocusing();
            _moveTool.Execute(Camera);

            // Rotation orbits the selection only after a focus and when the caller allows it;
            // otherwise a null target is passed.
            List<Transform> target = _isFocusedOnObject && canOrbit ? _editorController.SelectedObjectsTransform : null;
            _rotateTool.Execute(xAxis, yAxis, Camera, target);
        }

        /// <summary>
        /// Handle movement inertial
        /// </summary>
        public void InerialMovement()
        {
            _moveTool.InerialMovement(Camera);
        }

        /// <summary>
        /// Move camera
        /// </summary>
        public void HandTool(float xAxis, float yAxis)
        {
            UpdateUsingTool(_handTool);
            _handTool.Execute(xAxis, yAxis, Camera);
            // Panning ends the focus, so later rotation no longer orbits.
            _isFocusedOnObject = false;
        }

        /// <summary>
        /// Zoom camera
        /// </summary>
        public void MagnifierTool(float xAxis, float yAxis)
        {
            UpdateUsingTool(_magnifierTool);
            _magnifierTool.Execute(xAxis, yAxis, Camera);
        }

        private void OnPlatformModeChanged(PlatformMode mode)
        {
            if (_lastTool)
            {
                _lastTool.ResetValues();
            }

            // Only editor mode keeps the camera, and its activity then follows the game mode. VR,
            // Audience and MR unhook game mode events and disable it; any other mode leaves it as
            // it is.
            switch (mode)
            {
                case PlatformMode.Editor:
                    ProjectData.GameModeChanged += OnGameModeChanged;
                    OnGameModeChanged(ProjectData.GameMode);
                    break;
                case PlatformMode.VR:
                    ProjectData.GameModeChanged -= OnGameModeChanged;
                    gameObject.SetActive(false);
                    break;
                case PlatformMode.Audience:
                    ProjectData.GameModeChanged -= OnGameModeChanged;
                    gameObject.SetActive(false);
                    break;
                case PlatformMode.MR:
                    ProjectData.GameModeChanged -= OnGameModeChanged;
                    gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
        }

        private void OnGameModeChanged(GameMode mode)
        {
            if (_lastTool)
            {
                _lastTool.ResetValues();
            }
            gameObject.SetActive(mode == GameMode.GamePlay);
        }

        private void UpdateUsingTool(CameraTool lastTool, params CameraTool[] affectedTools)
        {
            // Repeated calls with the same tool keep its current values; switching tools, or an
            // idle camera, triggers the resets below.
            if (_lastTool == lastTool && !_isIdle)
            {
                return;
            }

            // The outgoing tool, the incoming tool and every affected tool are all reset. Example:
            // HandTool then EyeTool resets the hand, move and rotate tools.
            if (_lastTool)
            {
                _lastTool.ResetValues();
            }
            _lastTool = lastTool;
            _isIdle = false;

            if (lastTool)
            {
                lastTool.ResetValues();
            }

            foreach (CameraTool tool in affectedTools)
            {
                tool.ResetValues();
            }
        }
    }
}
