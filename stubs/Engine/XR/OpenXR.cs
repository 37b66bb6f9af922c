// Stand-in for the OpenXR runtime selector (OpenXR.Extensions) and XR management's settings (UnityEngine.XR.Management): no headset or runtime is present.
using System.Collections.Generic;
using UnityEngine;

namespace OpenXR.Extensions
{
    public class OpenXRRuntimeBase
    {
        public string Name { get; }
        public OpenXRRuntimeBase(string name) { Name = name; }
    }

    /// <summary>The runtimes known on this machine come from a fixed list; the first is active until another is set.</summary>
    public static class OpenXRRuntimeSelector
    {
        private static readonly List<OpenXRRuntimeBase> Runtimes = new List<OpenXRRuntimeBase>
        {
            new OpenXRRuntimeBase("SteamVR"), new OpenXRRuntimeBase("Oculus"), new OpenXRRuntimeBase("Windows Mixed Reality")
        };
        private static OpenXRRuntimeBase _active = Runtimes[0];

        public static bool IsAvailable() => Runtimes.Count > 0;
        public static IEnumerable<OpenXRRuntimeBase> GetAvailableRuntimes() => Runtimes;
        public static OpenXRRuntimeBase GetActiveRuntime() => _active;
        public static void SetActiveRuntime(OpenXRRuntimeBase runtime) => _active = runtime;
    }

    public static class OpenXRSubsystemInitializer
    {
        /// <summary>Would start the active runtime's program; here it only says so.</summary>
        public static void LaunchDefaultOpenXRRuntime() => Player.Out.WriteLine("[openxr] launch " + OpenXRRuntimeSelector.GetActiveRuntime().Name);
    }
}

namespace UnityEngine.XR.Management
{
    public class XRManagerSettings
    {
        /// <summary>No XR loader ever starts here, so initialisation never completes.</summary>
        public bool isInitializationComplete => false;
    }

    public class XRGeneralSettings
    {
        public static XRGeneralSettings Instance { get; } = new XRGeneralSettings();
        public XRManagerSettings Manager { get; } = new XRManagerSettings();
    }
}
