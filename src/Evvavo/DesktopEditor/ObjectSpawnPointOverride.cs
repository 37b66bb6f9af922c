/*
 * Works as a temporary spawn point marker. While enabled, its own transform replaces
 * GameObjects.Instance.SpawnPoint, and the previous one is put back on disable. Each frame it
 * turns to face the current camera in 90-degree steps. Once CanBeSpawned is set and a library
 * object id is selected, it asks SpawnManager to spawn that object, resets spawning, unblocks
 * EditorSpawnManager and destroys itself. GetColliderGameObject returns the cached first child, or
 * the marker itself until that child is cached.
 */
using Evvavo.Models.Data;
using Evvavo.Public;
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    public class ObjectSpawnPointOverride : MonoBehaviour
    {
        [SerializeField] private Renderer _viewRoot;
        private GameObject _spawnPoint;
        public bool CanBeSpawned { get; set; }
        private GameObject _spawnedObject;

        public GameObject SpawnedObject
        {
            get => _spawnedObject;
        }

        /// <summary>
        /// An id of 0 means no object is selected.
        /// </summary>
        public static bool IsObjectReady => ProjectData.SelectedObjectIdToSpawn != 0;

        private void OnEnable()
        {
            // The previous spawn point is kept so OnDisable can restore it, including when the
            // marker is destroyed.
            _spawnPoint = GameObjects.Instance.SpawnPoint.gameObject;
            GameObjects.Instance.SpawnPoint = transform;
        }

        private void OnDisable()
        {
            GameObjects.Instance.SpawnPoint = _spawnPoint.transform;
        }

        private void Update()
        {
            LookAtCameraSpawnedObject(gameObject);
            
            if (!CanBeSpawned)
            {
                return;
            }

            if (!IsObjectReady)
            {
                return;
            }
            
            if (!_spawnedObject)
            {
                // The first child is cached and its local rotation zeroed on the spawn frame.
                // Until then, GetColliderGameObject returns the marker itself.
                _spawnedObject = transform.GetChild(0).gameObject;
                _spawnedObject.transform.localEulerAngles = Vector3.zero;
            }
            
            // This transform is still the registered spawn point during these calls. Destroy only
            // takes effect after the current Update, and OnDisable then restores the previous
            // point.
            SpawnManager.SpawnObject(ProjectData.SelectedObjectIdToSpawn);
            SpawnManager.ResetSpawnObject();
            EditorSpawnManager.IsSpawnBlocked = false;
            Destroy(gameObject);
        }

        private void LookAtCameraSpawnedObject(GameObject spawnedObject)
        {
            var mainCam = CameraManager.CurrentCamera;
            
            if (!mainCam)
            {
                return;
            }
            
            var ourTransform = spawnedObject.transform;
            
            // The direction to the camera is flattened onto the horizontal plane before the look
            // rotation, so only yaw changes.
            Quaternion rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane((mainCam.transform.position - ourTransform.position).normalized, Vector3.up), Vector3.up);
            // Yaw is rounded to a multiple of 90. For example, 130 / 90 = 1.44 rounds to 1, giving
            // 90, and 140 / 90 = 1.56 rounds to 2, giving 180.
            float roundedAngle = Mathf.Round(rotation.eulerAngles.y / 90) * 90;
            ourTransform.rotation = Quaternion.Euler(0, roundedAngle, 0);
        }

        public void HideView()
        {
            _viewRoot.enabled = false;
        }

        public GameObject GetColliderGameObject()
        {
            return _spawnedObject ? _spawnedObject : gameObject;
        }
    }
}
