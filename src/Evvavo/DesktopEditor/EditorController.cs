/*
 * Central editor MonoBehaviour that holds the editor's shared state: the selection, the active
 * tool, and the pivot, space and collider-visualization modes, each exposed through a property
 * that raises a change event. Awake gathers the sibling manager components. Whenever the platform
 * or game mode changes, CheckActivity tells each manager whether desktop edit mode is active and
 * enables or disables it to match. Selection, deletion and transform edits go through command
 * objects, and the UI layouts are rebuilt afterwards. Switches to play, VR, AR and the other
 * platform modes run through SetMode, which shows a popup first when objects have unsaved changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DesktopEditor.Scripts.Utility;
using Desktop.Scripts.DesktopPopup;
using IngameDebugConsole;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Evvavo.Core;
using Evvavo.DesktopEditor.Commands;
using Evvavo.Models.Data;
using Evvavo.WWW;
using Object = UnityEngine.Object;

namespace Evvavo.DesktopEditor
{
    
    /// <summary>
    /// Awake fetches each of these required components with GetComponent. The other managers it
    /// fetches (UI connections, highlight, projection tool, objects) are not required by attribute,
    /// so they must already be on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(EditorHotkeyManager))]
    [RequireComponent(typeof(CursorChanger))]
    [RequireComponent(typeof(EditorSpawnManager))]
    [RequireComponent(typeof(EditorInputManager))]
    [RequireComponent(typeof(EditorGizmoManager))]
    [RequireComponent(typeof(EditorUIManager))]
    public class EditorController : MonoBehaviour
    {
        /// <summary>
        /// Raised from the SelectedObjects setter with the new list, which is null after a clear.
        /// </summary>
        public event Action<List<ObjectController>> SelectedObjectsChanged;
        public event Action<ObjectController> SelectedObjectModified;
        public event Action<EditorTool> CurrentToolChanged;
        public event Action<PivotMode> PivotModeChanged;
        public event Action<ColliderVisualizationType> ColliderVisualizationTypeChanged;
        public event Action<SpaceMode> SpaceModeChanged;

        /// <summary>
        /// Used when entering edit mode: a scene with 10 or more objects shows the simplified
        /// loading view, while a scene with 9 does not.
        /// </summary>
        private const int LoadingScreenObjectCountThreshold = 10;
        private EditorUIManager _uiManager;
        private EditorHotkeyManager _hotkeyManager;
        private EditorUIConnectionsManager _uiConnectionsManager;
        [HideInInspector] public EditorSpawnManager SpawnManager;
        [HideInInspector] public EditorGizmoManager GizmoManager;
        [FormerlySerializedAs("_highlightManager")]
        public EditorHighlightManager HighlightManager;
        [HideInInspector] public EditorInputManager InputManager;
        private EditorProjectionToolManager _projectionTool;
        private EditorObjectsManager _objectsManager;

        /// <summary>
        /// Assigned in Awake. The object is kept across scene loads.
        /// </summary>
        public static EditorController Instance;
        
        public bool IsPointerOverUI => EditorCanvasEventSystem.IsPointerOverUI;

        public LogConsole LogConsole;

        private EditorTool _currentTool = EditorTool.Default;

        private SpaceMode _currentSpaceMode = SpaceMode.Locale;

        /// <summary>
        /// The setter raises CurrentToolChanged even when the value is unchanged. The early return,
        /// the gizmo update and the cursor update all live in ChangeTool, so setting this property
        /// alone only notifies listeners.
        /// </summary>
        public EditorTool CurrentTool
        {
            get => _currentTool;
            set
            {
                _currentTool = value;
                CurrentToolChanged?.Invoke(_currentTool);
            }
        }

        /// <summary>
        /// Setting this property only fires the event. ChangePivotMode also forwards the mode to
        /// the gizmo manager.
        /// </summary>
        public PivotMode CurrentPivotMode
        {
            get => _currentPivotMode;
            set
            {
                _currentPivotMode = value;
                PivotModeChanged?.Invoke(_currentPivotMode);
            }
        }
        
        public SpaceMode CurrentSpaceMode
        {
            get => _currentSpaceMode;
            set
            {
                _currentSpaceMode = value;
                SpaceModeChanged?.Invoke(_currentSpaceMode);
            }
        }

        public ColliderVisualizationType CurrentColliderVisualizationType
        {
            get => _currentColliderVisualizationType;
            set
            {
                _currentColliderVisualizationType = value;
                ColliderVisualizationTypeChanged?.Invoke(_currentColliderVisualizationType);
            }
        }

        /// <summary>
        /// Starts as an empty list but becomes null after a clear, so readers check for null.
        /// </summary>
        private List<ObjectController> _selectedObjects = new List<ObjectController>();

        public List<ObjectController> SelectedObjects
        {
            get => _selectedObjects;
            private set
            {
                // Reference check. Reassigning the list that is already selected does nothing, so
                // editing the current list in place never raises SelectedObjectsChanged or
                // refreshes SelectedObjectsTransform.
                if (_selectedObjects == value)
                {
                    return;
                }

                _selectedObjects = value;

                // Rebuilt in selection order on every real change, and left empty when the
                // selection is null.
                SelectedObjectsTransform.Clear();
                if (_selectedObjects != null)
                {
                    foreach (ObjectController o in _selectedObjects)
                    {
                        SelectedObjectsTransform.Add(o.gameObject.transform);
                    }
                }

                SelectedObjectsChanged?.Invoke(_selectedObjects);
            }
        }

        public List<Transform> SelectedObjectsTransform = new List<Transform>();

        /// <summary>
        /// The comparison is case-insensitive, so a scene named "launcher" also matches.
        /// </summary>
        public static bool IsLauncher => string.Equals(SceneManager.GetActiveScene().name, "Launcher", StringComparison.OrdinalIgnoreCase);
        public static bool IsMobileReadyProject { get; set; }

        /// <summary>
        /// True only when the platform is DesktopEditor and the game mode is Edit at the same time.
        /// CheckActivity and ForceUpdateUI use it to decide whether the editor managers run.
        /// </summary>
        public static bool IsEditor => ProjectData.PlatformMode == PlatformMode.DesktopEditor && ProjectData.GameMode == GameMode.Edit;

        private void Awake()
        {
            Instance = this;

            // Clearing the scene drops the selection through the setter. This empties
            // SelectedObjectsTransform and raises SelectedObjectsChanged with null, without
            // creating a command.
            ProjectData.SceneCleared += () => { SelectedObjects = null; };

            // The controller survives scene loads, which is why the scene load and unload handlers
            // are attached once in Start.
            DontDestroyOnLoad(gameObject);
            _uiManager = GetComponent<EditorUIManager>();
            _hotkeyManager = GetComponent<EditorHotkeyManager>();
            _uiConnectionsManager = GetComponent<EditorUIConnectionsManager>();
            GizmoManager = GetComponent<EditorGizmoManager>();
            SpawnManager = GetComponent<EditorSpawnManager>();
            HighlightManager = GetComponent<EditorHighlightManager>();
            _projectionTool = GetComponent<EditorProjectionToolManager>();
            InputManager = GetComponent<EditorInputManager>();
            _objectsManager = GetComponent<EditorObjectsManager>();

            // CheckActivity calls OnStateChange on the managers in this array order.
            _managersList = new IDesktopEditorManager[]
            {
                _uiManager,
                _hotkeyManager,
                GizmoManager,
                SpawnManager,
                HighlightManager,
                _projectionTool,
                _objectsManager,
                InputManager
            };

            StartCoroutine(SetupMobileReady());
        }

        private void Start()
        {
            // Every scene load or unload reapplies the UI active state. Loaded scenes also get
            // collider visualizers for the roots they already contain.
            SceneManager.sceneLoaded += ((s, m) => ForceUpdateUI());
            SceneManager.sceneLoaded += AddSceneColliderVisualization;
            SceneManager.sceneUnloaded += (s => ForceUpdateUI());

            // A console assigned in the inspector is kept. Otherwise the first LogConsole found
            // among loaded objects is used.
            if (!LogConsole)
            {
                LogConsole = FindObjectOfType<LogConsole>();
            }

            // Runs the activity check once with the current platform mode, so the managers start
            // in the matching enabled state even before any mode event fires.
            OnPlatformModeChanged(ProjectData.PlatformMode);

            // Start-up defaults are the move tool, pivot mode and local space. ChangeTool skips if
            // the move tool is already current.
            ChangeTool(EditorTool.Move);
            ChangePivotMode(PivotMode.Pivot);
            ChangeSpaceMode(SpaceMode.Locale);
        }

        /// <summary>
        /// GetComponentsInChildren without includeInactive counts only active colliders, so a root
        /// whose colliders are all inactive gets no visualizer. Each root is checked on its own,
        /// giving one visualizer per qualifying root.
        /// </summary>
        private static void AddSceneColliderVisualization(Scene scene, LoadSceneMode loadSceneMode)
        {
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                if (root.GetComponentsInChildren<Collider>().Length != 0)
                {
                    root.AddComponent<ColliderVisualization>().Init();
                }
            }
        }
        
        /// <summary>
        /// Handles newly spawned objects. The visualizer is initialized with IdServer here, while
        /// UpdateColliderVisualization passes Id.
        /// </summary>
        private static void AddColliderVisualization(ObjectSpawnedEventArgs ea)
        {
            if (ea != null && ea.ObjectController.RootGameObject.gameObject.GetComponentsInChildren<Collider>().Length != 0)
            {
                ea.ObjectController.RootGameObject.AddComponent<ColliderVisualization>().Init(ea.ObjectController.IdServer);
            }
        }

        /// <summary>
        /// Only re-initializes a visualizer that already exists under the wrapper's object and
        /// never adds one. A missing or destroyed object fails the Unity null check and is skipped.
        /// </summary>
        private static void UpdateColliderVisualization(Wrapper wrapper)
        {
            GameObject rootGameObject = wrapper.GetGameObject();
            if (!rootGameObject)
            {
                return;
            }
            ColliderVisualization colliderVisualization = rootGameObject.GetComponentInChildren<ColliderVisualization>();
            if (colliderVisualization)
            {
                colliderVisualization.Init(wrapper.GetObjectController().Id);
            }
        }

        private static IEnumerator SetupMobileReady()
        {
            // Polls once per frame until the project structure is available, then caches its
            // MobileReady flag.
            while (ProjectData.ProjectStructure == null)
            {
                yield return null;
            }

            IsMobileReadyProject = ProjectData.ProjectStructure != null && ProjectData.ProjectStructure.MobileReady;
        }

        /// <summary>
        /// Each subscription here is removed by the matching line in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            ProjectData.PlatformModeChanged += OnPlatformModeChanged;
            ProjectData.GameModeChanged += OnGameModeChanged;
            ProjectData.SelectObjects += ChangeSelectedObject;
            ProjectData.OnSave += ShowSaveMessage;
            Helper.OnWrongResponce += ShowSaveError;
            ObjectControllerUtils.DeselectEventHandler += DeselectObject;
            ProjectData.ObjectSpawned += AddColliderVisualization;
            EvvavoCommonMethods.UpdateColliders += UpdateColliderVisualization;
            ProjectData.ObjectInitialSpawnProcessCompleted += OnObjectInitialSpawnProcessCompleted;
        }

        private void OnDisable()
        {
            ProjectData.PlatformModeChanged -= OnPlatformModeChanged;
            ProjectData.GameModeChanged -= OnGameModeChanged;
            ProjectData.SelectObjects -= ChangeSelectedObject;
            ProjectData.OnSave -= ShowSaveMessage;
            Helper.OnWrongResponce -= ShowSaveError;
            ObjectControllerUtils.DeselectEventHandler -= DeselectObject;
            ProjectData.ObjectSpawned -= AddColliderVisualization;
            EvvavoCommonMethods.UpdateColliders -= UpdateColliderVisualization;
            ProjectData.ObjectInitialSpawnProcessCompleted -= OnObjectInitialSpawnProcessCompleted;
        }

        private void OnObjectInitialSpawnProcessCompleted()
        {
            // Runs after the initial spawn pass. Only the Editor execution mode checks the server
            // for changed behaviours.
            if (ProjectData.ExecutionMode == ExecutionMode.Editor)
            {
                StartCoroutine(CheckForBehavioursUpdated());
            }
        }

        private IEnumerator CheckForBehavioursUpdated()
        {
            // Waits for the end of the current frame before querying, so the rest of that frame
            // runs first.
            yield return new WaitForEndOfFrame();
            API.GetObjectsBehaviours(differentObjects =>
            {
                // An empty result means nothing differs and no popup appears. Otherwise the
                // popup's action saves the scene objects with the flag set to true.
                if (differentObjects.Count == 0)
                {
                    return;
                }

                DesktopPopups.ShowSceneObjectsSavedPopup(() => Helper.SaveSceneObjects(true));
            });
        }

        private void ForceUpdateUI()
        {
            // Unity null check, so a destroyed UI manager is skipped.
            if (_uiManager)
            {
                _uiManager.OnStateChange(IsEditor);
            }
        }

        private void OnPlatformModeChanged(PlatformMode platformMode)
        {
            CheckActivity();
        }

        private void OnGameModeChanged(GameMode gameMode)
        {
            // Leaving edit mode clears the selection through a deselect command before the
            // managers are switched off.
            if (gameMode != GameMode.Edit)
            {
                DeselectObject();
            }

            CheckActivity();
        }

        private IDesktopEditorManager[] _managersList;
        private PivotMode _currentPivotMode;
        private ColliderVisualizationType _currentColliderVisualizationType;

        private void CheckActivity()
        {
            // Example: platform DesktopEditor with game mode Play gives false, so every manager is
            // told it is inactive and the six listed below are disabled.
            var isActive = IsEditor;

            foreach (var manager in _managersList)
            {
                manager.OnStateChange(isActive);
            }

            // Only these six components are toggled. The projection tool and objects manager
            // receive OnStateChange but keep their enabled state.
            _uiManager.enabled = isActive;
            _hotkeyManager.enabled = isActive;
            GizmoManager.enabled = isActive;
            SpawnManager.enabled = isActive;
            HighlightManager.enabled = isActive;
            InputManager.enabled = isActive;

            if (isActive)
            {
                // The managers are told directly, since ChangeTool returns early on the current
                // tool.
                GizmoManager.ChangeTool(CurrentTool);
                _uiConnectionsManager.ChangeTool(CurrentTool);
                CursorChanger.SetToolCursor(CurrentTool);
                // ChangePivotMode and ChangeSpaceMode have no early return. They re-send the
                // stored modes to the gizmo manager and raise their change events again.
                ChangePivotMode(CurrentPivotMode);
                ChangeSpaceMode(_currentSpaceMode);
                Helper.HideUi(false);
            }
            else
            {
                CursorChanger.ClearAndUpdateCursor();
                CursorChanger.RevertToolCursor();
            }
        }

        public bool CanSpawnObject(string jsonConfig)
        {
            return SpawnManager.CanSpawnObject(jsonConfig);
        }

        public void SpawnNewObject(string jsonConfig)
        {
            SpawnManager.SpawnObject(jsonConfig);
        }

        public void Undo()
        {
            // Layouts are rebuilt after undo or redo so panels reflect the restored state; Redo
            // does the same.
            CommandsManager.Undo();
            _uiManager.RebuildLayouts();
        }

        public void Redo()
        {
            CommandsManager.Redo();
            _uiManager.RebuildLayouts();
        }

        public void Save()
        {
            // Returns without saving when no object has changed.
            if (!ProjectData.ObjectsAreChanged)
            {
                return;
            }

            Helper.SaveSceneObjects();
        }

        private void ShowSaveMessage(bool forceSave)
        {
            // A forceSave of true suppresses the scene-saved message. The message is also skipped
            // while the console is inactive.
            if (LogConsole.isActiveAndEnabled && !forceSave)
            {
                LogConsole.StartShowMessage(LanguageManager.Instance.GetTextValue("SCENE_SAVED"), Color.white);
            }
        }

        private void ShowSaveError(string error)
        {
            // Shows the saving error code and the text in the console, then opens the debug log
            // window. Both steps happen only while the console is active.
            if (LogConsole.isActiveAndEnabled)
            {
                LogConsole.StartShowErrorMessage((int) ErrorCodes.ExceptionOccurredOnSaving, error);
                Object.FindObjectOfType<DebugLogManager>().ShowLogWindow();
            }
        }

        private void SetMode(PlatformMode platform, GameMode game)
        {
            // Every mode switch is ignored while a Launcher instance exists.
            if (Launcher.Instance)
            {
                return;
            }

            // Leaving for Play or None switches at once when nothing has changed. Otherwise a
            // three-button popup decides, and its Cancel button has no action, so the mode stays.
            if (game == GameMode.Play || game == GameMode.None)
            {
                if (!ProjectData.ObjectsAreChanged)
                {
                    ProjectData.PlatformMode = platform;
                    ProjectData.GameMode = game;
                    ProjectDataListener.Instance.StartFadeOut();
                    return;
                }

                DesktopPopupManager.ShowPopup(
                    DesktopPopupManager.PopupType.ThreeButtons,
                    null,
                    "SET_MODE_SAVE_POPUP_MESSAGE",
                    "SAVE", () =>
                    {
                        // When the scene has missing resources or objects, only the pre-save event
                        // fires and the mode stays as it is.
                        if (GameStateData.IsSceneContainsMissingResourcesOrObjects)
                        {
                            ProjectData.OnPreSave?.Invoke();
                            return;
                        }
                        
                        // Saves, clears the selection through a command and starts the fade. Only
                        // after these steps are the new modes set.
                        Save();
                        
                        SelectObjects(null, true, true);
                        
                        ProjectDataListener.Instance.StartFadeOut();
                        ProjectData.PlatformMode = platform;
                        ProjectData.GameMode = game;
                    },
                    "RESET_CHANGES", () =>
                    {
                        // Discards the changes by reloading the scene, then clears the selection
                        // and switches.
                        Helper.ReloadScene();
                        SelectObjects(null, true, true);
                        ProjectDataListener.Instance.StartFadeOut();
                        ProjectData.PlatformMode = platform;
                        ProjectData.GameMode = game;   
                    },
                    "CANCEL",
                    null
                );
            }
            else if (game == GameMode.Edit)
            {
                // Example: a scene with 12 objects reaches the threshold of 10 and shows the
                // simplified view. SetDesktopEditorMode hides it again when its reload coroutine
                // finishes.
                if (ProjectData.CurrentScene.SceneObjects.Count >= LoadingScreenObjectCountThreshold)
                {
                    LoadingScreen.Instance?.ShowSimplifiedView(true);
                }

                UIFadeInOutController.IsBlocked = false;
                UIFadeInOutController.Instance.InstantFadeOut();
                ProjectData.PlatformMode = platform;
                ProjectData.GameMode = game;
            }
        }

        public void SetDesktopEditorMode()
        {
            SetMode(PlatformMode.DesktopEditor, GameMode.Edit);
            // The reload coroutine starts right after SetMode. Its callback turns the simplified
            // loading view off again.
            StartCoroutine(Helper.ReloadSceneObjectsCoroutine(() => { LoadingScreen.Instance?.ShowSimplifiedView(false); }));
        }

        public void SetDesktopPlayerMode()
        {
            // Keeps None when the current game mode is None and asks for Play otherwise. For
            // example, from Edit this requests DesktopEditor with Play. The VR, NettleDesk and AR
            // setters follow the same rule.
            SetMode(PlatformMode.DesktopEditor, ProjectData.GameMode == GameMode.None ? GameMode.None : GameMode.Play);
        }

        public void SetVRMode()
        {
            SetMode(PlatformMode.OpenVR, ProjectData.GameMode == GameMode.None ? GameMode.None : GameMode.Play);
        }

        public void SetNettleDeskMode()
        {
            SetMode(PlatformMode.NettleDesk, ProjectData.GameMode == GameMode.None ? GameMode.None : GameMode.Play);
        }

        public void SetARMode()
        {
            SetMode(PlatformMode.AR, ProjectData.GameMode == GameMode.None ? GameMode.None : GameMode.Play);
        }

        public void SelectAllObjects()
        {
            // Skipped while a text field is focused, so the select-all shortcut stays with text
            // editing.
            if (InputFieldHandler.AnyIsFocused)
            {
                return;
            }

            // Template objects are filtered here and again inside SelectObjects.
            SelectObjects(RemoveEmbeddedObjects(GameStateData.GetObjectsInScene()), true, true);
        }

        public void SelectObjects(List<ObjectController> objects, bool useModifyKeys = true, bool addToCommands = true)
        {
            // With Ctrl or Shift held, the selection is additive. This applies only when objects
            // is not null, so a null deselect still clears.
            if (useModifyKeys &&
                (Input.GetKey(KeyCode.RightControl)
                 || Input.GetKey(KeyCode.LeftControl)
                 || Input.GetKey(KeyCode.RightShift)
                 || Input.GetKey(KeyCode.LeftShift)
                )
            )
            {
                var previousSelectedObjects = SelectedObjects;
                if (previousSelectedObjects != null && previousSelectedObjects.Count > 0 &&
                    objects != null)
                {
                    // Example: with [A, B] selected, Shift-clicking C turns the passed list [C]
                    // into [C, A, B]. The caller's own list is appended to.
                    var extraSelectedObjects = _selectedObjects.Where(x => !objects.Contains(x)).ToArray();
                    objects.AddRange(extraSelectedObjects);
                }
            }

            // Null input comes back as null, so a deselect passes null on to the command.
            List<ObjectController> objectList = RemoveEmbeddedObjects(objects);

            // Two lists are equal here only when both are null or they are the same instance.
            // Deselecting with nothing selected (null and null) returns early, but a new list with
            // the same members does not.
            if (Equals(SelectedObjects, objectList))
            {
                return;
            }

            // Receives the old selection, the filtered new list and addToCommands. This method
            // itself never assigns SelectedObjects.
            var command = new SelectObjectCommand(SelectedObjects, objectList, null, addToCommands);
            command.Execute();

            _uiManager.RebuildLayouts();
        }

        private List<ObjectController> RemoveEmbeddedObjects(List<ObjectController> objects)
        {
            // Returns a new list without scene template objects. Null input gives null.
            return objects?.Where(o => !o.IsSceneTemplateObject).ToList();
        }

        public void DeselectObject()
        {
            // Null input skips the additive branch, so holding Ctrl or Shift still clears
            // everything.
            SelectObjects(null, true, true);
        }

        public void DeselectSelectedObjects()
        {
            // Clears through the setter directly. Unlike DeselectObject, no command is created and
            // the gizmo system is not told.
            SelectedObjects = null; 
        }

        public void OnDeleteKeyPressed()
        {
            // Skipped while a text field is focused, so the Delete key edits text instead.
            if (InputFieldHandler.AnyIsFocused)
            {
                return;
            }

            DeleteSelectedObject();
        }

        public void DeleteSelectedObject()
        {
            if (SelectedObjects != null && SelectedObjects.Count > 0)
            {
                // Subscribed before deleting so DeselectDeletedObjects runs when ObjectsDeleted is
                // raised. That handler removes itself afterwards.
                ObjectControllerUtils.ObjectsDeleted += DeselectDeletedObjects;
                // Copied first because the command below replaces the selection with an empty
                // list.
                var objectsToDelete = new List<ObjectController>(SelectedObjects);

                var command = new SelectObjectCommand(SelectedObjects, new List<ObjectController>());
                command.Execute();
                ObjectControllerUtils.DeleteObjects(objectsToDelete);
            }
        }

        private void DeselectDeletedObjects(List<ObjectController> deletedObjects)
        {
            if (SelectedObjects != null && SelectedObjects.Count > 0 && deletedObjects != null)
            {
                // Except builds a new list, so the setter's reference check passes and listeners
                // hear about the change.
                SelectedObjects = SelectedObjects.Except(deletedObjects).ToList();
            }

            // Unsubscribes even when nothing was removed, so the handler runs at most once per
            // subscription.
            ObjectControllerUtils.ObjectsDeleted -= DeselectDeletedObjects;
        }

        public void ChangeObjectTransform(List<TransformDT> previousTransformState, List<TransformDT> newTransformState, bool addCommand = true)
        {
            // Returns null when nothing is selected or no state differs. ApplyModifyCommand then
            // only refreshes the UI.
            ICommand command = CreateChangeTransformCommand(previousTransformState, newTransformState, addCommand);

            ApplyModifyCommand(command);
        }

        public void ApplyModifyCommand(ICommand command)
        {
            if (command != null)
            {
                command.Execute();
            }

            // Layouts and the pivot point are refreshed even when the command is null.
            _uiManager.RebuildLayouts();
            GizmoManager.SetPivotPoint();
        }

        public ModifyCommand CreateChangeTransformCommand(List<TransformDT> previousTransformState, List<TransformDT> newTransformState, bool addCommand)
        {
            // Only a null selection returns here. An empty selection runs the loop zero times and
            // also returns null below.
            if (_selectedObjects == null)
            {
                return null;
            }

            Dictionary<int, TransformDT> prev = new Dictionary<int, TransformDT>();
            Dictionary<int, TransformDT> next = new Dictionary<int, TransformDT>();

            bool isEqual = true;
            // Both state lists must be in selection order and at least as long as the selection,
            // because index i of each is paired with _selectedObjects[i]. Dictionary.Add throws
            // ArgumentException if two selected objects share an Id.
            for (var i = 0; i < _selectedObjects.Count; i++)
            {
                prev.Add(_selectedObjects[i].Id, previousTransformState[i]);
                // Applied to the new state before the comparison, so the check sees the adjusted
                // scale.
                newTransformState[i].ScaleDT.SetZeroScaleValues();
                next.Add(_selectedObjects[i].Id, newTransformState[i]);
                if (previousTransformState[i] != newTransformState[i])
                {
                    isEqual = false;
                }
            }

            // Example: two selected objects whose previous and new states all compare equal give
            // null, so no command is created.
            if (isEqual)
            {
                return null;
            }

            return new ModifyCommand(_selectedObjects, prev, next, null, null, addCommand);
        }

        private void ChangeSelectedObject(SelectObjectsEventArgs ea)
        {
            // Handles ProjectData.SelectObjects. Null event args or a null list clear the
            // selection and tell the gizmo system to deselect.
            if (ea?.ObjectControllers == null)
            {
                SelectedObjects = null;
                GizmoManager.SendDeselectObjectToGizmoSystem();
                return;
            }

            SelectedObjects = ea.ObjectControllers;
            // An empty list is stored as the selection, but the gizmo system is told neither
            // select nor deselect.
            if (SelectedObjects.Count > 0)
            {
                GizmoManager.SendSelectObjectToGizmoSystem(new ParentChangedObjectsEventArgs
                {
                    ObjectControllers = ea.ObjectControllers
                });
            }
        }

        public void DuplicateObject()
        {
            _objectsManager.DuplicateObjects();
        }

        public void Copy()
        {
            // With a text field focused, the copy goes to TextBuffer instead of copying objects.
            // Paste mirrors this.
            if (InputFieldHandler.AnyIsFocused)
            {
                TextBuffer.AddToBuffer();
                return;
            }

            CopyObject();
        }

        public void Paste()
        {
            if (InputFieldHandler.AnyIsFocused)
            {
                TextBuffer.Paste();
            }
            else
            {
                PasteObject();
            }
        }

        public void CopyObject()
        {
            _objectsManager.CopyObjects();
        }

        public void PasteObject()
        {
            _objectsManager.PasteObjects();
        }

        public void ChangeTool(EditorTool toolType)
        {
            // Re-selecting the current tool also skips the gizmo, UI connection and cursor
            // updates.
            if (_currentTool == toolType)
            {
                return;
            }

            // Example: current tool Move, switch to Eye, so Move is saved. A later switch to
            // Magnify keeps Move because a tool is already saved. RestoreCurrentTool then returns
            // to Move.
            if (IsModTool(toolType) || toolType == EditorTool.ObjectPlacing)
            {
                if (!CanBeRestored())
                {
                    SaveCurrentTool();
                }
            }

            CurrentTool = toolType;
            
            GizmoManager.ChangeTool(toolType);
            _uiConnectionsManager.ChangeTool(toolType);
            CursorChanger.SetToolCursor(toolType);
        }

        public void SwitchPivotMode()
        {
            if (InputFieldHandler.AnyIsFocused)
            {
                return;
            }

            ChangePivotMode(CurrentPivotMode == PivotMode.Center ? PivotMode.Pivot : PivotMode.Center);
        }

        public void SwitchSpaceMode()
        {
            if (InputFieldHandler.AnyIsFocused)
            {
                return;
            }

            ChangeSpaceMode(CurrentSpaceMode == SpaceMode.World ? SpaceMode.Locale : SpaceMode.World);
        }

        public void SwitchColliderVisualizationMode()
        {
            // Next() supplies the following type. The value is only stored and announced through
            // the event, with no gizmo call.
            ChangeColliderVisualizationType(_currentColliderVisualizationType.Next());
        }

        public void ChangePivotMode(PivotMode mode)
        {
            CurrentPivotMode = mode;
            // The gizmo manager gets a flag: true for Center, false for Pivot.
            GizmoManager.ChangePivotMode(CurrentPivotMode == PivotMode.Center);
        }

        public void ChangeSpaceMode(SpaceMode mode)
        {
            CurrentSpaceMode = mode;
            // The gizmo manager gets true for World and false for Locale.
            GizmoManager.ChangeSpaceMode(CurrentSpaceMode == SpaceMode.World);
        }

        public void ChangeColliderVisualizationType(ColliderVisualizationType type)
        {
            CurrentColliderVisualizationType = type;
        }

        private EditorTool _lastUsedTool = EditorTool.None;
        /// <summary>
        /// Temporary tools. Entering one records the previous tool for RestoreCurrentTool, and
        /// SaveCurrentTool never records a tool from this list.
        /// </summary>
        private readonly List<EditorTool> _modTools = new List<EditorTool>()
        {
            EditorTool.Eye,
            EditorTool.EyeAlt,
            EditorTool.HandMMB,
            EditorTool.Magnify,
        };

        /// <summary>
        /// Returns the same list instance, so a caller that changes it also changes what IsModTool
        /// accepts.
        /// </summary>
        public List<EditorTool> ModTools => _modTools;

        public void SaveCurrentTool()
        {
            if (!IsModTool(_currentTool))
            {
                _lastUsedTool = _currentTool;
            }
        }

        public bool IsModTool(EditorTool tool)
        {
            return _modTools.Contains(tool);
        }

        public void RestoreCurrentTool()
        {
            // If nothing was saved, this passes EditorTool.None to ChangeTool. The saved tool is
            // then reset to None.
            ChangeTool(_lastUsedTool);
            _lastUsedTool = EditorTool.None;
        }

        public bool CanBeRestored()
        {
            // True while a tool saved by SaveCurrentTool has not yet been restored.
            return !(_lastUsedTool == EditorTool.None);
        }
    }
}
