using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Evvavo
{
    /// <summary>The editor's settings, read from settings.json beside the platform's assembly.</summary>
    public class Settings
    {
        private static Settings _instance;

        public string ApiHost;
        public string WebHost;
        public string Language = "en";

        public static Settings Instance => _instance ??= JsonConvert.DeserializeObject<Settings>(
            File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(Settings).Assembly.Location), "settings.json")));
    }

    /// <summary>
    /// The edition in force. The starter edition (demo) holds unless a licence check passes; the
    /// check asks the platform's server, which answers through OnLicenceChecked.
    /// </summary>
    public static class LicenseInfo
    {
        public static bool IsDemo { get; private set; } = true;
        internal static void OnLicenceChecked(bool valid) => IsDemo = !valid;
    }

    /// <summary>The platform's features; all are on unless turned off.</summary>
    public static class FeatureManager
    {
        private static readonly HashSet<Feature> Off = new HashSet<Feature>();
        public static event Action<Feature, bool> FeatureActiveChanged;

        public static bool IsAvailable(Feature feature) => !Off.Contains(feature);

        public static void SetActive(Feature feature, bool active)
        {
            if (active ? Off.Remove(feature) : Off.Add(feature))
            {
                FeatureActiveChanged?.Invoke(feature, active);
            }
        }
    }

    public static partial class Helper
    {
        /// <summary>Raised with the server's message when a request (a save) is refused.</summary>
        public static event Action<string> OnWrongResponce;
        internal static void OnWrongResponse(string error) => OnWrongResponce?.Invoke(error);
    }

    /// <summary>Requests content code makes of the editor.</summary>
    public static class EvvavoCommonMethods
    {
        public static event Action<Wrapper> UpdateColliders;
        public static event Action UpdateGizmos;
        public static void OnUpdateColliders(Wrapper wrapper) => UpdateColliders?.Invoke(wrapper);
        public static void OnUpdateGizmos() => UpdateGizmos?.Invoke();
    }

    public static class CollectionExtensions
    {
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items) => set.UnionWith(items);

        /// <summary>The enum's next value, after the last the first.</summary>
        public static T Next<T>(this T value) where T : struct, Enum
        {
            T[] values = Enum.GetValues(typeof(T)).Cast<T>().Distinct().ToArray();
            return values[(Array.IndexOf(values, value) + 1) % values.Length];
        }
    }
}

namespace Evvavo.Public
{
    /// <summary>Marks where players appear in the scene.</summary>
    public class SpawnPoint : UnityEngine.MonoBehaviour
    {
    }
}
