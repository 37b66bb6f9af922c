// Stand-in for the Unity engine: Transform and RectTransform, the hierarchy and its geometry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World, Self }

    public partial class Transform : Component, IEnumerable
    {
        internal static readonly List<Transform> Roots = new List<Transform>();
        [NonSerialized] internal readonly List<Transform> Children = new List<Transform>();
        [NonSerialized] private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public virtual Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        public Matrix4x4 localToWorldMatrix
            => _parent == null ? Matrix4x4.TRS(localPosition, _localRotation, _localScale) : _parent.localToWorldMatrix * Matrix4x4.TRS(localPosition, _localRotation, _localScale);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        /// <summary>
        /// The per-axis product of local scales, ignoring rotation. This matches Unity except where
        /// a child is rotated under a non-uniformly scaled parent, where Unity's value, taken from
        /// the world matrix, reflects the skew.
        /// </summary>
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo)
            => position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => Children.Count;
        public Transform GetChild(int index) => Children[index];
        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            List<Transform> s = Siblings;
            s.Remove(this);
            s.Insert(Mathf.Clamp(index, 0, s.Count), this);
            SiblingsChanged();
        }
        public void SetAsLastSibling() => SetSiblingIndex(Siblings.Count);
        private List<Transform> Siblings => _parent == null ? Roots : _parent.Children;
        private void SiblingsChanged() { if (_parent != null) _parent.gameObject.SendMessage("OnTransformChildrenChanged"); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }
        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.Children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Siblings.Remove(this);
            _parent = p;
            Siblings.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                if (p != null) { Vector3 ps = p.lossyScale; localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z)); }
                else localScale = scale;
            }
            gameObject.UpdateActivation();
            foreach (Transform t in SelfAndDescendants().ToArray()) t.gameObject.SendMessage("OnTransformParentChanged");
            if (p != null) p.gameObject.SendMessage("OnTransformChildrenChanged");
        }
        private static float Div(float a, float b) => b == 0f ? a : a / b;

        internal void SetParentSilently(Transform p)
        {
            Siblings.Remove(this);
            _parent = p;
            Siblings.Add(this);
        }

        internal void Detach()
        {
            Siblings.Remove(this);
            _parent = null;
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform c in Children.ToArray())
                foreach (Transform d in c.SelfAndDescendants()) yield return d;
        }

        internal string GetPath() => _parent == null ? "/" + name : _parent.GetPath() + "/" + name;

        internal Transform Init()
        {
            Roots.Add(this);
            return this;
        }

        internal void ReplaceWithRect()
        {
            var rect = new RectTransform();
            rect.Attach(gameObject);
            rect._parent = _parent;
            rect.localPosition = localPosition; rect._localRotation = _localRotation; rect._localScale = _localScale;
            List<Transform> s = Siblings;
            s[s.IndexOf(this)] = rect;
            foreach (Transform c in Children) { c._parent = rect; rect.Children.Add(c); }
            gameObject.Components[0] = rect;
            Destroyed = true;
        }
    }

    public partial class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }

        private Vector2 ParentSize => parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
        private Vector2 _anchoredPosition;

        /// <summary>Where the parent's rectangle puts the anchor, from the parent's pivot: the pivot sits anchoredPosition away from it.</summary>
        private Vector2 AnchorReference => Vector2.Scale(_anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot) - PivotOf(parent), ParentSize);

        /// <summary>Kept as the anchored position, so that the object follows its anchors when the parent is resized.</summary>
        public override Vector3 localPosition
        {
            get { Vector2 p = AnchorReference + _anchoredPosition; return new Vector3(p.x, p.y, base.localPosition.z); }
            set { _anchoredPosition = (Vector2)value - AnchorReference; base.localPosition = new Vector3(0f, 0f, value.z); }
        }

        public Vector2 anchoredPosition
        {
            get => _anchoredPosition;
            set => _anchoredPosition = value;
        }
        private static Vector2 PivotOf(Transform t) => t is RectTransform r ? r.pivot : new Vector2(0.5f, 0.5f);

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(_anchorMax - _anchorMin, ParentSize) + _sizeDelta;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, _pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 sd = _sizeDelta;
            int i = (int)axis;
            sd[i] = size - ParentSize[i] * (_anchorMax[i] - _anchorMin[i]);
            sizeDelta = sd;
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }
}
