// Stand-in for Unity UI: UnityEngine.UI layout (ILayoutElement, LayoutElement, LayoutUtility, LayoutRebuilder) as far as the editor calls it.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float preferredWidth { get; }
        float preferredHeight { get; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public bool ignoreLayout { get; set; }
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public static class LayoutUtility
    {
        /// <summary>The largest preferred size that the object's enabled layout elements give on the axis (0 horizontal, 1 vertical).</summary>
        public static float GetPreferredSize(RectTransform rect, int axis)
            => rect.GetComponents<ILayoutElement>().Where(e => !(e is Behaviour b) || b.isActiveAndEnabled)
                .Select(e => axis == 0 ? e.preferredWidth : e.preferredHeight).Where(v => v >= 0f).DefaultIfEmpty(0f).Max();
    }

    /// <summary>No layout controllers (groups, fitters) are called by the editor, so a rebuild has nothing to place.</summary>
    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
