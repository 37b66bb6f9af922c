/*
 * Flags spawned scene objects whose ids were removed from the library, either directly or through
 * a removed package, and mirrors the flagged ids into GameStateData.MissingInRmsSpawnedObjects.
 * Start hooks the ProjectData spawn, delete and clear events, then waits for
 * ProjectDataListener.Instance before hooking library object and package removals. Spawns index
 * controllers by object id and link each id to its prefab's packages. Package removals resolve
 * through those links to object ids and reuse the object-removal path. Scene deletions unflag
 * controllers and prune package links once no controller with that id remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Evvavo.Data;

namespace Evvavo.DesktopEditor.Handlers
{
    /// <summary>
    /// Handles spawned scene objects missing in rms 
    /// </summary>
    public partial class DeletedObjectHandler : MonoBehaviour
    {
        /// <summary>
        /// Maps an object id to every spawned controller with that id; several controllers can
        /// share an id, and a key stays after its list empties.
        /// </summary>
        private readonly Dictionary<int, List<ObjectController>> _objectIdToControllerMap = new Dictionary<int, List<ObjectController>>();
        /// <summary>
        /// Controllers on the scene whose id was removed from the library; UpdateGameStateData
        /// publishes their ids.
        /// </summary>
        private readonly HashSet<ObjectController> _deletedObjects = new HashSet<ObjectController>();
        /// <summary>
        /// Maps a package id to the distinct ids of spawned objects in it; an entry is dropped when
        /// its list empties.
        /// </summary>
        private readonly Dictionary<int, List<int>> _packageToObjectsIdsMap = new Dictionary<int, List<int>>();
        /// <summary>
        /// Every object id ever reported removed; Clear leaves it intact, so those ids are flagged
        /// whenever they spawn later.
        /// </summary>
        private readonly HashSet<int> _allRemovedObjects = new HashSet<int>();

        /// <summary>
        /// Raised with the whole flagged set, not only the controllers just removed.
        /// </summary>
        public event Action<IEnumerable<ObjectController>> SpawnedObjectsRemovedFromRms;
        /// <summary>
        /// Raised with the flagged set that remains after the deleted controller was taken out.
        /// </summary>
        public event Action<IEnumerable<ObjectController>> MissingObjectDeletedFromScene;
        public event Action<ObjectController> RemovedObjectSpawnedOnScene;

        private IEnumerator Start()
        {
            // Keeps the handler and its maps alive across scene loads; scene resets come through
            // SceneCleared instead.
            DontDestroyOnLoad(gameObject);

            ProjectData.DeletingObject += OnSceneObjectDeleted;
            ProjectData.ObjectSpawned += ProjectDataOnObjectSpawned;
            ProjectData.SceneCleared += Clear;

            // Polled each frame; library removal events are handled only once the listener
            // singleton exists.
            yield return new WaitWhile(() => ProjectDataListener.Instance == null);

            ProjectDataListener.Instance.LibraryObjectsRemoved += OnLibraryObjectsRemoved;
            ProjectDataListener.Instance.LibraryPackagesRemoved += OnLibraryPackageRemoved;
        }


        private void OnDestroy()
        {
            // Unity's bool conversion also treats a destroyed listener as absent, so unsubscribing
            // is skipped then.
            if (ProjectDataListener.Instance)
            {
                ProjectDataListener.Instance.LibraryObjectsRemoved -= OnLibraryObjectsRemoved;
                ProjectDataListener.Instance.LibraryPackagesRemoved -= OnLibraryPackageRemoved;
            }

            ProjectData.DeletingObject -= OnSceneObjectDeleted;
            ProjectData.ObjectSpawned -= ProjectDataOnObjectSpawned;
            ProjectData.SceneCleared -= Clear;
        }

        private void ProjectDataOnObjectSpawned(ObjectSpawnedEventArgs args)
        {
            int idObject = args.ObjectController.IdObject;
            
            if (!_objectIdToControllerMap.ContainsKey(idObject))
            {
                _objectIdToControllerMap[idObject] = new List<ObjectController>();
            }
            
            _objectIdToControllerMap[idObject].Add(args.ObjectController);

            // An id removed before this spawn flags the new controller at once, publishes it and
            // reports it on its own.
            if (_allRemovedObjects.Contains(args.ObjectController.IdObject))
            {
                _deletedObjects.Add(args.ObjectController);
                UpdateGameStateData();

                RemovedObjectSpawnedOnScene?.Invoke(args.ObjectController);
            }

            // Objects whose prefab has no packages get no package links, so package removals never
            // reach them.
            if (!TryGetPackages(idObject, out Package[] packages))
            {
                return;
            }

            foreach (var package in packages)
            {
                if (!_packageToObjectsIdsMap.ContainsKey(package.Id))
                {
                    _packageToObjectsIdsMap[package.Id] = new List<int>();
                }

                // Keeps each id once per package even when several controllers of that id spawn.
                if (!_packageToObjectsIdsMap[package.Id].Contains(idObject))
                {
                    _packageToObjectsIdsMap[package.Id].Add(idObject);
                }
            }
        }
        
        private void OnLibraryObjectsRemoved(int[] removedIds)
        {
            // Gathers the tracked controllers of all removed ids; for example, removedIds [5,7]
            // with the map {5:[A,B], 9:[C]} gives [A,B].
            List<ObjectController> objectsRemovedFromLibrary = _objectIdToControllerMap
                .Where(x => removedIds.Contains(x.Key))
                .SelectMany(x => x.Value)
                .ToList();

            // Ids are recorded even when nothing with them is spawned yet, so a later spawn of
            // them gets flagged.
            _allRemovedObjects.AddRange(removedIds);
            
            if (objectsRemovedFromLibrary.Count == 0)
            {
                // objects spawned in scene wasn't removed in rms
                return;
            }
            
            // Set semantics keep an already flagged controller from being added twice.
            _deletedObjects.AddRange(objectsRemovedFromLibrary);
            UpdateGameStateData();
            SpawnedObjectsRemovedFromRms?.Invoke(_deletedObjects);
        }

        /// <summary>
        /// A removed package takes its objects with it: the scene's objects of those packages are
        /// handled as removed objects.
        /// </summary>
        private void OnLibraryPackageRemoved(int[] removedPackageIds)
        {
            // Unknown package ids are skipped, and Distinct merges ids shared by packages; for
            // example, packages 1:[5,7] and 2:[7] removed together give [5,7]. Only ids linked by
            // earlier spawns can appear here.
            int[] removedObjectIds = removedPackageIds
                .Where(_packageToObjectsIdsMap.ContainsKey)
                .SelectMany(packageId => _packageToObjectsIdsMap[packageId])
                .Distinct()
                .ToArray();

            // An empty result still goes through, records nothing and returns before any event.
            OnLibraryObjectsRemoved(removedObjectIds);
        }

        private void OnSceneObjectDeleted(DeleteObjectEventArgs args)
        {
            int idObject = args.ObjectController.IdObject;
            
            // The controller leaves the list, but the key stays, possibly with an empty list.
            if (_objectIdToControllerMap.ContainsKey(idObject))
            {
                _objectIdToControllerMap[idObject].Remove(args.ObjectController);
            }

            // Only deleting a flagged controller republishes and raises
            // MissingObjectDeletedFromScene.
            if (_deletedObjects.Contains(args.ObjectController))
            {
                _deletedObjects.Remove(args.ObjectController);
                UpdateGameStateData();

                MissingObjectDeletedFromScene?.Invoke(_deletedObjects);
            }

            // Another controller of the same object on the scene keeps the id in its packages.
            if (_objectIdToControllerMap.TryGetValue(idObject, out var controllers) && controllers.Count > 0
                || !TryGetPackages(idObject, out Package[] packages))
            {
                // Because && binds before ||, this returns while other controllers with this id
                // remain, or when the prefab has no packages.
                return;
            }

            foreach (var package in packages)
            {
                if (!_packageToObjectsIdsMap.ContainsKey(package.Id))
                {
                    continue;
                }
                
                // Unlinks the id; a package whose last id leaves is removed, so later removals of
                // that package find nothing.
                _packageToObjectsIdsMap[package.Id].Remove(idObject);

                if (_packageToObjectsIdsMap[package.Id].Count == 0)
                {
                    _packageToObjectsIdsMap.Remove(package.Id);
                }
            }
        }

        /// <summary>
        /// True only for a prefab found by GameStateData.GetPrefabData that has a non-empty
        /// Packages array; otherwise packages may be null or empty.
        /// </summary>
        private static bool TryGetPackages(int objectId, out Package[] packages)
        {
            packages = null;
            
            PrefabObject prefab = GameStateData.GetPrefabData(objectId);

            packages = prefab?.Packages;

            return packages != null && packages.Length > 0;
        }

        private void Clear()
        {
            _objectIdToControllerMap.Clear();
            _packageToObjectsIdsMap.Clear();
            _deletedObjects.Clear();
            
            // Publishes the now empty flagged set.
            UpdateGameStateData();
        }

        private void UpdateGameStateData()
        {
            // The published list is rebuilt from scratch on each call, with one id per flagged
            // controller, so it matches _deletedObjects.
            GameStateData.MissingInRmsSpawnedObjects.Clear();

            if (_deletedObjects.Count > 0)
            {
                IEnumerable<int> missingObjectsIdsInRms = _deletedObjects.Select(controller => controller.IdObject);
                GameStateData.MissingInRmsSpawnedObjects.AddRange(missingObjectsIdsInRms);
            }
        }
    }
}
