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
            if (!root) return;
            RectTransform[] rects = recursive ? root.GetComponentsInChildren<RectTransform>(true) : new[] { root as RectTransform };
            foreach (RectTransform rect in rects.Where(x => x).Reverse())
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            }
        }
    }

    public static partial class Helper
    {
        /// <summary>Hides or shows the editor's canvases.</summary>
        public static void HideUi(bool hide)
        {
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>(true))
            {
                canvas.enabled = !hide;
            }
        }
    }
}
