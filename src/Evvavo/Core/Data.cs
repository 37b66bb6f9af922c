using System.Collections.Generic;
using System.Linq;
using Evvavo.Data.ServerData;
using Evvavo.Models.Data;
using Newtonsoft.Json;

namespace Evvavo.Data
{
    /// <summary>What a spawner needs to make one scene object, and what a saved scene holds of it.</summary>
    public class SpawnInitParams
    {
        public int IdObject;
        public int IdInstance;
        public int IdServer;
        public string Name;
        /// <summary>Null or 0: the scene root.</summary>
        public int? ParentId;
        public int Index = -1;
        public bool Duplicated;
        public TransformDT Transform;
        public bool ActiveSelf = true;
        public bool SelectableInEditor = true;
        public bool EnableInLogicEditor;
        public bool LockChildren;
        /// <summary>Inspector property values by property name; resources by guid.</summary>
        public Dictionary<string, object> PropertyValues;
        public List<VirtualObjectInfo> VirtualObjectInfos = new List<VirtualObjectInfo>();
    }

    /// <summary>An object a library object makes inside itself, with an id of its own.</summary>
    public class VirtualObjectInfo
    {
        public int InstanceId;
    }

    /// <summary>A library object.</summary>
    public class PrefabObject
    {
        /// <summary>The cursor of the next page of the library, as the server last gave it.</summary>
        public static string EndCursor;

        public int Id;
        public string Guid;
        public string RootGuid;
        public I18n Name;
        public bool Paid;
        public bool Embedded;
        public bool LinuxReady = true;
        public string IconResource;
        public Package[] Packages = new Package[0];

        public string GetLocalizedName() => Name?.GetCurrentLocale();
    }

    public class Package
    {
        public int Id;
    }

    /// <summary>A loaded resource: its description and the engine object made of it.</summary>
    public class ResourceObject
    {
        public ResourceDto Data;
        public object Value;
    }

    public static class JsonSerializer
    {
        public static string ToJson(object value) => JsonConvert.SerializeObject(value);
        public static T JsonDeserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}

namespace Evvavo.Data.ServerData
{
    public class ProjectStructure
    {
        public string ProjectName;
        public bool MobileReady;
        public List<Scene> Scenes = new List<Scene>();
        public List<PrefabObject> Objects = new List<PrefabObject>();
        public List<ResourceDto> Resources = new List<ResourceDto>();
        public List<ProjectConfiguration> ProjectConfigurations = new List<ProjectConfiguration>();
    }

    public class ProjectConfiguration
    {
        public int Id;
        public bool HideExtendedLoadingStatus;
        public int? LoadingLogoResourceId;
        public bool? DisablePlatformModeSwitching;
    }

    public static class ProjectStructureEx
    {
        public static ProjectConfiguration GetProjectConfigurationById(this List<ProjectConfiguration> configurations, int id)
            => configurations?.FirstOrDefault(x => x.Id == id);

        public static Scene GetProjectScene(this List<Scene> scenes, int id) => scenes?.FirstOrDefault(x => x.Id == id);
    }

    public class Scene
    {
        public int Id;
        public string Name;
        public SceneData Data = new SceneData();
        /// <summary>The scene's objects as saved.</summary>
        public List<SpawnInitParams> SceneObjects = new List<SpawnInitParams>();
    }

    public class SceneData
    {
        public Vector3DT CameraSpawnPosition;
        public QuaternionDT CameraSpawnRotation;
        public Dictionary<int, bool> HierarchyExpandStates = new Dictionary<int, bool>();
    }

    /// <summary>A scene template's library object.</summary>
    public class SceneTemplatePrefab : PrefabObject
    {
    }

    /// <summary>A resource of the library: an image, a model, a sound, a video or a file.</summary>
    public class ResourceDto
    {
        public int Id;
        public string Guid;
        public string Name;
        /// <summary>image, model, audio, video or text.</summary>
        public string Type;
        /// <summary>Server path of the preview image.</summary>
        public string Preview;

        public string GetLocalizedName() => Name;
        public bool IsPicture() => Type == "image";
        public bool IsModel() => Type == "model";
        public bool IsAudio() => Type == "audio";
        public bool IsVideo() => Type == "video";
        public bool IsText() => Type == "text";
    }
}
