/*
 * Keeps the scene's registry in static collections: objects by id, the root objects in sibling
 * order, library objects with their GameObjects and icons, and loaded resources by guid.
 * ObjectController adds and removes itself here as it is created and deleted, and uses the root
 * list when it changes parent. ClearObjects deletes the tree from the roots, then empties the maps
 * and raises the scene-cleared notice. ClearAllData also drops the library and resource data.
 */
using System.Collections.Generic;
using System.Linq;
using Evvavo.Data;
using Evvavo.Data.ServerData;
using UnityEngine;

namespace Evvavo
{
    /// <summary>
    /// What the scene holds now: its objects by id with the root order, the library objects and
    /// resources it uses, and what of them the server no longer has.
    /// </summary>
    public static partial class GameStateData
    {
        /// <summary>
        /// Keyed by Id; a later AddObject with the same id replaces the earlier entry.
        /// </summary>
        private static readonly Dictionary<int, ObjectController> Objects = new Dictionary<int, ObjectController>();
        /// <summary>
        /// Root objects in sibling order; ObjectController inserts, removes and renumbers entries
        /// here.
        /// </summary>
        private static readonly List<ObjectController> Roots = new List<ObjectController>();
        private static readonly Dictionary<int, PrefabObject> Prefabs = new Dictionary<int, PrefabObject>();
        private static readonly Dictionary<int, GameObject> PrefabGameObjects = new Dictionary<int, GameObject>();
        private static readonly Dictionary<int, Sprite> Icons = new Dictionary<int, Sprite>();
        private static readonly Dictionary<string, ResourceObject> Resources = new Dictionary<string, ResourceObject>();

        /// <summary>Ids of scene objects whose library object was removed from the server.</summary>
        public static readonly List<int> MissingInRmsSpawnedObjects = new List<int>();
        public static readonly HashSet<string> MissingResourcesGuids = new HashSet<string>();
        /// <summary>Ids of scene objects the scene's logic uses; deleting them asks first.</summary>
        public static readonly HashSet<int> ObjectsUsedInLogic = new HashSet<int>();
        /// <summary>
        /// A counter set from outside; ClearObjects resets it to zero.
        /// </summary>
        public static int CountOfObjectsUsesMissingResources { get; set; }

        /// <summary>
        /// True when at least one object id is listed or the counter is above zero;
        /// MissingResourcesGuids alone does not make it true.
        /// </summary>
        public static bool IsSceneContainsMissingResourcesOrObjects
            => MissingInRmsSpawnedObjects.Count > 0 || CountOfObjectsUsesMissingResources > 0;

        /// <summary>
        /// A live view of the resource map's keys, not a copy, so it changes as resources are added
        /// or cleared.
        /// </summary>
        public static ICollection<string> LoadedResources => Resources.Keys;

        internal static void AddObject(ObjectController controller) => Objects[controller.Id] = controller;

        internal static void RemoveObject(ObjectController controller)
        {
            // Removes the entry only when this very instance is registered, so deleting a
            // controller whose id another has since taken leaves the newer one in place.
            if (Objects.TryGetValue(controller.Id, out ObjectController registered) && ReferenceEquals(registered, controller))
            {
                Objects.Remove(controller.Id);
            }
        }

        /// <summary>The sibling list an object sits in: its parent's children, or the roots.</summary>
        internal static List<ObjectController> RootList => Roots;

        public static ObjectController GetObjectControllerInSceneById(int id)
            => Objects.TryGetValue(id, out ObjectController controller) ? controller : null;

        public static bool HasObjectOnScene(int id) => Objects.ContainsKey(id);
        public static List<ObjectController> GetObjectsInScene() => Objects.Values.ToList();
        public static List<ObjectController> GetRootObjectsScene() => new List<ObjectController>(Roots);

        /// <summary>One more than the highest id in use, counting virtual objects.</summary>
        public static int GetNextObjectIdInScene() => (Objects.Count == 0 ? 0 : Objects.Keys.Max()) + 1;

        public static void RenameObject(ObjectController controller, string name, bool restore)
        {
            // With restore the name is kept as given, spaces included; otherwise "  Cube " becomes
            // "Cube".
            controller.Name = restore ? name : name.Trim();
        }

        public static void AddPrefab(PrefabObject prefab, GameObject gameObject = null, Sprite icon = null)
        {
            Prefabs[prefab.Id] = prefab;
            // Unity's null check: a missing or destroyed GameObject or icon leaves any earlier
            // entry for the id, while the prefab data is always replaced.
            if (gameObject)
            {
                PrefabGameObjects[prefab.Id] = gameObject;
            }
            if (icon)
            {
                Icons[prefab.Id] = icon;
            }
        }

        public static PrefabObject GetPrefabData(int id) => Prefabs.TryGetValue(id, out PrefabObject prefab) ? prefab : null;
        /// <summary>
        /// A linear search; when several library objects share a root guid, the first in the map's
        /// order is returned.
        /// </summary>
        public static PrefabObject GetPrefabData(string rootGuid) => Prefabs.Values.FirstOrDefault(x => x.RootGuid == rootGuid);
        public static GameObject GetPrefabGameObject(int id) => PrefabGameObjects.TryGetValue(id, out GameObject go) ? go : null;
        public static Sprite GetObjectIcon(int id) => Icons.TryGetValue(id, out Sprite icon) ? icon : null;

        /// <summary>A paid library object is locked in the starter edition.</summary>
        public static bool ObjectIsLocked(int idServer)
        {
            // Takes the first scene object with this server id; when none is found the object is
            // not locked.
            ObjectController controller = Objects.Values.FirstOrDefault(x => x.IdServer == idServer);
            return controller != null && LicenseInfo.IsDemo && (GetPrefabData(controller.IdObject)?.Paid ?? false);
        }

        public static void AddResource(ResourceObject resource) => Resources[resource.Data.Guid] = resource;
        /// <summary>
        /// A null guid returns null without touching the map.
        /// </summary>
        public static ResourceObject GetResource(string guid) => guid != null && Resources.TryGetValue(guid, out ResourceObject r) ? r : null;
        public static ResourceDto GetResourceData(string guid) => GetResource(guid)?.Data;
        /// <summary>
        /// A linear search over the loaded resources by server id.
        /// </summary>
        public static ResourceDto GetResourceDtoById(int id) => Resources.Values.FirstOrDefault(x => x.Data.Id == id)?.Data;

        public static void ClearLogic() => ObjectsUsedInLogic.Clear();

        /// <summary>Deletes every object of the scene and forgets what was missing.</summary>
        public static void ClearObjects()
        {
            // Iterates over a copy because each Delete removes its root from Roots.
            foreach (ObjectController root in Roots.ToArray())
            {
                root.Delete();
            }

            // Delete already unregisters each object; this also drops any entry that could not be
            // reached from a root.
            Objects.Clear();
            Roots.Clear();
            MissingInRmsSpawnedObjects.Clear();
            CountOfObjectsUsesMissingResources = 0;
            // Raised last, after every collection is reset, so handlers see an empty scene.
            ProjectData.OnSceneCleared();
        }

        public static void ClearAllData()
        {
            // Objects go first, so their delete notices are raised while library and resource data
            // are still present.
            ClearObjects();
            ClearLogic();
            Prefabs.Clear();
            PrefabGameObjects.Clear();
            Icons.Clear();
            Resources.Clear();
            MissingResourcesGuids.Clear();
        }
    }
}
