/*
 * Starts object placement in the desktop editor and publishes spawn state through static
 * UnityEvents. SpawnObject switches to the ObjectPlacing tool and gives ObjectPlacer a spawn point
 * built from SpawnPointPrefab. If the prefab is already loaded or has a known root, it hands the
 * id to SpawnManager at once; otherwise it loads the prefab first and waits for ObjectsLoaded.
 * SpawnManager.SpawnRequest is run as a SpawnCommand. Each finished spawn is selected unless it is
 * internal or came from the hierarchy. Update polls readiness and CanBeSpawned every frame and
 * raises a change event only when a value flips.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Evvavo.Data;
using Evvavo.DesktopEditor.Commands;

namespace Evvavo.DesktopEditor
{
    public class EditorSpawnManager : MonoBehaviour, IDesktopEditorManager
    {
        #region Events

        public static readonly UnityEvent IsSpawnBlockedChanged = new UnityEvent();
        public static readonly UnityEvent IsObjectReadyChanged = new UnityEvent();
        public static readonly UnityEvent CanBeSpawnedChanged = new UnityEvent();

        #endregion

        #region SpawnProperties

        /// <summary>
        /// The setter raises IsSpawnBlockedChanged only when the value actually changes.
        /// SpawnObject returns early while it is true.
        /// </summary>
        public static bool IsSpawnBlocked
        {
            get => _isSpawnBlocked;
            set
            {
                if (_isSpawnBlocked == value) return;

                _isSpawnBlocked = value;
                IsSpawnBlockedChanged?.Invoke();
            }
        }

        /// <summary>
        /// Reads the static ObjectSpawnPointOverride flag. _isObjectReady holds the last value
        /// Update saw, so a change is reported once.
        /// </summary>
        private bool IsObjectReady => ObjectSpawnPointOverride.IsObjectReady;
        public static bool CanBeSpawned { get; private set; }

        private static bool _isSpawnBlocked;
        private static bool _isObjectReady;

        #endregion

        public GameObject SpawnPaidObjectWindow;
        public GameObject SpawnPointPrefab;
        public ObjectPlacing ObjectPlacer;

        private EditorController _editorController;

        public void OnStateChange(bool isEditor)
        {
        }

        private void Awake()
        {
            SpawnManager.SpawnRequest += OnSpawnRequest;
        }

        private void Start()
        {
            _editorController = GetComponent<EditorController>();
            // Every finished spawn passes through OnSpawnFinish until OnDestroy unsubscribes it.
            ProjectData.ObjectSpawned += OnSpawnFinish;
        }

        /// <summary>
        /// Captures the current selection's ids. The SpawnCommand callback re-selects them, looking
        /// them up in the scene when it runs.
        /// </summary>
        private void OnSpawnRequest(SpawnInitParams param)
        {
            var oldSelectedObjects = _editorController.SelectedObjects?.Select(a => a.Id);
            new SpawnCommand(param, () =>
            {
                var newSelectedObjects = oldSelectedObjects?.Select(GameStateData.GetObjectControllerInSceneById);

                _editorController.SelectObjects(newSelectedObjects?.ToList());
            }).Execute();
        }

        private void Update()
        {
            if (IsObjectReady != _isObjectReady)
            {
                _isObjectReady = IsObjectReady;
                IsObjectReadyChanged?.Invoke();
            }

            // Uses Unity's null check on the spawn point. Without one, CanBeSpawned drops to false
            // and the event fires once.
            if (ObjectPlacer.SpawnPoint)
            {
                if (CanBeSpawned != ObjectPlacer.SpawnPoint.CanBeSpawned)
                {
                    CanBeSpawned = ObjectPlacer.SpawnPoint.CanBeSpawned;
                    CanBeSpawnedChanged?.Invoke();
                }
            }
            else if (CanBeSpawned)
            {
                CanBeSpawned = false;
                CanBeSpawnedChanged?.Invoke();
            }
        }

        /// <summary>
        /// A paid object under a demo license opens SpawnPaidObjectWindow and is refused.
        /// Everything else may spawn.
        /// </summary>
        public bool CanSpawnObject(string jsonConfig)
        {
            PrefabObject objectData = JsonSerializer.JsonDeserialize<PrefabObject>(jsonConfig);

            if (objectData.Paid && LicenseInfo.IsDemo)
            {
                SpawnPaidObjectWindow.SetActive(true);
                return false;
            }
            
            return true;
        }

        public void SpawnObject(string objectJsonString)
        {
            if (IsSpawnBlocked) return;

            // Set before any work, so a second call during placement returns at once.
            IsSpawnBlocked = true;
            _editorController.ChangeTool(EditorTool.ObjectPlacing);

            PrefabObject parseObject = JsonSerializer.JsonDeserialize<PrefabObject>(objectJsonString);
            int objectId = parseObject.Id;

            GameObject spawnPointObject = Instantiate(SpawnPointPrefab);
            ObjectPlacer.ObjectToSpawn = spawnPointObject;
            ObjectSpawnPointOverride spawnPointOverride = spawnPointObject.GetComponent<ObjectSpawnPointOverride>();

            PrefabObject root = GameStateData.GetPrefabData(parseObject.RootGuid);
            GameObject prefabGameObject = GameStateData.GetPrefabGameObject(objectId);

            // Reduces to prefabGameObject or root != null. An already loaded prefab or a known root is
            // spawned directly, using the root's id when present.
            if (prefabGameObject || (!prefabGameObject && root != null))
            {
                // A known root's id replaces the parsed id, so the root prefab is the one spawned.
                if (root != null) objectId = root.Id;

                SpawnManager.SetSpawnedObject(objectId);
                Debug.Log("Spawning existing object: " + objectId);
                spawnPointOverride.HideView();
                return;
            }

            // An unknown prefab is added to the project structure and loaded. The local handler
            // below sets the spawned object after the first ObjectsLoaded event, then unsubscribes
            // itself.
            ProjectData.ProjectStructure.Objects.Add(parseObject);
            LoaderAdapter.LoadPrefabObjects(new List<PrefabObject> { parseObject });

            ProjectData.ObjectsLoaded += OnObjectsLoaded;

            void OnObjectsLoaded()
            {
                spawnPointOverride.HideView();

                SpawnManager.SetSpawnedObject(objectId);

                Debug.Log("Spawning new object: " + objectId);

                ProjectData.ObjectsLoaded -= OnObjectsLoaded;
            }
        }

        private void OnSpawnFinish(ObjectSpawnedEventArgs spawnArgs)
        {
            if (spawnArgs.InternalSpawn || spawnArgs.SpawnedByHierarchy) return;

            _editorController.SelectObjects(new List<ObjectController>()
            {
                spawnArgs.ObjectController
            });
        }

        private void OnDestroy()
        {
            ProjectData.ObjectSpawned -= OnSpawnFinish;
            SpawnManager.SpawnRequest -= OnSpawnRequest;
        }
    }
}
