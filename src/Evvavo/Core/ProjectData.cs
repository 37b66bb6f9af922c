/*
 * Holds the open project's state in static members and raises the events that other code listens
 * to. Each On method stores any state first and then invokes its event, so handlers read the new
 * state. The mode setters raise events only on a real change. GameStateData.ClearObjects calls
 * OnSceneCleared after deleting the objects; it resets the loaded flag and the selection and calls
 * CommandsManager.Clear before SceneCleared.
 */
using System;
using System.Collections.Generic;
using Evvavo.Data.ServerData;

namespace Evvavo
{
    /// <summary>
    /// The open project and scene, the modes and the selection, with the events the platform raises
    /// as its work happens.
    /// </summary>
    public static partial class ProjectData
    {
        private static ProjectStructure _projectStructure;
        private static PlatformMode _platformMode = PlatformMode.DesktopEditor;
        private static GameMode _gameMode = GameMode.Edit;
        /// <summary>
        /// Never null, because OnSelectObjects stores an empty list in place of null.
        /// </summary>
        private static List<ObjectController> _selection = new List<ObjectController>();

        public static event Action<PlatformMode> PlatformModeChanging;
        public static event Action<PlatformMode> PlatformModeChanged;
        public static event Action<GameMode> GameModeChanged;
        public static event Action<SelectObjectsEventArgs> SelectObjects;
        public static event Action<ParentChangedObjectsEventArgs> ParentChangedObjects;
        public static event Action<ObjectSpawnedEventArgs> ObjectSpawned;
        public static event Action<DeleteObjectEventArgs> DeletingObject;
        public static event Action<bool> OnSave;
        public static event Action<bool> UIOverlapStatusChanged;
        /// <summary>Invoked by whoever saves, before the save; a field, as callers invoke it.</summary>
        public static Action OnPreSave;
        public static event Action SceneObjectsChanged, SceneChanged, SceneRenamed, SceneCleared, SceneLoaded,
            ObjectsLoaded, ObjectInitialSpawnProcessCompleted, ObjectSpawnProcessCompleted, ResourcesLoaded,
            LibraryItemsReplaced, ProjectStructureChanged, ProjectRemoved, ProjectReloaded, CurrentSceneRemoved,
            CurrentSceneTemplateChanged, CurrentSceneObjectsChanged, MobileReadyChanged, SceneIsBackedUp;

        public static int ProjectId { get; set; }
        public static int SceneId { get; set; }
        public static int ProjectConfigurationId { get; set; }
        public static ExecutionMode ExecutionMode { get; set; } = ExecutionMode.Editor;
        public static bool IsMultiplayerSceneActive { get; set; }
        public static bool ObjectsAreChanged { get; set; }
        public static bool ObjectsAreLoaded { get; private set; }
        public static int ObjectsCount { get; set; }
        public static int SelectedObjectIdToSpawn { get; set; }
        public static bool IsUIOverlapped { get; private set; }

        public static ProjectStructure ProjectStructure
        {
            get => _projectStructure;
            // Raised on every assignment, even of the same structure.
            set { _projectStructure = value; ProjectStructureChanged?.Invoke(); }
        }

        /// <summary>
        /// Null while no project structure is set.
        /// </summary>
        public static Scene CurrentScene => _projectStructure?.Scenes.GetProjectScene(SceneId);

        public static PlatformMode PlatformMode
        {
            get => _platformMode;
            set
            {
                // Setting the same mode raises nothing.
                if (_platformMode == value)
                {
                    return;
                }
                // Raised before the change, so handlers read the old mode from the property and
                // the new one from the argument.
                PlatformModeChanging?.Invoke(value);
                _platformMode = value;
                PlatformModeChanged?.Invoke(value);
            }
        }

        public static GameMode GameMode
        {
            get => _gameMode;
            set
            {
                if (_gameMode == value)
                {
                    return;
                }
                // There is no changing event here; handlers see the new mode.
                _gameMode = value;
                GameModeChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Needs both the desktop editor platform and the edit game mode.
        /// </summary>
        public static bool IsDesktopEditor => PlatformMode == PlatformMode.DesktopEditor && GameMode == GameMode.Edit;
        public static bool IsPlayMode => ExecutionMode == ExecutionMode.Player;
        /// <summary>
        /// True for any platform the runtime reports as Unix.
        /// </summary>
        public static bool IsLinux() => Environment.OSVersion.Platform == PlatformID.Unix;

        /// <summary>The objects selected now, as the last OnSelectObjects gave them.</summary>
        internal static List<ObjectController> Selection => _selection;

        public static void OnSelectObjects(List<ObjectController> objects)
        {
            // Handlers still get the list as passed, which may be null.
            _selection = objects ?? new List<ObjectController>();
            SelectObjects?.Invoke(new SelectObjectsEventArgs { ObjectControllers = objects });
        }

        public static void OnSelectObjects(ObjectController objectController)
            => OnSelectObjects(objectController ? new List<ObjectController> { objectController } : null);

        public static void OnSceneObjectsChanged() => SceneObjectsChanged?.Invoke();
        public static void OnSceneChanged() => SceneChanged?.Invoke();

        public static void OnParentChangedObjects(List<ObjectController> objects)
            => ParentChangedObjects?.Invoke(new ParentChangedObjectsEventArgs { ObjectControllers = objects });

        public static void OnUIOverlapStatusChanged(bool overlapped)
        {
            // Stored before the event, which is raised even when the state has not changed.
            IsUIOverlapped = overlapped;
            UIOverlapStatusChanged?.Invoke(overlapped);
        }

        internal static void OnObjectSpawned(ObjectSpawnedEventArgs args) => ObjectSpawned?.Invoke(args);
        internal static void OnDeletingObject(ObjectController objectController)
            => DeletingObject?.Invoke(new DeleteObjectEventArgs { ObjectController = objectController });

        internal static void OnSceneLoaded() => SceneLoaded?.Invoke();
        internal static void OnResourcesLoaded() => ResourcesLoaded?.Invoke();

        internal static void OnObjectSpawnProcessCompleted(bool initial)
        {
            // The initial completion is raised first, then the general one, which fires on every
            // completion.
            if (initial)
            {
                ObjectInitialSpawnProcessCompleted?.Invoke();
            }
            ObjectSpawnProcessCompleted?.Invoke();
        }
        internal static void OnSaved(bool force)
        {
            // Cleared before the handlers run.
            ObjectsAreChanged = false;
            OnSave?.Invoke(force);
        }

        internal static void OnObjectsLoaded()
        {
            // Set before the event, so handlers see the objects as loaded.
            ObjectsAreLoaded = true;
            ObjectsLoaded?.Invoke();
        }

        internal static void OnSceneCleared()
        {
            // Runs after every object is deleted and the registry is empty, so handlers find
            // nothing left to select.
            ObjectsAreLoaded = false;
            _selection = new List<ObjectController>();
            DesktopEditor.Commands.CommandsManager.Clear();
            SceneCleared?.Invoke();
        }
    }
}
