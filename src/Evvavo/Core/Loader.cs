using System;
using System.Collections.Generic;
using System.Linq;
using Evvavo.Data;
using Evvavo.Data.ServerData;
using Evvavo.WWW;
using UnityEngine;
using UnityEngine.Networking;

namespace Evvavo
{
    /// <summary>
    /// The platform's loading: a project and its scene from the server, the library objects' bundles
    /// made into prefabs, and resources made into engine objects. Answers arrive in later frames.
    /// </summary>
    public static class LoaderAdapter
    {
        private static int _loading;

        public static Loader Loader { get; private set; }
        public static bool IsLoadingProcess => _loading > 0;
        /// <summary>Share of the bundles made into prefabs, 0 to 1.</summary>
        public static Action<float> OnLoadingUpdate;
        /// <summary>Share of the bundles downloaded, 0 to 1.</summary>
        public static Action<float> OnDownLoadUpdate;

        /// <summary>
        /// Helper's reloads: spawns the current scene's objects into the emptied scene, with the library objects and
        /// resources they need loaded first, then calls done.
        /// </summary>
        internal static void LoadSceneObjects(Action done)
        {
            _loading++;
            ProjectStructure structure = ProjectData.ProjectStructure;
            LoadResources(structure.Resources, () => LoadPrefabObjects(structure.Objects, () => { SpawnScene(ProjectData.CurrentScene); done(); }));
        }

        /// <summary>
        /// Opens a project's scene (0: its first) in the desktop editor: gets the project from the
        /// server, loads the resources and library objects it uses, spawns the scene's objects with
        /// their hierarchy and raises ObjectsLoaded, ObjectInitialSpawnProcessCompleted and
        /// SceneLoaded. Called again it reloads the scene (the server side's reload and restart).
        /// </summary>
        public static void LoadProject(int projectId, int sceneId = 0)
        {
            Loader = Loader ?? new Loader();
            _loading++;
            API.GetProject(projectId, structure =>
            {
                if (GameStateData.GetObjectsInScene().Count > 0)
                {
                    GameStateData.ClearObjects();
                }
                ProjectData.ProjectId = projectId;
                ProjectData.SceneId = sceneId != 0 ? sceneId : structure.Scenes.First().Id;
                ProjectData.ProjectConfigurationId = structure.ProjectConfigurations.FirstOrDefault()?.Id ?? 0;
                ProjectData.PlatformMode = PlatformMode.DesktopEditor;
                ProjectData.GameMode = GameMode.Edit;
                ProjectData.ProjectStructure = structure;
                LoadResources(structure.Resources, () => LoadPrefabObjects(structure.Objects, () => SpawnScene(ProjectData.CurrentScene)));
            }, error =>
            {
                Debug.LogError($"Project {projectId} was not loaded: {error}");
                _loading--;
            });
        }

        private static void SpawnScene(Scene scene)
        {
            void SpawnChildren(int parentId)
            {
                foreach (SpawnInitParams p in scene.SceneObjects.Where(x => (x.ParentId ?? 0) == parentId).OrderBy(x => x.Index).ToList())
                {
                    ObjectController controller = Spawner.Instance.SpawnAsset(p, true);
                    if (!controller)
                    {
                        continue;
                    }
                    controller.HierarchyExpandedState = scene.Data.HierarchyExpandStates.TryGetValue(p.IdInstance, out bool expanded) && expanded;
                    SpawnChildren(p.IdInstance);
                }
            }

            SpawnChildren(0);
            ProjectData.ObjectsCount = GameStateData.GetObjectsInScene().Count;
            ProjectData.ObjectsAreChanged = false;
            ProjectData.OnObjectSpawnProcessCompleted(true);
            _loading--;
            ProjectData.OnSceneLoaded();
        }

        /// <summary>Loads the bundles of the library objects not loaded yet; raises ObjectsLoaded when all are done.</summary>
        public static void LoadPrefabObjects(List<PrefabObject> prefabObjects) => LoadPrefabObjects(prefabObjects, null);

        private static void LoadPrefabObjects(List<PrefabObject> prefabObjects, Action done)
        {
            Loader = Loader ?? new Loader();
            prefabObjects.ForEach(x => GameStateData.AddPrefab(x));
            List<PrefabObject> todo = prefabObjects.Where(x => !GameStateData.GetPrefabGameObject(x.Id)).ToList();
            int downloaded = 0, loaded = 0;
            _loading++;

            void Finish()
            {
                _loading--;
                ProjectData.OnObjectsLoaded();
                done?.Invoke();
            }

            foreach (PrefabObject prefab in todo)
            {
                Get($"/files/bundles/{prefab.Guid}.json", request =>
                {
                    downloaded++;
                    OnDownLoadUpdate?.Invoke(downloaded / (float)todo.Count);
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        Loader.LoadBundle(prefab, request.downloadHandler.data);
                    }
                    else
                    {
                        Debug.LogError($"Object {prefab.GetLocalizedName()} was not loaded: {request.error}");
                    }
                    loaded++;
                    OnLoadingUpdate?.Invoke(loaded / (float)todo.Count);
                    if (loaded == todo.Count)
                    {
                        Finish();
                    }
                });
            }

            if (todo.Count == 0)
            {
                Finish();
            }
        }

        /// <summary>Loads resources from the server; raises ResourcesLoaded when all are done.</summary>
        public static void LoadResources(List<ResourceDto> resources) => LoadResources(resources, null);

        internal static void LoadResources(List<ResourceDto> resources, Action done)
        {
            Loader = Loader ?? new Loader();
            int left = resources.Count;
            _loading++;

            void Finish()
            {
                _loading--;
                ProjectData.OnResourcesLoaded();
                done?.Invoke();
            }

            foreach (ResourceDto resource in resources)
            {
                Loader.LoadResource(resource, () => { if (--left == 0) Finish(); });
            }

            if (resources.Count == 0)
            {
                Finish();
            }
        }

        internal static void Get(string path, Action<UnityWebRequest> done)
        {
            UnityWebRequest request = UnityWebRequest.Get(Settings.Instance.ApiHost + path);
            request.SendWebRequest().completed += _ => done(request);
        }
    }

    /// <summary>Makes engine objects of what the server sends: a library object's bundle, a resource's file.</summary>
    public class Loader
    {
        private static readonly Dictionary<string, string> Extensions = new Dictionary<string, string>
        {
            ["image"] = ".png", ["model"] = ".json", ["audio"] = ".wav", ["video"] = ".mp4", ["text"] = ".txt",
        };

        public event Action<ResourceDto, object> ResourceLoaded;
        /// <summary>Raised with a library object whose bundle was built for Windows only, loaded on Linux.</summary>
        public event Action<object> WindowsOnLinuxBundleLoaded;

        public void LoadResource(ResourceDto resource) => LoadResource(resource, null);

        internal void LoadResource(ResourceDto resource, Action done)
        {
            Extensions.TryGetValue(resource.Type ?? "", out string extension);
            LoaderAdapter.Get($"/files/resources/{resource.Guid}{extension}", request =>
            {
                object value = request.result == UnityWebRequest.Result.Success ? Make(resource, request.downloadHandler.data) : null;
                if (value == null)
                {
                    Debug.LogError($"Resource {resource.Name} was not loaded: {request.error ?? "unreadable " + resource.Type}");
                }
                else
                {
                    GameStateData.AddResource(new ResourceObject { Data = resource, Value = value });
                    ResourceLoaded?.Invoke(resource, value);
                }

                done?.Invoke();
            });
        }

        private static object Make(ResourceDto resource, byte[] data)
        {
            switch (resource.Type)
            {
                case "image":
                    var texture = new Texture2D(2, 2) { name = resource.Name };
                    return texture.LoadImage(data) ? texture : null;
                case "model":
                    var model = (GameObject)AssetBundle.LoadFromMemory(data).mainAsset;
                    model.name = resource.Name;
                    return model;
                case "audio":
                    return new AudioClip { name = resource.Name };
                case "video":
                    return new EvvavoVideoClip { name = resource.Name };
                case "text":
                    return new TextAsset(System.Text.Encoding.UTF8.GetString(data)) { name = resource.Name };
            }

            return null;
        }

        internal void LoadBundle(PrefabObject prefab, byte[] data)
        {
            var gameObject = (GameObject)AssetBundle.LoadFromMemory(data).mainAsset;
            GameStateData.AddPrefab(prefab, gameObject);
            if (!prefab.LinuxReady && ProjectData.IsLinux())
            {
                WindowsOnLinuxBundleLoaded?.Invoke(prefab);
            }
        }
    }

    /// <summary>A loader that reads a project kept on the device instead of asking the server (player builds).</summary>
    public class StorageLoader : Loader
    {
    }
}
