using System;
using Evvavo.Data.ServerData;
using Evvavo.PlatformAdapter;
using UnityEngine;
using UnityEngine.Events;

namespace Evvavo
{
    /// <summary>The cameras in use: the desktop editor's, the VR rig's and the one the user looks through now.</summary>
    public static class CameraManager
    {
        private static Camera _current;

        public static Camera DesktopEditorCamera { get; set; }
        public static Camera VrCamera { get; set; }

        /// <summary>A player's camera while one plays, else the editor's.</summary>
        public static Camera CurrentCamera
        {
            get => _current ? _current : DesktopEditorCamera;
            set => _current = value;
        }
    }

    /// <summary>Describes the loaded scene template.</summary>
    public class WorldDescriptor : MonoBehaviour
    {
        public string Name;
    }

    /// <summary>The screen fade between modes: Alpha 1 is black, 0 clear. While blocked, nothing fades.</summary>
    public class UIFadeInOutController : MonoBehaviour
    {
        private static UIFadeInOutController _instance;
        public static bool IsBlocked { get; set; }
        public float Alpha { get; private set; }

        public static UIFadeInOutController Instance => _instance ? _instance
            : (_instance = FindObjectOfType<UIFadeInOutController>() ?? new GameObject("UIFadeInOutController").AddComponent<UIFadeInOutController>());

        public void InstantFadeOut()
        {
            if (!IsBlocked)
            {
                Alpha = 0;
            }
        }
    }

    public static class EvvavoVersionInfoContainer
    {
        /// <summary>A format with the version number as its argument.</summary>
        public const string VersionString = "v{0}";
        public static string VersionNumber => Application.version;
    }
}

namespace Evvavo.Core
{
    /// <summary>The launcher, present only in the launcher's scene.</summary>
    public class Launcher : MonoBehaviour
    {
        public static Launcher Instance { get; private set; }

        private void Awake() => Instance = this;

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}

namespace Evvavo.UI
{
    /// <summary>Shows the launcher's errors; showedError is raised when one is shown.</summary>
    public class LauncherErrorManager : MonoBehaviour
    {
        public UnityEvent showedError = new UnityEvent();
    }

    /// <summary>The launcher's list of project configurations.</summary>
    public class UIChooseProjectConfig : MonoBehaviour
    {
        public static event Action<int> ConfigurationSelected;

        public void Select(int projectConfigurationId)
        {
            ProjectData.ProjectConfigurationId = projectConfigurationId;
            ConfigurationSelected?.Invoke(projectConfigurationId);
        }
    }
}

/// <summary>
/// Finds the scene's spawn point when a scene is loaded (or when made, if one is already), puts the player's rig
/// there and tells who waits for it.
/// </summary>
public class PlayerAnchorManager : MonoBehaviour
{
    public static event Action SpawnPointInitialized;
    public static event Action<Scene> SceneLoaded;
    /// <summary>The spawn point's transform; this object's own when the scene has none.</summary>
    public static Transform SpawnPoint { get; private set; }

    private void OnEnable() => Evvavo.ProjectData.SceneLoaded += OnSceneLoaded;
    private void OnDisable() => Evvavo.ProjectData.SceneLoaded -= OnSceneLoaded;

    private void Start()
    {
        if (Evvavo.ProjectData.ObjectsAreLoaded)
        {
            Anchor();
        }
    }

    private void OnSceneLoaded()
    {
        Anchor();
        SceneLoaded?.Invoke(Evvavo.ProjectData.CurrentScene);
    }

    private void Anchor()
    {
        var point = FindObjectOfType<Evvavo.Public.SpawnPoint>();
        SpawnPoint = point ? point.transform : transform;
        GameObject rig = InputAdapter.Instance?.PlayerController?.Nodes?.Rig?.GameObject;
        if (rig)
        {
            rig.transform.SetPositionAndRotation(SpawnPoint.position, SpawnPoint.rotation);
        }
        SpawnPointInitialized?.Invoke();
    }
}
