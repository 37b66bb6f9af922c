/*
 * Persistent overlay for game mode switches. On each switch it turns on when entering edit mode or
 * when a scene has loaded since the last shown switch. It then counts ObjectSpawned events and
 * hides once the count reaches the scene's object total.
 */
using UnityEngine;
using Evvavo.Data.ServerData;

namespace Evvavo.DesktopEditor
{
    /// <summary>
    /// Класс загрузочного экрана во время переключения между режимами
    /// </summary>
    public sealed class ModeLoadingOverlay : BaseLoadingOverlay
    {
        /// <summary>
        /// Set by SceneLoaded and cleared whenever the overlay is shown.
        /// </summary>
        private bool _sceneLoaded;

        private int _objectsToSpawn;
        private int _spawnedObjects;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            ProjectData.GameModeChanged += OnGameModeChanged;
            ProjectData.SceneLoaded += OnSceneLoaded;
        }

        private void OnSceneLoaded()
        {
            _sceneLoaded = true;
        }

        private void OnGameModeChanged(GameMode newMode)
        {
            // Example: switching to Play with no scene load since the last shown switch leaves the
            // canvas off.
            _canvas.enabled = newMode == GameMode.Edit || _sceneLoaded;

            if (!_canvas.enabled)
            {
                return;
            }

            _sceneLoaded = false;
            var scene = ProjectData.ProjectStructure.Scenes.GetProjectScene(ProjectData.SceneId);
            _objectsToSpawn = scene.SceneObjects.Count;
            _spawnedObjects = 0;

            // Only entering edit mode spawns the scene's objects again; a switch that spawns
            // nothing hides the overlay at once.
            if (newMode != GameMode.Edit || _spawnedObjects == _objectsToSpawn)
            {
                _canvas.enabled = false;
                return;
            }

            // Removed only when the count reaches the total exactly. For example, a scene of 5
            // objects hides the overlay on the fifth spawn.
            ProjectData.ObjectSpawned += OnObjectSpawned;
        }

        private void OnObjectSpawned(ObjectSpawnedEventArgs ea)
        {
            _spawnedObjects++;

            if (_spawnedObjects != _objectsToSpawn)
            {
                return;
            }

            _canvas.enabled = false;
            ProjectData.ObjectSpawned -= OnObjectSpawned;
        }
    }
}
