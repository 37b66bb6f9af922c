/*
 * Chooses and runs the input setup of the current platform mode. AdapterLoader listens for
 * platform and game mode changes, picks the adapter type, deinitializes the adapter in force and
 * initializes the new one; for VR it first waits a frame for the XR runtime. An adapter's Init
 * makes its PlayerController's rig object, then lets its PointerController and, in SDKAdapter, the
 * factories add parts to that rig; Deinit undoes this in reverse order. InputAdapter.Instance is
 * the single adapter in force, shared by all code that reads it.
 */
using System;
using System.Collections;
using Evvavo.DesktopInput;
using Evvavo.PlatformAdapter;
using Evvavo.SDK;
using Evvavo.XR;
using UnityEngine;
using UnityEngine.XR.Management;

namespace Evvavo.PlatformAdapter
{
    public interface IInitializable<in T>
    {
        void Init(T component);
    }

    /// <summary>Makes a part for an object of the player's rig.</summary>
    public interface IComponentFactory<out TBase>
    {
        TBase Create(GameObject gameObject);
    }

    /// <summary>Adds the part as a component.</summary>
    public class ComponentFactory<TBase, TImpl> : IComponentFactory<TBase> where TImpl : Component, TBase
    {
        /// <summary>
        /// AddComponent adds a new TImpl on every call, even if one is already there.
        /// </summary>
        public TBase Create(GameObject gameObject) => gameObject.AddComponent<TImpl>();
    }

    /// <summary>Makes the part as a plain object that wraps the object's component (added when missing).</summary>
    public class ComponentWrapFactory<TBase, TImpl, TComponent> : IComponentFactory<TBase>
        where TImpl : TBase, IInitializable<TComponent>, new() where TComponent : Component
    {
        public TBase Create(GameObject gameObject)
        {
            // Reuses an existing TComponent and adds one only if none is found, then hands it to a
            // fresh TImpl through Init before the part is returned.
            TComponent component = gameObject.GetComponent<TComponent>() ?? gameObject.AddComponent<TComponent>();
            var part = new TImpl();
            part.Init(component);
            return part;
        }
    }

    public class PlayerNode
    {
        public GameObject GameObject;
    }

    public class PlayerNodes
    {
        public PlayerNode Rig;
    }

    /// <summary>The player's body in the scene: its rig, made when the adapter starts and destroyed when it stops.</summary>
    public abstract class PlayerController
    {
        public PlayerNodes Nodes { get; } = new PlayerNodes();

        /// <summary>
        /// Names the rig after the concrete controller type, for example DesktopPlayerController,
        /// and keeps it across scene loads. Without a spawn point it stays at the origin with no
        /// rotation.
        /// </summary>
        protected internal virtual void Init()
        {
            var rig = new GameObject(GetType().Name);
            UnityEngine.Object.DontDestroyOnLoad(rig);
            if (global::PlayerAnchorManager.SpawnPoint)
            {
                rig.transform.SetPositionAndRotation(global::PlayerAnchorManager.SpawnPoint.position, global::PlayerAnchorManager.SpawnPoint.rotation);
            }
            Nodes.Rig = new PlayerNode { GameObject = rig };
        }

        protected internal virtual void Deinit()
        {
            // Unity's null check on the GameObject skips one that is already destroyed. Rig is
            // cleared either way, so a second Deinit does nothing.
            if (Nodes.Rig?.GameObject)
            {
                UnityEngine.Object.Destroy(Nodes.Rig.GameObject);
            }
            Nodes.Rig = null;
        }
    }

    public abstract class PointerManager
    {
        public abstract bool IsMenuOpened { get; set; }
        public abstract bool ShowUIPointer { get; set; }
    }

    /// <summary>The player's pointers: a right and a left manager, made on the rig by Managers.</summary>
    public class PointerController
    {
        public IComponentFactory<PointerManager> Managers { get; set; }
        public PointerManager RightManager { get; private set; }
        public PointerManager LeftManager { get; private set; }

        public virtual bool IsMenuOpened
        {
            // Reports open if either hand's manager is open; a missing manager counts as closed.
            get => RightManager?.IsMenuOpened == true || LeftManager?.IsMenuOpened == true;
            // Writes to whichever managers exist, so both end in the same state.
            set
            {
                if (RightManager != null)
                {
                    RightManager.IsMenuOpened = value;
                }
                if (LeftManager != null)
                {
                    LeftManager.IsMenuOpened = value;
                }
            }
        }

        public void SetRightManager(PointerManager manager) => RightManager = manager;
        public void SetLeftManager(PointerManager manager) => LeftManager = manager;

        /// <summary>
        /// Nothing is made without a factory and a live rig. Create's result is not stored here;
        /// RightManager and LeftManager are set only through the two setters.
        /// </summary>
        internal void Init(GameObject rig)
        {
            if (Managers != null && rig)
            {
                Managers.Create(rig);
            }
        }

        /// <summary>
        /// Only drops the references. Components on the rig go when PlayerController.Deinit
        /// destroys the rig.
        /// </summary>
        internal void Deinit() => RightManager = LeftManager = null;
    }

    /// <summary>The input of one platform mode: the player's rig and pointers. One is in force at a time (Instance).</summary>
    public abstract class InputAdapter
    {
        public static InputAdapter Instance { get; private set; }
        public PlayerController PlayerController { get; }
        public PointerController PointerController { get; }

        protected InputAdapter(PlayerController playerController, PointerController pointerController)
        {
            PlayerController = playerController;
            PointerController = pointerController;
        }

        /// <summary>
        /// Instance is set before the parts start, so code they run can already find this adapter.
        /// The rig must exist before PointerController.Init; if it doesn't, that call gets null and
        /// makes nothing.
        /// </summary>
        public virtual void Init()
        {
            Instance = this;
            PlayerController?.Init();
            PointerController?.Init(PlayerController?.Nodes.Rig?.GameObject);
        }

        /// <summary>
        /// Pointers are dropped before the rig they live on is destroyed. Instance is cleared only
        /// if it still refers to this adapter, so deinitializing an old adapter never clears a
        /// newer one.
        /// </summary>
        public virtual void Deinit()
        {
            PointerController?.Deinit();
            PlayerController?.Deinit();
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }

    /// <summary>Something the player's pointer can point at.</summary>
    public abstract class PointableObject : MonoBehaviour { }
    public class UniversalPointableObject : PointableObject { }

    /// <summary>A tooltip over a controller.</summary>
    public abstract class Tooltip { }
    public class TooltipObject : MonoBehaviour { }

    public class UniversalTooltip : Tooltip, IInitializable<TooltipObject>
    {
        public TooltipObject Object { get; private set; }
        public void Init(TooltipObject component) => Object = component;
    }

    /// <summary>The VR player's teleport pointer; off while a menu is open.</summary>
    public class TeleportPointer : MonoBehaviour
    {
        public void Toggle(bool on) => enabled = on;
    }
}

namespace Evvavo.SDK
{
    public abstract class PlayerAppearance { }
    public abstract class ControllerInput { }
    public abstract class ObjectInteraction { }
    public abstract class ControllerInteraction { }

    /// <summary>An input adapter built of parts; the factories make pointables, tooltips and the teleport pointer.</summary>
    public class SDKAdapter : InputAdapter
    {
        public PlayerAppearance Appearance { get; }
        public ControllerInput Input { get; }
        public ObjectInteraction ObjectInteraction { get; }
        public ControllerInteraction ControllerInteraction { get; }
        public IComponentFactory<PointableObject> PointableFactory { get; }
        public IComponentFactory<Tooltip> TooltipFactory { get; }
        private readonly IComponentFactory<TeleportPointer> _teleportFactory;

        public SDKAdapter(PlayerAppearance appearance, ControllerInput input, ObjectInteraction objectInteraction,
            ControllerInteraction controllerInteraction, PlayerController playerController, PointerController pointerController,
            IComponentFactory<PointableObject> pointableFactory, IComponentFactory<Tooltip> tooltipFactory,
            IComponentFactory<TeleportPointer> teleportFactory) : base(playerController, pointerController)
        {
            Appearance = appearance;
            Input = input;
            ObjectInteraction = objectInteraction;
            ControllerInteraction = controllerInteraction;
            PointableFactory = pointableFactory;
            TooltipFactory = tooltipFactory;
            _teleportFactory = teleportFactory;
        }

        /// <summary>
        /// The teleport pointer goes on the rig that base.Init has just made. With no rig or no
        /// factory, as for DesktopAdapter, there is none.
        /// </summary>
        public override void Init()
        {
            base.Init();
            GameObject rig = PlayerController?.Nodes.Rig?.GameObject;
            if (rig)
            {
                _teleportFactory?.Create(rig);
            }
        }
    }
}

namespace Evvavo.DesktopPlayer
{
    /// <summary>The desktop player: a rig with a camera at eye height, the current camera while it plays.</summary>
    public class DesktopPlayerController : PlayerController
    {
        public static DesktopPlayerController Instance { get; private set; }
        private Camera _camera;

        public float FieldOfView
        {
            // Returns 60 while there is no camera, and ignores writes until one exists.
            get => _camera ? _camera.fieldOfView : 60f;
            set { if (_camera) _camera.fieldOfView = value; }
        }

        /// <summary>
        /// The camera is a child of the rig, 1.6 units up, so it moves with the rig and is
        /// destroyed with it. It becomes CameraManager.CurrentCamera, and this controller becomes
        /// Instance.
        /// </summary>
        protected internal override void Init()
        {
            base.Init();
            var head = new GameObject("Camera");
            head.transform.SetParent(Nodes.Rig.GameObject.transform, false);
            head.transform.localPosition = new Vector3(0, 1.6f, 0);
            _camera = head.AddComponent<Camera>();
            CameraManager.CurrentCamera = _camera;
            Instance = this;
        }

        protected internal override void Deinit()
        {
            // Instance is cleared before base.Deinit destroys the rig and its camera.
            if (Instance == this)
            {
                Instance = null;
            }
            base.Deinit();
        }
    }
}

namespace Evvavo.DesktopInput
{
    public class DesktopPlayerAppearance : PlayerAppearance { }
    public class DesktopControllerInput : ControllerInput { }
    public class DesktopObjectInteraction : ObjectInteraction { }
    public class DesktopControllerInteraction : ControllerInteraction { }

    /// <summary>A spectator watches as a desktop player does, and touches nothing.</summary>
    public class SpectatorPlayerController : DesktopPlayer.DesktopPlayerController { }

    /// <summary>The desktop pointer's component on the rig.</summary>
    public class DesktopPointerControllerComponent : MonoBehaviour { }

    /// <summary>The desktop player's input.</summary>
    public class DesktopAdapter : SDKAdapter
    {
        /// <summary>
        /// Uses desktop parts throughout: pointables are added as UniversalPointableObject
        /// components, tooltips wrap a TooltipObject component, and there is no teleport factory.
        /// Having no parameters lets AdapterLoader make it through Activator.CreateInstance.
        /// </summary>
        public DesktopAdapter() : base(new DesktopPlayerAppearance(), new DesktopControllerInput(), new DesktopObjectInteraction(),
            new DesktopControllerInteraction(), new DesktopPlayer.DesktopPlayerController(), new DesktopPointerController(),
            new ComponentFactory<PointableObject, UniversalPointableObject>(), new ComponentWrapFactory<Tooltip, UniversalTooltip, TooltipObject>(), null)
        {
        }
    }
}

namespace Evvavo
{
    /// <summary>
    /// Puts in force the input adapter of the platform mode: VR, the spectator, or the desktop player while a
    /// project plays on the desktop; none in the desktop editor. VR first tries the XR runtime (EvvavoXRStartLoading);
    /// without one (EvvavoXRCantInitialize) the VR rig runs with emulated controllers.
    /// </summary>
    public class AdapterLoader : MonoBehaviour
    {
        private static AdapterLoader _instance;
        public event Action EvvavoXRStartLoading;
        public event Action EvvavoXRCantInitialize;

        /// <summary>
        /// Made on first access as a new GameObject carrying the component. Unity's null check also
        /// catches a destroyed loader, which is then replaced.
        /// </summary>
        public static AdapterLoader Instance => _instance ? _instance
            : (_instance = new GameObject("AdapterLoader").AddComponent<AdapterLoader>());

        /// <summary>
        /// Runs once after the first scene loads: reading Instance creates the loader, and
        /// DontDestroyOnLoad keeps it through later loads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Create() => DontDestroyOnLoad(Instance.gameObject);

        private void OnEnable()
        {
            ProjectData.PlatformModeChanged += OnPlatformModeChanged;
            ProjectData.GameModeChanged += OnGameModeChanged;
        }

        /// <summary>
        /// Disabling also stops the adapter in force, so no rig outlives the loader's listening.
        /// </summary>
        private void OnDisable()
        {
            ProjectData.PlatformModeChanged -= OnPlatformModeChanged;
            ProjectData.GameModeChanged -= OnGameModeChanged;
            InputAdapter.Instance?.Deinit();
        }

        /// <summary>
        /// Both changes rerun the same choice, since the result depends on both modes.
        /// </summary>
        private void OnPlatformModeChanged(PlatformMode mode) => Load();
        private void OnGameModeChanged(GameMode mode) => Load();

        private void Load()
        {
            // A mode switch closes the escape menu it was made from.
            if (FindObjectOfType<Desktop.DesktopEscapeMenu>())
            {
                Desktop.DesktopEscapeMenu.HideImmediate();
            }
            // Stays null for the desktop editor in Edit mode and for any mode not listed, meaning
            // no adapter.
            Type wanted = null;
            if (ProjectData.PlatformMode == PlatformMode.VR)
            {
                wanted = typeof(EvvavoXRAdapter);
            }
            else if (ProjectData.PlatformMode == PlatformMode.Spectator)
            {
                wanted = typeof(SpectatorAdapter);
            }
            else if (ProjectData.PlatformMode == PlatformMode.DesktopEditor && ProjectData.GameMode != GameMode.Edit)
            {
                wanted = typeof(DesktopAdapter);
            }
            // Nothing restarts when the wanted type is already in force; with none in force and
            // none wanted, null equals null and this also returns. For example, the desktop editor
            // going from Edit to Play wants DesktopAdapter. The reverse finds a DesktopAdapter
            // with nothing wanted, so that adapter is deinitialized and none is made.
            if (InputAdapter.Instance?.GetType() == wanted)
            {
                return;
            }
            // Cancels a LoadXR that is still waiting its frame, so an older request cannot start
            // an XR adapter after this one.
            StopAllCoroutines();
            InputAdapter.Instance?.Deinit();
            if (wanted == typeof(EvvavoXRAdapter))
            {
                StartCoroutine(LoadXR());
            }
            else if (wanted != null)
            {
                ((InputAdapter)Activator.CreateInstance(wanted)).Init();
            }
        }

        /// <summary>
        /// Raises the start event, waits one frame, then checks whether the XR manager finished
        /// starting. The XR adapter is initialized either way; when the manager did not start, the
        /// warning and EvvavoXRCantInitialize come first.
        /// </summary>
        private IEnumerator LoadXR()
        {
            EvvavoXRStartLoading?.Invoke();
            yield return null;
            if (!XRGeneralSettings.Instance.Manager.isInitializationComplete)
            {
                Debug.LogWarning("No VR runtime started; the VR player runs with emulated controllers.");
                EvvavoXRCantInitialize?.Invoke();
            }
            new EvvavoXRAdapter().Init();
        }
    }
}
