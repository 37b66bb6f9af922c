// Stand-in for the Unity engine: Canvas (a screen-space root sized to the screen), CanvasGroup and UnityEngine.UI.CanvasScaler.
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    /// <summary>A screen-space root canvas keeps its RectTransform on the screen: world units are screen pixels.</summary>
    [DefaultExecutionOrder(-1000), RequireComponent(typeof(RectTransform))]
    public class Canvas : MonoBehaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
        private bool IsRoot => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        private void Awake() => Fit();
        private void Update() => Fit();

        internal void Fit()
        {
            // A ScreenSpaceCamera canvas is fitted like an overlay, in screen pixels, whereas
            // Unity places it in front of worldCamera.
            if (!IsRoot || renderMode == RenderMode.WorldSpace || !(transform is RectTransform rt)) return;
            var scaler = GetComponent<CanvasScaler>();
            float scale = scaler != null && scaler.enabled ? scaler.Scale() : scaleFactor;
            scaleFactor = scale;
            var size = new Vector2(Screen.width / scale, Screen.height / scale);
            if (rt.sizeDelta == size && rt.anchorMin == Vector2.zero && rt.anchorMax == Vector2.zero && rt.localScale.x == scale
                && rt.localPosition == new Vector3(Screen.width / 2f, Screen.height / 2f)) return;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = size;
            rt.localScale = new Vector3(scale, scale, scale);
            rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
            rt.localRotation = Quaternion.identity;
        }

        internal override string Describe() => enabled ? null : "[hidden]";
    }

    /// <summary>Screen geometry of the UI: a screen-space canvas's world units are screen pixels (origin bottom left).</summary>
    internal static class UIScreen
    {
        internal static Rect Of(RectTransform rt)
        {
            var c = new Vector3[4];
            rt.GetWorldCorners(c);
            return Rect.MinMaxRect(Mathf.Min(c[0].x, c[2].x), Mathf.Min(c[0].y, c[2].y), Mathf.Max(c[0].x, c[2].x), Mathf.Max(c[0].y, c[2].y));
        }
        internal static bool Contains(RectTransform rt, Vector2 point) => Of(rt).Contains(point);
        internal static Vector2 ToLocal(RectTransform rt, Vector2 point) => rt.InverseTransformPoint(point);
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;

        internal override string Describe() => enabled && alpha <= 0f ? "[hidden]" : null;

        /// <summary>Whether the enabled groups on and above the object allow it (interactable or blocksRaycasts).</summary>
        internal static bool Allows(GameObject go, System.Func<CanvasGroup, bool> allows)
            => go.GetComponentsInParent<CanvasGroup>(true).All(g => !g.enabled || allows(g));
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);

        /// <summary>
        /// ConstantPixelSize always gives 1 and the screen height is never used, whereas Unity
        /// applies the scaler's own scale factor and can match height.
        /// </summary>
        internal float Scale()
        {
            if (uiScaleMode == ScaleMode.ConstantPixelSize) return 1f;
            return Screen.width / referenceResolution.x;
        }
    }
}
