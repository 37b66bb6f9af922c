/*
 * Tracks scene objects that reference resources removed from the library and keeps, for each
 * controller, the inspector properties that point at removed resources. Start hooks the
 * ProjectData spawn, delete and clear events, then waits for ProjectDataListener.Instance before
 * hooking resource removals. A removal records the resources and their guids, rescans every scene
 * object and raises UsingResourceRemovedFromRms. Afterwards, spawns, property changes and
 * deletions adjust the tracked collections and raise MissingResourcesChanged. Both events pass the
 * live _trackedMissingProperties dictionary, and GameStateData.CountOfObjectsUsesMissingResources
 * is kept equal to its key count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Evvavo.Data.ServerData;

namespace Evvavo.DesktopEditor.Handlers
{
    public class DeletedResourceHandler : MonoBehaviour
    {
        /// <summary>
        /// Every resource reported removed since the last Clear; the set only grows between clears.
        /// </summary>
        private readonly HashSet<ResourceDto> _deletedResources = new HashSet<ResourceDto>();
        
        /// <summary>
        /// Controllers that use a removed resource in any way. The dictionary's keys are always in
        /// this set too, but a controller that uses a removed resource outside its resource
        /// properties may be here alone.
        /// </summary>
        private readonly HashSet<ObjectController> _trackedObjectControllers = new HashSet<ObjectController>();
        /// <summary>
        /// Maps a controller to (property name, removed resource id) pairs; for example, a property
        /// named Texture that points at removed resource 12 is stored as (Texture, 12).
        /// </summary>
        private readonly Dictionary<ObjectController, List<KeyValuePair<string, int>>> _trackedMissingProperties =
            new Dictionary<ObjectController, List<KeyValuePair<string, int>>>();

        /// <summary>
        /// Raised after each non-empty library removal, even when no scene object is affected.
        /// </summary>
        public event Action<Dictionary<ObjectController, List<KeyValuePair<string, int>>>> UsingResourceRemovedFromRms;
        /// <summary>
        /// Raised after tracking changes from spawns, property edits or deletions.
        /// </summary>
        public event Action<Dictionary<ObjectController, List<KeyValuePair<string, int>>>> MissingResourcesChanged;

        private IEnumerator Start()
        {
            ProjectData.ObjectSpawned += OnObjectSpawned;
            ProjectData.DeletingObject += OnObjectDeleted;
            ProjectData.SceneCleared += Clear;

            // Library removals are seen only once the listener singleton exists.
            yield return new WaitWhile(() => ProjectDataListener.Instance == null);
            
            ProjectDataListener.Instance.LibraryResourcesRemoved += OnLibraryResourceRemoved;
        }

        private void OnDestroy()
        {
            ProjectData.ObjectSpawned -= OnObjectSpawned;
            ProjectData.DeletingObject -= OnObjectDeleted;
            ProjectData.SceneCleared -= Clear;

            // Unity's bool conversion treats a destroyed listener as absent.
            if (ProjectDataListener.Instance)
            {
                ProjectDataListener.Instance.LibraryResourcesRemoved -= OnLibraryResourceRemoved;
            }
        }

        private void OnObjectDeleted(DeleteObjectEventArgs args)
        {
            // An event is raised only when the deleted controller was in either collection.
            bool shouldNotify = false;
            
            if (_trackedObjectControllers.Contains(args.ObjectController))
            {
                shouldNotify = true;
                _trackedObjectControllers.Remove(args.ObjectController);
            }

            if (_trackedMissingProperties.ContainsKey(args.ObjectController))
            {
                shouldNotify = true;
                _trackedMissingProperties.Remove(args.ObjectController);
            }
            
            if (shouldNotify)
            {
                UpdateGameState();
                MissingResourcesChanged?.Invoke(_trackedMissingProperties);
            }
        }

        private void OnObjectSpawned(ObjectSpawnedEventArgs args)
        {
            // The lambda drops the new value, and OnPropertyValueChanged re-reads the property
            // from InspectorProperties; it captures this controller.
            args.ObjectController.PropertyValueChanged += (string propertyName, object _) =>
            {
                OnPropertyValueChanged(args.ObjectController, propertyName);
            };
            
            // A controller spawned after a removal is checked at once against all removed
            // resources.
            CheckAndStartTrackObject(args.ObjectController);
        }

        /// <summary>
        /// With checkResourceUsage false, the caller already knows that a removed resource is used.
        /// Each run replaces the controller's list with a full rescan, so repeat calls never pile
        /// up pairs; an entry is created and counted even when the scan finds no property.
        /// </summary>
        private void CheckAndStartTrackObject(ObjectController objectController, bool checkResourceUsage = true)
        {
            if (checkResourceUsage && !TryGetUsingDeletedResources(objectController, out _))
            {
                return;
            }

            _trackedObjectControllers.Add(objectController);
            _trackedMissingProperties[objectController] = new List<KeyValuePair<string, int>>();
            _trackedMissingProperties[objectController].AddRange(FindPropertiesUsingMissingResources(objectController));
            
            UpdateGameState();
            MissingResourcesChanged?.Invoke(_trackedMissingProperties);
        }

        private void OnPropertyValueChanged(ObjectController objectController, string componentPropertyName)
        {
            // Null when the property is missing, is not a resource or has no guid;
            // HashSet.Contains(null) is then false.
            ResourceDto resourceDto = GetResourceDtoFromProperty(objectController, componentPropertyName);
            
            if (_deletedResources.Contains(resourceDto))
            {
                // The property now points at a removed resource, so the controller is tracked or
                // rescanned.
                CheckAndStartTrackObject(objectController, checkResourceUsage: false);
            }
            
            // Continues only for a tracked controller whose list already names this property.
            if (!_trackedObjectControllers.Contains(objectController) ||
                !_trackedMissingProperties.TryGetValue(objectController, out List<KeyValuePair<string, int>> trackedData) ||
                trackedData.All(x => x.Key != componentPropertyName))
            {
                return;
            }

            // The property still points at a removed resource, so the pair stays and the state is
            // republished.
            if (resourceDto != null && _deletedResources.Contains(resourceDto))
            {
                if (_deletedResources.Contains(resourceDto))
                {
                    UpdateGameState();
                    MissingResourcesChanged?.Invoke(_trackedMissingProperties);
                }

                return;
            }

            // The check above guarantees a match, so the default pair is never the one removed.
            // For example, [(Texture,12),(Mesh,30)] loses Texture when it points at a live
            // resource, and once Mesh goes too the controller is untracked.
            KeyValuePair<string, int> pair = trackedData.FirstOrDefault(x => x.Key == componentPropertyName);
            trackedData.Remove(pair);
            
            if (trackedData.Count == 0)
            {
                _trackedObjectControllers.Remove(objectController);
                _trackedMissingProperties.Remove(objectController);
            }

            UpdateGameState();
            MissingResourcesChanged?.Invoke(_trackedMissingProperties);
        }

        private void OnLibraryResourceRemoved(int[] deletedResourcesIds)
        {
            // An empty report changes nothing and raises no event.
            if (deletedResourcesIds.Length == 0)
            {
                return;
            }
            
            foreach (int resourceId in deletedResourcesIds)
            {
                // Ids unknown to GameStateData are skipped.
                ResourceDto deletedResource = GameStateData.GetResourceDtoById(resourceId);
                if (deletedResource != null)
                {
                    _deletedResources.Add(deletedResource);
                    GameStateData.MissingResourcesGuids.Add(deletedResource.Guid);
                }
            }

            var objectControllersUsesDeletedResources =
                new Dictionary<ObjectController, int[]>();
            
            // Every scene object is tested against all removed resources so far, not only the new
            // ones.
            foreach (ObjectController objectController in GameStateData.GetObjectsInScene())
            {
                if (!TryGetUsingDeletedResources(objectController, out int[] usingResources))
                {
                    continue;
                }
                
                objectControllersUsesDeletedResources.Add(objectController, usingResources);
                
                List<KeyValuePair<string, int>> usedMissingResources = 
                    FindPropertiesUsingMissingResources(objectController);
                
                // Only controllers with a resource property that points at a removed resource get
                // a dictionary entry, and an existing list is replaced.
                if (usedMissingResources.Count > 0)
                {
                    _trackedMissingProperties[objectController] = usedMissingResources;
                }
            }
            
            // All using controllers are tracked, including those without a dictionary entry.
            _trackedObjectControllers.AddRange(objectControllersUsesDeletedResources.Keys);
            
            UpdateGameState();
            
            UsingResourceRemovedFromRms?.Invoke(_trackedMissingProperties);
        }

        private List<KeyValuePair<string, int>> FindPropertiesUsingMissingResources(ObjectController controller)
        {
            List<KeyValuePair<string, int>> result = new List<KeyValuePair<string, int>>();
            
            foreach (var pair in controller.InspectorProperties)
            {
                // Null-conditional access skips properties with no value or data; only resource
                // properties with a guid are looked up.
                string resourceGuid = pair.Value?.Data?.PropertyValue.ResourceGuid;
                
                if (string.IsNullOrEmpty(resourceGuid) || !pair.Value.IsResource)
                {
                    continue;
                }
                
                ResourceDto resource = GameStateData.GetResourceData(resourceGuid);
                if (resource == null || !_deletedResources.Contains(resource))
                {
                    continue;
                }
                
                // Stores the property's own Name together with the removed resource's id.
                result.Add(new KeyValuePair<string, int>(pair.Value.Name, resource.Id));
            }

            return result;
        }

        private bool TryGetUsingDeletedResources(ObjectController controller, out int[] deletedResources)
        {
            deletedResources = null;
            IEnumerable<int> usingResourcesIds = controller
                .GetUsingResourcesData()
                .Select(x => x.Id);

            // If no resources are used, deletedResources stays null and the method returns false.
            if (!usingResourcesIds.Any())
            {
                return false;
            }

            IEnumerable<int> deletedResourcesIds = 
                _deletedResources
                    .Select(resource => resource.Id);
                        
            // Intersect yields distinct ids in _deletedResources order; for example, used ids
            // [3,8,8] with removed {8,11} give [8] and true.
            deletedResources = deletedResourcesIds.Intersect(usingResourcesIds).ToArray();
            
            return deletedResources.Any();
        }

        private static ResourceDto GetResourceDtoFromProperty(ObjectController objectController, string componentPropertyName)
        {
            if (!objectController.InspectorProperties.TryGetValue(componentPropertyName, out InspectorProperty inspectorProperty) ||
                !inspectorProperty.IsResource)
            {
                return null;
            }
                    
            string resourceGuid = inspectorProperty.Data.PropertyValue.ResourceGuid;
                    
            if (string.IsNullOrEmpty(resourceGuid))
            {
                return null;
            }
                    
            // May still be null when GameStateData has no resource with that guid.
            return GameStateData.GetResourceData(resourceGuid);
        }

        private void UpdateGameState()
        {
            // Counts keys, so an entry whose list is empty still counts.
            GameStateData.CountOfObjectsUsesMissingResources = _trackedMissingProperties.Keys.Count;
        }

        private void Clear()
        {
            _trackedMissingProperties.Clear();
            _trackedObjectControllers.Clear();
            _deletedResources.Clear();
            // Publishes a count of zero after the reset.
            UpdateGameState();
        }
    }
}
