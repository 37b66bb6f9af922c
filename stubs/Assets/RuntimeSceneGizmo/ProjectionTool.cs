// Stand-in for RuntimeSceneGizmo: ProjectionTool, the scene gizmo whose axis ends turn the camera to look along that axis and whose centre switches perspective and orthographic projection.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RuntimeSceneGizmo
{
    /// <summary>
    /// Sits on a UI graphic: the world axes' ends are drawn around its centre as the camera sees them, out to 0.4 of
    /// its smaller side. A click picks the centre or an end within 0.15 of that side: the centre first, then the end nearest the viewer.
    /// </summary>
    public class ProjectionTool : MonoBehaviour, IPointerClickHandler
    {
        private static readonly Vector3[] Axes = { Vector3.left, Vector3.right, Vector3.down, Vector3.up, Vector3.back, Vector3.forward };
        private Camera _camera;

        public void StartInit(Camera camera)
        {
            _camera = camera;
        }

        /// <summary>The screen point of a part and its depth towards the viewer (smaller is nearer).</summary>
        private (Vector2 at, float depth) Place(GizmoComponent part, out float pickRadius)
        {
            var corners = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(corners);
            Vector2 center = (corners[0] + corners[2]) / 2f;
            float size = Mathf.Min(corners[2].x - corners[0].x, corners[2].y - corners[0].y);
            pickRadius = 0.15f * size;
            if (part == GizmoComponent.Center) return (center, 0f);
            Vector3 v = Quaternion.Inverse(_camera.transform.rotation) * Axes[(int)part - 1];
            return (center + new Vector2(v.x, v.y) * (0.4f * size), v.z);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!_camera || eventData.button != PointerEventData.InputButton.Left) return;
            var hits = Enumerable.Range(0, 7).Select(i => (GizmoComponent)i)
                .Select(p => (part: p, place: Place(p, out float r), r))
                .Where(h => Vector2.Distance(h.place.at, eventData.position) <= h.r)
                .OrderBy(h => h.part != GizmoComponent.Center).ThenBy(h => h.place.depth).ToList();
            if (hits.Count == 0) return;
            GizmoComponent part = hits[0].part;
            if (part == GizmoComponent.Center)
            {
                _camera.orthographic = !_camera.orthographic;
                return;
            }

            Vector3 forward = -Axes[(int)part - 1];
            _camera.transform.rotation = Quaternion.LookRotation(forward, Mathf.Abs(forward.y) > 0.5f ? Vector3.forward : Vector3.up);
        }

        protected override string DumpText => _camera
            ? "[scene gizmo " + string.Join(" ", Enumerable.Range(1, 6).Select(i => (GizmoComponent)i)
                .Select(p => p + " " + Place(p, out _).at.ToString("F0"))) + "]"
            : null;
    }
}
