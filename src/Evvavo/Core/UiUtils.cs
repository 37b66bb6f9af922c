using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo
{
    /// <summary>Lays UI out again at once, after its content changed.</summary>
    public static class UiUtils
    {
        public static void RebuildLayouts(GameObject root, bool recursive = false) => RebuildLayouts(root ? root.transform : null, recursive);
        public static void RebuildLayouts(CanvasGroup group) => RebuildLayouts(group ? group.transform : null, true);

        /// <summary>Recursive: every RectTransform below too, the deepest first.</summary>
        public static void RebuildLayouts(Transform root, bool recursive = false)
        {
            if (!root)
            {
                return;
            }
            RectTransform[] rects = recursive ? root.GetComponentsInChildren<RectTransform>(true) : new[] { root as RectTransform };
            foreach (RectTransform rect in rects.Where(x => x).Reverse())
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            }
        }
    }

    public static partial class Helper
    {
        private static readonly System.Collections.Generic.List<Canvas> HiddenCanvases = new System.Collections.Generic.List<Canvas>();

        /// <summary>Hides the shown canvases, or shows again those it hid (overlays that hide themselves stay hidden).</summary>
        public static void HideUi(bool hide)
        {
            if (hide)
            {
                HiddenCanvases.AddRange(Object.FindObjectsOfType<Canvas>().Where(c => c.enabled));
            }
            foreach (Canvas canvas in HiddenCanvases.Where(c => c))
            {
                canvas.enabled = !hide;
            }
            if (!hide)
            {
                HiddenCanvases.Clear();
            }
        }
    }
}
