/*
 * Handles drag placement of an object. Assigning ObjectToSpawn moves the object to layer 2 and
 * caches its ObjectSpawnPointOverride. While the left button is held, the spawn point's collider
 * object follows the surface position ObjectPlacingHelper finds under the mouse. On release the
 * layer is restored, the spawn point is allowed to spawn, the object is cleared and, if the
 * controller allows it, the previous tool comes back.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    public class ObjectPlacing : MonoBehaviour
    {
        public EditorController Controller;
        private GameObject _currentObject;
        private ObjectSpawnPointOverride _spawnPoint;
        private int _objectLayer;

        public GameObject ObjectToSpawn
        {
            get => _currentObject;
            set
            {
                // Assigning null only clears the reference and does not restore the layer, so
                // ResetObject has to run first, as Update does.
                if (!value)
                {
                    _currentObject = null;
                    return;
                }
                
                _currentObject = value;
                _objectLayer = _currentObject.layer;
                // Layer 2 is excluded from the placement raycast in ObjectPlacingHelper (mask ~(1
                // << 2)), so the ray does not hit the object itself. The old layer is saved for
                // ResetObject.
                _currentObject.layer = 2;
                _spawnPoint = _currentObject.GetComponent<ObjectSpawnPointOverride>();
            }
        }

        public ObjectSpawnPointOverride SpawnPoint
        {
            get => _spawnPoint;
        }

        private void Update()
        {
            if (!_currentObject)
            {
                return;
            }
            
            if (Input.GetMouseButton(0))
            {
                _spawnPoint.GetColliderGameObject().transform.position =
                    ObjectPlacingHelper.GetCoordsForGameObject(_spawnPoint.GetColliderGameObject());
            }

            if (Input.GetMouseButtonUp(0))
            {
                ResetObject();
                // From its next frame, ObjectSpawnPointOverride.Update spawns once an object id is
                // selected.
                _spawnPoint.CanBeSpawned = true;
                // Cleared only after ResetObject, which still needs _currentObject.
                ObjectToSpawn = null;
                
                if (Controller.CanBeRestored())
                {
                    Controller.RestoreCurrentTool();
                }
            }
        }

        private void ResetObject()
        {
            _currentObject.gameObject.layer = _objectLayer;
        }
    }
}
