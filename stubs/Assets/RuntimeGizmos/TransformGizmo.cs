// Stand-in for RuntimeGizmos: TransformGizmo, the move, rotate and scale handles of the selection, dragged with the mouse in the 3D view; a press off the handles selects the object under the mouse.
using System.Collections.Generic;
using System.Linq;
using Evvavo;
using Evvavo.DesktopEditor;
using UnityEngine;

namespace RuntimeGizmos
{
    /// <summary>
    /// Each axis has a handle at the pivot: a line out to the handle length (move, scale) or a circle of that radius
    /// about the axis (rotate); the length is a quarter of the camera's distance, so handles keep their size on
    /// screen. A left press within 10 pixels of a handle's projection on the screen takes the nearest one: the drag
    /// moves the targets along the axis with the point of the axis nearest the mouse ray, turns them about the axis
    /// through the pivot as the mouse moves along the circle where it was gripped (its radius on screen a radian), or
    /// scales them along their own axis by one for each handle length dragged. Scaling is always along the targets' own axes.
    /// </summary>
    public class TransformGizmo : MonoBehaviour
    {
        private const float PickPixels = 10f;
        private const float HandleLength = 0.25f;

        public TransformType transformType = TransformType.Move;
        public TransformSpace space = TransformSpace.Global;
        public TransformPivot pivot = TransformPivot.Pivot;

        private readonly List<ObjectController> _targets = new List<ObjectController>();
        private readonly bool[] _interactable = { true, true, true };
        private EditorGizmoManager _manager;
        private Vector3 _pivotPoint;
        private int _dragAxis = -1;
        private Vector3 _dragOrigin, _dragDirection;
        private Vector2 _lastMouse, _tangent;
        private float _dragSize, _dragStart, _lastAlong, _radiusPixels;
        private List<Vector3> _startScales;

        private EditorGizmoManager Manager => _manager ? _manager : _manager = FindObjectOfType<EditorGizmoManager>();
        private List<Transform> TargetTransforms => _targets.Where(t => t).Select(t => t.transform).ToList();

        public void SetGizmosInteractable(bool interactable) => SetGizmosInteractable(interactable, interactable);

        /// <summary>The X and Z handles take the first, the Y handle the second.</summary>
        public void SetGizmosInteractable(bool interactable, bool yInteractable)
        {
            _interactable[0] = _interactable[2] = interactable;
            _interactable[1] = yInteractable;
        }

        /// <summary>The objects become the targets in place of the previous ones.</summary>
        public void AddGroupTarget(List<ObjectController> targets)
        {
            _targets.Clear();
            _targets.AddRange(targets.Where(t => t));
            SetPivotPoint();
        }

        public void ClearTargets()
        {
            _targets.Clear();
        }

        public void ChangePivotPoint(TransformPivot transformPivot)
        {
            pivot = transformPivot;
            SetPivotPoint();
        }

        /// <summary>Pivot: the first target's position. Center: the middle of the targets' renderers, else of their positions.</summary>
        public void SetPivotPoint()
        {
            List<Transform> targets = TargetTransforms;
            if (targets.Count == 0) return;
            if (pivot == TransformPivot.Pivot)
            {
                _pivotPoint = targets[0].position;
                return;
            }

            Renderer[] renderers = targets.SelectMany(t => t.GetComponentsInChildren<Renderer>()).ToArray();
            if (renderers.Length == 0)
            {
                _pivotPoint = targets.Aggregate(Vector3.zero, (sum, t) => sum + t.position) / targets.Count;
                return;
            }

            Bounds bounds = renderers[0].bounds;
            foreach (Renderer r in renderers) bounds.Encapsulate(r.bounds);
            _pivotPoint = bounds.center;
        }

        private Vector3 AxisDirection(int axis)
        {
            Vector3 direction = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
            bool local = space == TransformSpace.Local || transformType == TransformType.Scale;
            return local && TargetTransforms.Count > 0 ? TargetTransforms[0].rotation * direction : direction;
        }

        private static float Size(Camera camera, Vector3 point)
            => camera.orthographic ? camera.orthographicSize * 2f * HandleLength : Vector3.Distance(camera.transform.position, point) * HandleLength;

        private void Update()
        {
            Camera camera = Camera.main;
            if (!camera) return;
            if (_dragAxis >= 0)
            {
                if (Input.GetMouseButton(0)) Drag(camera);
                else EndDrag();
                return;
            }

            if (!Input.GetMouseButtonDown(0) || EditorCanvasEventSystem.IsPointerOverUI) return;
            SetPivotPoint();
            int axis = _targets.Any(t => t) ? NearestHandle(camera) : -1;
            if (axis >= 0) BeginDrag(camera, axis);
            else SelectUnderMouse(camera);
        }

        /// <summary>The interactable handle nearest the mouse on the screen, within PickPixels, or -1.</summary>
        private int NearestHandle(Camera camera)
        {
            Vector2 mouse = Input.mousePosition;
            float size = Size(camera, _pivotPoint), best = PickPixels;
            int nearest = -1;
            for (int axis = 0; axis < 3; axis++)
            {
                if (!_interactable[axis]) continue;
                List<Vector3> screen = HandlePoints(axis, size).Select(camera.WorldToScreenPoint).ToList();
                for (int i = 1; i < screen.Count; i++)
                {
                    if (screen[i - 1].z <= 0f || screen[i].z <= 0f) continue;
                    float distance = DistanceToSegment(mouse, screen[i - 1], screen[i]);
                    if (distance > best) continue;
                    best = distance;
                    nearest = axis;
                }
            }

            return nearest;
        }

        /// <summary>The handle as a line from the pivot, or as a circle about the axis in 10 degree steps.</summary>
        private List<Vector3> HandlePoints(int axis, float size)
        {
            Vector3 d = AxisDirection(axis);
            if (transformType != TransformType.Rotate) return new List<Vector3> { _pivotPoint, _pivotPoint + d * size };
            Vector3 u = Vector3.Cross(d, Mathf.Abs(d.y) < 0.9f ? Vector3.up : Vector3.right).normalized, w = Vector3.Cross(d, u);
            return Enumerable.Range(0, 37).Select(k => _pivotPoint + (u * Mathf.Cos(k * 10f * Mathf.Deg2Rad) + w * Mathf.Sin(k * 10f * Mathf.Deg2Rad)) * size).ToList();
        }

        private static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
            return Vector2.Distance(p, a + ab * t);
        }

        /// <summary>Where along the drag axis the point nearest the mouse ray lies; the last value if the axis points at the eye.</summary>
        private float AlongAxis(Camera camera)
        {
            Ray ray = camera.ScreenPointToRay(Input.mousePosition);
            Vector3 w = _dragOrigin - ray.origin;
            float b = Vector3.Dot(_dragDirection, ray.direction), denominator = 1f - b * b;
            if (denominator < 1e-6f) return _lastAlong;
            return (b * Vector3.Dot(ray.direction, w) - Vector3.Dot(_dragDirection, w)) / denominator;
        }

        private void BeginDrag(Camera camera, int axis)
        {
            _dragAxis = axis;
            _dragOrigin = _pivotPoint;
            _dragDirection = AxisDirection(axis).normalized;
            _dragSize = Size(camera, _pivotPoint);
            _dragStart = _lastAlong = AlongAxis(camera);
            _lastMouse = Input.mousePosition;
            if (transformType == TransformType.Rotate)
            {
                Vector2 mouse = _lastMouse;
                Vector3 grip = HandlePoints(axis, _dragSize).OrderBy(p => Vector2.Distance(camera.WorldToScreenPoint(p), mouse)).First();
                Vector3 tangent = Vector3.Cross(_dragDirection, grip - _pivotPoint).normalized;
                _tangent = ((Vector2)camera.WorldToScreenPoint(grip + tangent * _dragSize) - (Vector2)camera.WorldToScreenPoint(grip)).normalized;
                _radiusPixels = Vector2.Distance(camera.WorldToScreenPoint(_pivotPoint + camera.transform.right * _dragSize), camera.WorldToScreenPoint(_pivotPoint));
            }
            _startScales = TargetTransforms.Select(t => t.localScale).ToList();
            Manager.ChangeTransformStart(TargetTransforms);
        }

        private void Drag(Camera camera)
        {
            List<Transform> targets = TargetTransforms;
            switch (transformType)
            {
                case TransformType.Rotate:
                    Vector2 mouse = Input.mousePosition;
                    float angle = Vector2.Dot(mouse - _lastMouse, _tangent) / _radiusPixels * Mathf.Rad2Deg;
                    _lastMouse = mouse;
                    foreach (Transform t in targets) t.RotateAround(_dragOrigin, _dragDirection, angle);
                    break;
                case TransformType.Scale:
                    float factor = 1f + (AlongAxis(camera) - _dragStart) / _dragSize;
                    for (int i = 0; i < targets.Count && i < _startScales.Count; i++)
                    {
                        Vector3 scale = _startScales[i];
                        scale[_dragAxis] *= factor;
                        targets[i].localScale = scale;
                    }

                    break;
                default:
                    float along = AlongAxis(camera);
                    foreach (Transform t in targets) t.position += _dragDirection * (along - _lastAlong);
                    _lastAlong = along;
                    break;
            }
        }

        private void EndDrag()
        {
            _dragAxis = -1;
            Manager.ChangeTransformEnd(TargetTransforms);
            SetPivotPoint();
        }

        /// <summary>The selectable object whose collider the mouse ray hits first is sent to the editor; nothing hit deselects.</summary>
        private void SelectUnderMouse(Camera camera)
        {
            ObjectController hit = Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit info)
                ? info.collider.GetComponentInParent<ObjectController>()
                : null;
            if (hit && hit.SelectableInEditor && hit.ActiveInHierarchy) Manager.SendSelectObjectsToEditor(new List<ObjectController> { hit });
            else Manager.SendDeselectObjectToEditor();
        }

        protected override string DumpText
        {
            get
            {
                if (!enabled) return "[gizmo off]";
                string fixedAxes = string.Concat(Enumerable.Range(0, 3).Where(i => !_interactable[i]).Select(i => " " + "XYZ"[i]));
                int count = _targets.Count(t => t);
                return $"[gizmo {transformType} {space} {pivot}" + (count > 0 ? $", {count} selected" : "") + (fixedAxes.Length > 0 ? ", fixed" + fixedAxes : "") + "]";
            }
        }
    }
}
