/*
 * Copies, pastes and duplicates the editor's selected objects, and handles delete requests from
 * ObjectControllerUtils by running a DeleteCommand. Copy turns the selection into a clipboard of
 * SpawnInitParams with fresh instance ids. Paste renumbers the clipboard again if any of its ids
 * is already in the scene, puts its top-level entries under the first selected object's parent and
 * spawns them through a SpawnCommand. Duplicate builds spawn params straight from the selection
 * and spawns them the same way. Paste and duplicate share _spawnedObjectsCount and
 * _spawnedObjects: each ObjectSpawned event counts down, and the new objects are selected when the
 * count reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Evvavo.Data;
using Evvavo.DesktopEditor.Commands;
using Evvavo.Models.Data;
using Evvavo.Public;

namespace Evvavo.DesktopEditor
{
    public class EditorObjectsManager : MonoBehaviour, IDesktopEditorManager
    {
        private EditorController _editorController;
        private LogConsole _logConsole;
        /// <summary>
        /// Controllers reported by ObjectSpawned during the current paste or duplicate. The group
        /// handlers select this list once the countdown ends.
        /// </summary>
        private List<ObjectController> _spawnedObjects = new List<ObjectController>();
        /// <summary>
        /// Spawn events still expected. Copy and repeated pastes set it to the clipboard size,
        /// descendants included. Duplicate sets it to the number of selected objects.
        /// </summary>
        private int _spawnedObjectsCount;
        /// <summary>
        /// Clipboard filled by CopyObjects and reused by every paste. Each paste changes its
        /// entries in place: ids, ParentId, Index and Duplicated.
        /// </summary>
        private List<SpawnInitParams> _spawnParams = new List<SpawnInitParams>();
        private TransformDT _copyTransformData;
        private TransformDT _duplicateTransformData;
        private TransformDT _targetTransformData;

        /// <summary>
        /// Looked up on the same GameObject and cached. Unity's overloaded bool check treats a
        /// destroyed component as missing, so it is looked up again.
        /// </summary>
        private EditorController EditorController
        {
            get
            {
                if (!_editorController)
                {
                    _editorController = GetComponent<EditorController>();
                }

                return _editorController;
            }
        }

        /// <summary>
        /// Found with a scene-wide search, cached the same way as EditorController.
        /// </summary>
        private LogConsole LogConsole
        {
            get
            {
                if (!_logConsole)
                {
                    _logConsole = FindObjectOfType<LogConsole>();
                }

                return _logConsole;
            }
        }

        private List<ObjectController> SelectedObjects => EditorController.SelectedObjects;

        /// <summary>
        /// True only when at least one selected object passes FilterAvailableForSpawn: a nonzero
        /// IdObject, and neither embedded nor virtual.
        /// </summary>
        public bool CanCopy => SelectedObjects != null
            && SelectedObjects.Count > 0
            && FilterAvailableForSpawn(SelectedObjects).Count > 0;

        public bool CanPaste => _spawnParams != null
            && _spawnParams.Count > 0;

        /// <summary>
        /// Starts with an empty delegate, so StateChanged() can be invoked without a null check
        /// even when nothing is subscribed.
        /// </summary>
        public event Action StateChanged = () => { };

        private void Awake()
        {
            // Unsubscribed in OnDestroy, so the static event does not keep calling a destroyed
            // manager.
            ObjectControllerUtils.ObjectsDeleteRequest += OnObjectsDeleteRequest;
        }

        /// <summary>
        /// Select is deferred, so the ids are read from the objects list only when
        /// ReturnSelectedObjects enumerates them. The method always returns true, reporting the
        /// request as handled.
        /// </summary>
        private bool OnObjectsDeleteRequest(List<ObjectController> objects)
        {
            var oldSelectedObjects = objects?.Select(a => a.Id);
            new DeleteCommand(objects, () =>
            {
                StartCoroutine(ReturnSelectedObjects(oldSelectedObjects));
            }).Execute();

            return true;
        }

        /// <summary>
        /// Waits until ProjectData reports the objects as loaded, then until the end of that frame.
        /// Only then does it map each id back to a scene controller and select the result.
        /// </summary>
        private IEnumerator ReturnSelectedObjects(IEnumerable<int> oldSelectedObjectsIds)
        {
            yield return new WaitWhile(() => !ProjectData.ObjectsAreLoaded);
            yield return new WaitForEndOfFrame();

            var oldSelectedObjects = oldSelectedObjectsIds?.Select(GameStateData.GetObjectControllerInSceneById);

            _editorController.SelectObjects(oldSelectedObjects?.ToList());
        }

        /// <summary>
        /// Resets the paste countdown to the new clipboard size and empties the list of spawned
        /// objects, so the first paste starts clean.
        /// </summary>
        public void CopyObjects()
        {
            if (!CanCopy) return;
            var objectsForCopy = FilterAvailableForSpawn(SelectedObjects);
            if (objectsForCopy.Count == 0) return;
            _spawnParams.Clear();

            // FilterAvailableForSpawn returns a new list, so the RemoveAll inside CopyGroupObjects
            // does not alter EditorController's selection.
            _spawnParams = CopyGroupObjects(objectsForCopy);

            _spawnedObjectsCount = _spawnParams.Count;
            _spawnedObjects.Clear();
            StateChanged();

            LogConsole.StartShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("OBJECT_WAS_COPIED"), Color.white);
        }
        public void PasteObjects()
        {
            // A repeated paste expects one spawn per clipboard entry, as the first paste does, even
            // after a duplicate.
            if (_spawnedObjects.Count > 0)
            {
                _spawnedObjectsCount = _spawnParams.Count;
            }

            _spawnedObjects.Clear();

            if (_spawnParams.Count == 0) return;

            // Renumbers every entry as soon as any clipboard id already exists in the scene. For
            // example, a second paste finds the ids spawned by the first one and takes the next
            // free ids instead.
            if (_spawnParams.Count(spawnParam => GameStateData.HasObjectOnScene(spawnParam.IdInstance)) > 0)
            {
                UpdateIdsOnSpawnParams(_spawnParams);
            }

            // Pasted roots go under the first selected object's parent. With no selection, or when
            // that object has no parent, they go under id 0, the root.
            var parent = SelectedObjects == null || SelectedObjects.Count == 0 ? null : SelectedObjects[0].Parent;
            var parentId = parent?.Id ?? 0 /*Root object*/;

            var newObjectsSpawnParams = new List<SpawnInitParams>();
            // An entry is top-level when it has no ParentId or its parent is not in the clipboard.
            // Nested entries keep the ParentId that UpdateIdsOnSpawnParams remapped.
            foreach (var spawnParam in _spawnParams)
            {
                spawnParam.Duplicated = true;
                if (spawnParam.ParentId == null)
                {
                    newObjectsSpawnParams.Add(spawnParam);
                    continue;
                }

                if (_spawnParams.Where(par => par.IdInstance == spawnParam.ParentId).Count() == 0)
                {
                    newObjectsSpawnParams.Add(spawnParam);
                }
            }

            // Top-level entries are appended after the highest sibling index. If the parent's
            // children reach index 4, three entries get 5, 6 and 7. With no root objects,
            // DefaultIfEmpty(-1) makes the first index 0.
            var maxSiblingIndex = parent?.Children.Max(a => a.Index) ?? GameStateData.GetRootObjectsScene().Select(a => a.Index).DefaultIfEmpty(-1).Max();
            for (var i = 0; i < newObjectsSpawnParams.Count; i++)
            {
                var spawnParam = newObjectsSpawnParams[i];
                spawnParam.Index = maxSiblingIndex + i + 1;
                spawnParam.ParentId = parentId;
            }

            // Subscribed before the spawn, and it stays subscribed until every pasted object is
            // counted.
            ProjectData.ObjectSpawned += OnGroupSpawnFinish;
            PasteGroupObjects(_spawnParams);
            StateChanged();
            LogConsole.StartShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("OBJECT_WAS_PASTED"), Color.white);
        }

        /// <summary>
        /// Unlike paste, duplicate does not touch the clipboard. It spawns copies of the current
        /// selection next to their originals.
        /// </summary>
        public void DuplicateObjects()
        {
            if (!CanCopy) return;
            var objectsForDuplicate = FilterAvailableForSpawn(SelectedObjects);
            if (objectsForDuplicate.Count == 0) return;
            SpawnGroupObject(objectsForDuplicate, true);
            StateChanged();
            LogConsole.StartShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("OBJECT_WAS_DUPLICATED"), Color.white);
        }

        private void HoldTransform(Transform obj, out TransformDT data)
        {
            data = TransformEx.ToTransformDT(obj);
        }

        /// <summary>
        /// Writes the stored TransformDT values onto the given Unity transform.
        /// </summary>
        private void FetchTransform(Transform obj, TransformDT data)
        {
            data.ToTransformUnity(obj);
        }

        /// <summary>
        /// The handler is subscribed before the spawn call, so an ObjectSpawned event raised during
        /// that call is still caught. The id spawned is whatever
        /// ProjectData.SelectedObjectIdToSpawn holds after SetSpawnedObject.
        /// </summary>
        private void SpawnObject(string data)
        {
            SpawnManager.SetSpawnedObject(JsonSerializer.JsonDeserialize<PrefabObject>(data).Id);

            ProjectData.ObjectSpawned += OnSpawnFinish;

            SpawnManager.SpawnObject(ProjectData.SelectedObjectIdToSpawn);
            SpawnManager.ResetSpawnObject();
        }

        /// <summary>
        /// The countdown is set from the selection before SpawnGroupObjects drops children of
        /// selected parents. The duplicated flag picks which handler counts the events.
        /// </summary>
        private void SpawnGroupObject(List<ObjectController> objects, bool duplicated = false)
        {
            _spawnedObjectsCount = objects.Count;
            _spawnedObjects.Clear();

            if (duplicated)
            {
                ProjectData.ObjectSpawned += OnDuplicateGroupSpawned;
            }
            else
            {
                ProjectData.ObjectSpawned += OnGroupSpawnFinish;
            }

            SpawnGroupObjects(objects, duplicated);
        }

        /// <summary>
        /// Applies _targetTransformData to the new object and selects it unless the hierarchy
        /// spawned it. It then unsubscribes, so it handles just one event.
        /// </summary>
        private void OnSpawnFinish(ObjectSpawnedEventArgs spawnArgs)
        {
            FetchTransform(spawnArgs.ObjectController.gameObject.transform, _targetTransformData);
            var objectsForSelect = new List<ObjectController>() { spawnArgs.ObjectController };

            if (!spawnArgs.SpawnedByHierarchy)
            {
                EditorController.SelectObjects(objectsForSelect, true, true);
            }

            ProjectData.ObjectSpawned -= OnSpawnFinish;
        }

        /// <summary>
        /// Stays subscribed until the countdown hits zero, then selects the spawned objects.
        /// </summary>
        private void OnGroupSpawnFinish(ObjectSpawnedEventArgs spawnArgs)
        {
            _spawnedObjects.Add(spawnArgs.ObjectController);
            _spawnedObjectsCount--;

            if (_spawnedObjectsCount == 0 && !spawnArgs.SpawnedByHierarchy)
            {
                ProjectData.ObjectSpawned -= OnGroupSpawnFinish;
                // A copy is selected, since Ctrl or Shift would add the prior selection to the
                // list that the next paste counts.
                EditorController.SelectObjects(_spawnedObjects.ToList());
            }
        }

        /// <summary>
        /// Counts down like OnGroupSpawnFinish, but defers the selection one frame through
        /// SelectOnNextFrame before unsubscribing.
        /// </summary>
        private void OnDuplicateGroupSpawned(ObjectSpawnedEventArgs spawnArgs)
        {
            _spawnedObjects.Add(spawnArgs.ObjectController);
            _spawnedObjectsCount--;

            if (_spawnedObjectsCount == 0 && !spawnArgs.SpawnedByHierarchy)
            {
                StartCoroutine(SelectOnNextFrame());

                ProjectData.ObjectSpawned -= OnDuplicateGroupSpawned;
            }
        }

        private IEnumerator SelectOnNextFrame()
        {
            // yield return null resumes on the next frame.
            yield return null;
            EditorController.SelectObjects(_spawnedObjects);
        }

        /// <summary>
        /// A null input gives an empty list. The result is always a new list, so callers may modify
        /// it.
        /// </summary>
        private static List<ObjectController> FilterAvailableForSpawn(IEnumerable<ObjectController> collection)
        {
            if (collection == null) return new List<ObjectController>();

            return collection
                .Where(x => x.IdObject != 0)
                .Where(x => !x.IsEmbedded && !x.IsVirtualObject)
                .ToList();
        }

        private static void PasteGroupObjects(List<SpawnInitParams> spawnParams)
        {
            if (spawnParams.Count > 0)
            {
                var oldSelectedObjects = EditorController.Instance.SelectedObjects?.Select(a => a.Id);
                new SpawnCommand(spawnParams, () =>
                {
                    var newSelectedObjects = oldSelectedObjects?.Select(GameStateData.GetObjectControllerInSceneById);

                    EditorController.Instance.SelectObjects(newSelectedObjects?.ToList());
                }).Execute();
            }
        }

        /// <summary>
        /// Drops objects whose direct parent is also in the list, orders the rest by ParentId then
        /// Index, and gathers each object's GetDescendedSpawnInitParams. An IdInstance already
        /// gathered is skipped, then the whole result is renumbered.
        /// </summary>
        private static List<SpawnInitParams> CopyGroupObjects(List<ObjectController> objectsForCopy)
        {
            objectsForCopy.RemoveAll(x => objectsForCopy.Contains(x.Parent));

            objectsForCopy = objectsForCopy.OrderBy(x => x.ParentId).ThenBy(x => x.Index).ToList();

            List<SpawnInitParams> result = new List<SpawnInitParams>();

            foreach (ObjectController objectController in objectsForCopy)
            {
                // Marks the project changed and raises OnSceneObjectsChanged once for each copied
                // object.
                ProjectData.ObjectsAreChanged = true;
                ProjectData.OnSceneObjectsChanged();

                foreach (SpawnInitParams descendedSpawnInitParam in objectController.GetDescendedSpawnInitParams())
                {
                    if (result.FirstOrDefault(x => x.IdInstance == descendedSpawnInitParam.IdInstance) == null)
                    {
                        result.Add(descendedSpawnInitParam);
                    }
                }
            }

            UpdateIdsOnSpawnParams(result);

            return result;
        }

        /// <summary>
        /// Ids count up from GetNextObjectIdInScene, with virtual objects numbered right after
        /// their owner. Example with next id 10, param A owning one virtual object, then param B: A
        /// becomes 11, its virtual object 12, and B 13. IdServer is reset to 0. Dictionary.Add
        /// throws if an old id repeats.
        /// </summary>
        private static void UpdateIdsOnSpawnParams(List<SpawnInitParams> spawnParams)
        {
            int nextObjectId = GameStateData.GetNextObjectIdInScene();
            Dictionary<int, int> newIdByOldId = new Dictionary<int, int>();
            int count = 0;
            foreach (SpawnInitParams spawnParam in spawnParams)
            {
                var newId = nextObjectId + count + 1;

                newIdByOldId.Add(spawnParam.IdInstance, newId);
                spawnParam.IdInstance = newId;
                count++;

                foreach (VirtualObjectInfo virtualObjectInfo in spawnParam.VirtualObjectInfos)
                {
                    newId = nextObjectId + count + 1;
                    newIdByOldId.Add(virtualObjectInfo.InstanceId, newId);
                    virtualObjectInfo.InstanceId = newId;
                    count++;
                }

                spawnParam.IdServer = 0;
            }

            // Runs after every id is mapped, so a child listed before its parent is still
            // remapped. ParentIds that are 0 or point outside this batch stay as they are.
            foreach (SpawnInitParams spawnParam in spawnParams)
            {
                if (spawnParam.ParentId != null && spawnParam.ParentId != 0 && newIdByOldId.ContainsKey((int)spawnParam.ParentId))
                {
                    spawnParam.ParentId = newIdByOldId[(int)spawnParam.ParentId];
                }
            }
        }

        /// <summary>
        /// Works like CopyGroupObjects, but also gives each top-level object its place. Roots go
        /// after the highest root index: with a max of 7, two roots get 8 and 9. Children count up
        /// from their parent's current child count: with 3 children, two duplicates get 4 and 5.
        /// </summary>
        private static void SpawnGroupObjects(List<ObjectController> objectsForSpawn, bool duplicated = false)
        {
            objectsForSpawn.RemoveAll(x => objectsForSpawn.Contains(x.Parent));

            objectsForSpawn = objectsForSpawn.OrderBy(x => x.ParentId).ThenBy(x => x.Index).ToList();

            List<SpawnInitParams> result = new List<SpawnInitParams>();

            int maxIndex = GameStateData.GetRootObjectsScene().Max(a => a.Index);
            Dictionary<ObjectController, int> lastChildIndexByParent = new Dictionary<ObjectController, int>();
            foreach (ObjectController objectController in objectsForSpawn)
            {
                ProjectData.ObjectsAreChanged = true;
                ProjectData.OnSceneObjectsChanged();
                var objectSpawnParams = objectController.GetDescendedSpawnInitParams();

                if (objectController.Parent == null)
                {
                    maxIndex += 1;
                    objectSpawnParams.First().Index = maxIndex;
                }
                else
                {
                    if (!lastChildIndexByParent.ContainsKey(objectController.Parent)) lastChildIndexByParent.Add(objectController.Parent, objectController.Parent.Children.Count);
                    lastChildIndexByParent[objectController.Parent] = lastChildIndexByParent[objectController.Parent] + 1;
                    objectSpawnParams.First().Index = lastChildIndexByParent[objectController.Parent];
                }

                foreach (SpawnInitParams descendedSpawnInitParam in objectSpawnParams)
                {
                    if (result.FirstOrDefault(x => x.IdInstance == descendedSpawnInitParam.IdInstance) == null)
                    {
                        // Only newly added entries get the flag. An entry already gathered through
                        // another object keeps its earlier value.
                        descendedSpawnInitParam.Duplicated = duplicated;
                        result.Add(descendedSpawnInitParam);
                    }
                }
            }

            UpdateIdsOnSpawnParams(result);

            // The SpawnCommand callback re-selects the previously selected ids, looking each one
            // up in the scene at the time the callback runs.
            var oldSelectedObjects = EditorController.Instance.SelectedObjects?.Select(a => a.Id);
            new SpawnCommand(result, () =>
            {
                var newSelectedObjects = oldSelectedObjects?.Select(GameStateData.GetObjectControllerInSceneById);

                EditorController.Instance.SelectObjects(newSelectedObjects?.ToList());
            }).Execute();
        }

        /// <summary>
        /// Required by IDesktopEditorManager; this manager does nothing on state change.
        /// </summary>
        public void OnStateChange(bool isEditor)
        {
        }

        private void OnDestroy()
        {
            ObjectControllerUtils.ObjectsDeleteRequest -= OnObjectsDeleteRequest;
        }
    }
}
