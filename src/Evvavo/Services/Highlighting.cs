using System.Collections.Generic;
using HighlightPlus;
using UnityEngine;

namespace Evvavo
{
    /// <summary>A highlight's look: outline, fill and their settings.</summary>
    public interface IHighlightConfig { }

    /// <summary>The effect component that draws a highlight.</summary>
    public interface IHighlightComponent { }

    /// <summary>
    /// Puts highlighters on objects and holds the looks of each highlight role. The platform sets one
    /// adapter at start (Init); objects get their highlighter from it when they are spawned.
    /// </summary>
    public class HighlightAdapter
    {
        public static HighlightAdapter Instance { get; private set; }
        public DefaultHighlightConfigs Configs { get; }

        public HighlightAdapter(DefaultHighlightConfigs configs) => Configs = configs;

        public static void Init(HighlightAdapter adapter)
        {
            if (Instance == null)
            {
                ProjectData.ObjectSpawned += OnObjectSpawned;
            }
            Instance = adapter;
        }

        /// <summary>A spawned object gets a highlighter unless it has one.</summary>
        private static void OnObjectSpawned(ObjectSpawnedEventArgs args)
        {
            GameObject spawned = args?.ObjectController ? args.ObjectController.gameObject : null;
            if (spawned && !spawned.GetComponent<Highlighter>())
            {
                Instance?.AddHighlighter(spawned);
            }
        }

        public virtual Highlighter AddHighlighter(GameObject gameObject) => null;
    }

    /// <summary>An object's highlight: on or off, with a look.</summary>
    public abstract class Highlighter : MonoBehaviour
    {
        public abstract bool IsEnabled { get; set; }
        public abstract IHighlightConfig Config { get; set; }
        /// <summary>Whether the object is selected, so that a highlight over it knows what to go back to.</summary>
        public bool IsSelected { get; set; }

        public abstract void SetConfig(IHighlightConfig config, IHighlightComponent newEffect = null, bool needsRefresh = true);
        public abstract void SetIgnoredRenderers(IEnumerable<Renderer> renderers);
    }

    /// <summary>The look of each highlight role.</summary>
    public abstract class DefaultHighlightConfigs
    {
        public abstract IHighlightConfig EditorSelected { get; }
        public abstract IHighlightConfig EditorHovered { get; }
        public abstract IHighlightConfig CollisionHighlight { get; }
        public abstract IHighlightConfig JointHighlight { get; }
        public abstract IHighlightConfig TouchHighlight { get; }
        public abstract IHighlightConfig UseHighlight { get; }
        public abstract IHighlightConfig ControllerTooltip { get; }
        public abstract IHighlightConfig MeshPreview { get; }
    }

    /// <summary>A look for the HighlightPlus effect.</summary>
    public class HighlightPlusConfig : IHighlightConfig
    {
        public Color OutlineColor = Color.white;
        public Color OverlayColor = Color.clear;
        public QualityLevel OutlineQualityLevel = QualityLevel.High;
        public QualityLevel GlowQualityLevel = QualityLevel.High;
        public float OutlineWidth = 0.45f;
        public float GlowWidth = 0.4f;
        public Visibility OutlineVisibility = Visibility.AlwaysOnTop;
        public SeeThroughMode SeeThroughEffectMode = SeeThroughMode.Never;
    }

    /// <summary>Marks an object whose highlight is an outline only, without a fill.</summary>
    public class NonOverlayHighlighter : MonoBehaviour { }

    /// <summary>Marks an object whose meshes are highlighted as one.</summary>
    public class HighlightCombineMeshes : MonoBehaviour { }
}
