using System;
using Evvavo.Data;
using Evvavo.Models.Data;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Evvavo
{
    /// <summary>Makes scene objects: an instance of the library object's prefab registered with its spawn parameters.</summary>
    public class Spawner
    {
        public static Spawner Instance { get; } = new Spawner();

        public ObjectController SpawnAsset(SpawnInitParams spawnInitParams) => SpawnAsset(spawnInitParams, false);

        /// <summary>Null when the library object is not loaded; an internal spawn (a scene load) selects nothing.</summary>
        internal ObjectController SpawnAsset(SpawnInitParams p, bool internalSpawn)
        {
            GameObject prefab = GameStateData.GetPrefabGameObject(p.IdObject);
            if (!prefab)
            {
                Debug.LogError($"Object {p.IdInstance} ({p.Name}) not spawned: library object {p.IdObject} is not loaded");
                return null;
            }

            GameObject gameObject = Object.Instantiate(prefab);
            gameObject.name = prefab.name;
            return ObjectController.Create(gameObject, p, internalSpawn);
        }
    }

    /// <summary>
    /// Spawns the library object chosen to be spawned at the spawn point. The desktop editor takes
    /// the request (SpawnRequest) to make it undoable; with no taker the object is spawned at once.
    /// </summary>
    public static class SpawnManager
    {
        public static event Action<SpawnInitParams> SpawnRequest;

        private static GameObject _preview;

        /// <summary>Chooses the library object to spawn; until the choice is reset a copy of it is shown under the spawn point.</summary>
        public static void SetSpawnedObject(int idObject)
        {
            ProjectData.SelectedObjectIdToSpawn = idObject;
            GameObject prefab = GameStateData.GetPrefabGameObject(idObject);
            if (prefab && GameObjects.Instance)
            {
                _preview = Object.Instantiate(prefab, GameObjects.Instance.SpawnPoint, false);
                _preview.SetActive(true);
            }
        }

        public static void ResetSpawnObject()
        {
            ProjectData.SelectedObjectIdToSpawn = 0;
            if (_preview)
            {
                Object.Destroy(_preview);
            }
        }

        public static void SpawnObject(int idObject)
        {
            Transform point = GameObjects.Instance ? GameObjects.Instance.SpawnPoint : null;
            var p = new SpawnInitParams
            {
                IdObject = idObject,
                IdInstance = GameStateData.GetNextObjectIdInScene(),
                Name = GameStateData.GetPrefabData(idObject)?.GetLocalizedName(),
                Transform = point
                    ? new TransformDT { PositionDT = (Vector3DT)point.position, RotationDT = (QuaternionDT)point.rotation }
                    : new TransformDT(),
            };

            if (SpawnRequest != null)
            {
                SpawnRequest(p);
            }
            else
            {
                Spawner.Instance.SpawnAsset(p);
            }
        }
    }

    /// <summary>The scene's well-known objects: where new objects are spawned.</summary>
    public class GameObjects : MonoBehaviour
    {
        public static GameObjects Instance { get; private set; }
        public Transform SpawnPoint;

        private void Awake() => Instance = this;
    }
}

namespace Evvavo.Public
{
    /// <summary>The base of content components that show a resource (an image, a model, a sound, a video).</summary>
    public class EvvavoObject : UnityEngine.MonoBehaviour
    {
    }
}
