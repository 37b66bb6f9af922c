using System.Collections.Generic;
using System.Linq;
using Evvavo.PlatformAdapter;
using Evvavo.SDK;
using UnityEngine;

namespace Evvavo.XR
{
    /// <summary>The controller models the rig can show, by headset.</summary>
    public class XRControllerModels
    {
        private readonly string[] _headsets = { "HTC Vive", "Oculus Touch", "Valve Index", "Windows Mixed Reality" };
        public IEnumerable<string> GetAvailableHeadsetNames() => _headsets;
    }

    /// <summary>The VR rig: with no headset present, it can emulate the controllers of a chosen headset.</summary>
    public class EvvavoXRRigController : MonoBehaviour
    {
        public XRControllerModels ControllerModels { get; } = new XRControllerModels();
        /// <summary>The headset whose controllers are emulated; null when none is.</summary>
        public string EmulatedHeadsetName { get; private set; }

        /// <summary>Emulates the named headset's controllers; null or an unknown name stops emulating.</summary>
        public void SetEmulatedHeadset(string headsetName)
        {
            EmulatedHeadsetName = ControllerModels.GetAvailableHeadsetNames().Contains(headsetName) ? headsetName : null;
            Debug.Log(EmulatedHeadsetName == null ? "Controller emulation off" : "Emulating the controllers of " + EmulatedHeadsetName);
        }
    }

    /// <summary>A way the VR player moves, named by its localization key; only the chosen one is enabled.</summary>
    public abstract class EvvavoXRPlayerMoveType : MonoBehaviour
    {
        public abstract string LocalizationNameKey { get; }
    }

    public class EvvavoXRPlayerMoveTypeTeleport : EvvavoXRPlayerMoveType
    {
        public override string LocalizationNameKey => "MOVETYPE_TELEPORT";
    }

    /// <summary>Smooth movement, with a vignette that narrows the view while moving.</summary>
    public class EvvavoXRPlayerMoveTypeLocomotion : EvvavoXRPlayerMoveType
    {
        public override string LocalizationNameKey => "MOVETYPE_LOCOMOTION";
        public VignetteType VignetteType { get; set; } = VignetteType.Medium;
    }

    /// <summary>Chooses among the rig's move types; the first is the fallback, used for an unknown name.</summary>
    public class EvvavoXRPlayerMoveTypeHandler : MonoBehaviour
    {
        public EvvavoXRPlayerMoveType[] MoveTypes => GetComponents<EvvavoXRPlayerMoveType>();
        public EvvavoXRPlayerMoveType FallbackMoveType => MoveTypes.FirstOrDefault();

        public IEnumerable<string> GetMoveTypes() => MoveTypes.Select(m => m.LocalizationNameKey);

        public string MoveTypeName
        {
            get => MoveTypes.FirstOrDefault(m => m.enabled)?.LocalizationNameKey;
            set
            {
                EvvavoXRPlayerMoveType chosen = MoveTypes.FirstOrDefault(m => m.LocalizationNameKey == value) ?? FallbackMoveType;
                foreach (EvvavoXRPlayerMoveType moveType in MoveTypes)
                {
                    moveType.enabled = moveType == chosen;
                }
            }
        }
    }

    /// <summary>The VR player: a rig with a head camera, move types and the controllers' emulation.</summary>
    public class EvvavoXRPlayerController : PlayerController
    {
        protected internal override void Init()
        {
            base.Init();
            GameObject rig = Nodes.Rig.GameObject;
            rig.AddComponent<EvvavoXRRigController>();
            EvvavoXRPlayerMoveTypeHandler handler = rig.AddComponent<EvvavoXRPlayerMoveTypeHandler>();
            rig.AddComponent<EvvavoXRPlayerMoveTypeTeleport>();
            rig.AddComponent<EvvavoXRPlayerMoveTypeLocomotion>();
            handler.MoveTypeName = handler.FallbackMoveType.LocalizationNameKey;
            var head = new GameObject("Head");
            head.transform.SetParent(rig.transform, false);
            head.transform.localPosition = new Vector3(0, 1.6f, 0);
            CameraManager.VrCamera = CameraManager.CurrentCamera = head.AddComponent<Camera>();
        }

        protected internal override void Deinit()
        {
            CameraManager.VrCamera = CameraManager.CurrentCamera = null;
            base.Deinit();
        }
    }

    /// <summary>The VR player's input.</summary>
    public class EvvavoXRAdapter : SDKAdapter
    {
        public EvvavoXRAdapter() : base(null, null, null, null, new EvvavoXRPlayerController(), new PointerController(),
            new ComponentFactory<PointableObject, UniversalPointableObject>(), new ComponentWrapFactory<Tooltip, UniversalTooltip, TooltipObject>(),
            new ComponentFactory<TeleportPointer, TeleportPointer>())
        {
        }
    }
}
