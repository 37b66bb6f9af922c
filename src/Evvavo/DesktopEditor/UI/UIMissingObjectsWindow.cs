/*
 * Lists scene objects that DeletedObjectHandler reports as removed from Rms, one striped row per
 * object with the prefab's icon and the object's localized name. Removal events rebuild the list
 * and open the window, deletions from the scene rebuild it quietly, and a newly spawned object is
 * appended. Clicking a row selects only that object and focuses the editor camera on it. The base
 * class handles showing, hiding and switching the description.
 */
using System.Collections.Generic;
using UnityEngine;
using Evvavo.Data;
using Evvavo.DesktopEditor.Handlers;

namespace Evvavo.DesktopEditor.UI
{
    public class UIMissingObjectsWindow : UIMissingWindow
    {
        [Header("UI References")]
        [SerializeField]
        private DeleteObjectListItem _listItemPrefab;

        [Header("Dependencies")]
        [SerializeField]
        private DeletedObjectHandler _deletedObjectHandler;

        [SerializeField]
        private EditorObjectLibraryManager _editorLibraryManager;

        /// <summary>
        /// Drives the warning or success description and the pre-save prompt in the base class.
        /// </summary>
        protected override int MissingObjectCount => GameStateData.MissingInRmsSpawnedObjects.Count;

        public override void HideWindow()
        {
            _root.SetActive(false);
        }

        private void Awake()
        {
            _deletedObjectHandler.SpawnedObjectsRemovedFromRms += OnSpawnedObjectRemovedFromRms;
            _deletedObjectHandler.MissingObjectDeletedFromScene += UpdateData;
            _deletedObjectHandler.RemovedObjectSpawnedOnScene += AddItem;

            DoAwake();
        }

        private void OnDestroy()
        {
            _deletedObjectHandler.SpawnedObjectsRemovedFromRms -= OnSpawnedObjectRemovedFromRms;
            _deletedObjectHandler.MissingObjectDeletedFromScene -= UpdateData;
            _deletedObjectHandler.RemovedObjectSpawnedOnScene -= AddItem;

            DoDestroy();
        }

        private void AddItem(ObjectController controller)
        {
            // Using the current child count continues the stripe pattern: with three rows present,
            // the new row gets index 3 and the accent colour.
            int index = _scrollRect.content.childCount;
            AddItem(controller, index);
            UpdateDescriptions();
        }

        private void UpdateData(IEnumerable<ObjectController> controllers)
        {
            Clear();
            AddItems(controllers);
            UpdateDescriptions();
        }

        private void OnSpawnedObjectRemovedFromRms(IEnumerable<ObjectController> deletedObjects)
        {
            UpdateData(deletedObjects);
            ShowWindow();
        }

        private void AddItems(IEnumerable<ObjectController> controllers)
        {
            int index = 0;

            foreach (ObjectController controller in controllers)
            {
                // Null or destroyed controllers are skipped without advancing the index, so the
                // stripes keep alternating.
                if (!controller)
                {
                    continue;
                }

                AddItem(controller, index);
                index++;
            }
        }

        private void AddItem(ObjectController objectController, int index)
        {
            PrefabObject prefab = GameStateData.GetPrefabData(objectController.IdObject);

            if (prefab == null)
            {
                return;
            }

            // The icon cache key is the API host plus the prefab's icon path, and the default icon
            // is used on a cache miss; a prefab with no data gives no row.
            var iconKey = Settings.Instance.ApiHost + prefab.IconResource;
            var icon = _editorLibraryManager.TryGetCachedIcon(iconKey, out Texture2D cachedResourceIcon)
                ? cachedResourceIcon
                : _defaultObjectIcon;

            DeleteObjectListItem listItem = Instantiate(_listItemPrefab, _scrollRect.content);

            listItem.SetItem(
                icon,
                objectController.GetLocalizedName(),
                index % 2 == 0 ? _listItemPrimaryColor : _listItemAccentColor,
                () =>
                {
                    EditorController.SelectObjects(new List<ObjectController> { objectController }, false, false);
                    EditorCameraController.Instance.FocusOnObjects();
                });
        }
    }
}
