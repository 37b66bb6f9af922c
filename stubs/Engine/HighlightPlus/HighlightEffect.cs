// Stand-in for the HighlightPlus asset: the highlight effect's settings; nothing is drawn, the dump shows an object's outline while it is highlighted.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HighlightPlus
{
    public enum QualityLevel { Fastest, High, Highest, Medium }
    public enum NormalsOption { Smooth, PreserveOriginal, Reorient }
    public enum Visibility { Normal, AlwaysOnTop, OnlyWhenOccluded }
    public enum SeeThroughMode { WhenHighlighted, AlwaysWhenOccluded, Never }

    public class HighlightEffect : MonoBehaviour
    {
        public bool highlighted;
        public LayerMask camerasLayerMask = -1;
        public QualityLevel outlineQuality = QualityLevel.High;
        public QualityLevel glowQuality = QualityLevel.High;
        public NormalsOption normalsOption;
        public Color outlineColor = Color.black;
        public float outlineWidth = 0.45f;
        public Visibility outlineVisibility;
        public float overlay;
        public Color overlayColor = Color.yellow;
        public float glow;
        public float glowWidth = 0.4f;
        public bool cullBackFaces = true;
        public SeeThroughMode seeThrough;
        public float hitFxInitialIntensity;
        public float hitFxFadeOutDuration = 0.25f;
        public bool GPUInstancing = true;
        public bool combineMeshes;
        private Renderer[] _ignored = new Renderer[0];

        /// <summary>Renderers left out of the effect.</summary>
        public void SetIgnoredRenderers(IEnumerable<Renderer> renderers) => _ignored = renderers?.ToArray() ?? new Renderer[0];

        internal override string Describe()
        {
            if (!isActiveAndEnabled || !highlighted) return null;
            string text = "[outline #" + ColorUtility.ToHtmlStringRGB(outlineColor);
            if (overlay > 0) text += " fill #" + ColorUtility.ToHtmlStringRGB(overlayColor);
            if (_ignored.Length > 0) text += $" {_ignored.Length} ignored";
            return text + "]";
        }
    }
}
