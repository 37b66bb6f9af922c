// Stand-in for Unity UI: UnityEngine.UI Selectable, ColorBlock, Button, Toggle, Slider, Scrollbar and ScrollRect, driven by pointer events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor;
        public float fadeDuration;
    }

    /// <summary>
    /// Nothing here tints the target graphic and there is no navigation, unlike Unity, whose
    /// Selectable fades the graphic through the ColorBlock colors by pointer and selection state
    /// and moves the selection on arrow keys.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        [NonSerialized] protected bool isPointerInside, isPointerDown, hasSelection;

        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        /// <summary>Interactable, and so are the canvas groups above it.</summary>
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allows(gameObject, g => g.interactable);

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
        }
        public virtual void OnPointerUp(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) => isPointerInside = true;
        public virtual void OnPointerExit(PointerEventData eventData) => isPointerInside = false;
        public virtual void OnSelect(BaseEventData eventData) => hasSelection = true;
        public virtual void OnDeselect(BaseEventData eventData) => hasSelection = false;

        internal string Disabled => IsInteractable() ? "" : ", disabled";
        internal override string Describe() => IsInteractable() ? null : "[disabled]";
    }

    /// <summary>
    /// Only a left click fires onClick in this stub, unlike Unity's Button, which also fires it on
    /// a Submit event such as the Enter key on the selected button.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        internal override string Describe() => "[button" + Disabled + "]";
    }

    /// <summary>
    /// There is no toggle group and no Submit handling here, unlike Unity, where a ToggleGroup
    /// turns the other toggles off and Submit flips the toggle.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (sendCallback) onValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        internal override string Describe() => (m_IsOn ? "[on" : "[off") + Disabled + "]";
    }

    /// <summary>
    /// The value runs only left to right, with no fill rect and no arrow-key steps, unlike Unity's
    /// Slider, which offers four directions, a fill image and keyboard moves.
    /// </summary>
    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] private float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] private bool m_WholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();
        public RectTransform handleRect;

        public float minValue { get => m_MinValue; set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); } } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } } }
        public bool wholeNumbers { get => m_WholeNumbers; set { if (m_WholeNumbers != value) { m_WholeNumbers = value; Set(m_Value); } } }
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value); }
        public float normalizedValue
        {
            get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
        }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            if (sendCallback) onValueChanged.Invoke(v);
        }

        /// <summary>The handle sits at the value along the slider (left to right).</summary>
        private void UpdateVisuals()
        {
            if (handleRect == null) return;
            float n = normalizedValue;
            handleRect.anchorMin = new Vector2(n, handleRect.anchorMin.y);
            handleRect.anchorMax = new Vector2(n, handleRect.anchorMax.y);
        }

        /// <summary>The rectangle the pointer moves the value across: the handle's parent, else the slider's own.</summary>
        internal RectTransform ClickRect => (handleRect != null ? handleRect.parent : transform) as RectTransform;

        private bool MayDrag(PointerEventData e) => IsActive() && IsInteractable() && e.button == PointerEventData.InputButton.Left;

        private void UpdateDrag(PointerEventData e)
        {
            RectTransform r = ClickRect;
            Rect rect = r.rect;
            if (rect.width <= 0f) return;
            // A press on the handle jumps the value to the pointer here, unlike Unity, which keeps
            // the press's offset within the handle so that the value does not jump.
            normalizedValue = Mathf.Clamp01((UIScreen.ToLocal(r, e.position).x - rect.xMin) / rect.width);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            base.OnPointerDown(eventData);
            UpdateDrag(eventData);
        }
        public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData); }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;

        internal override string Describe() => "[slider " + value.ToString(System.Globalization.CultureInfo.InvariantCulture) + Disabled + "]";
    }

    /// <summary>
    /// Pointer presses and drags do nothing here, and there is no handle, direction or step count,
    /// unlike Unity's Scrollbar, which moves its handle and value under the pointer.
    /// </summary>
    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] private float m_Value, m_Size = 0.2f;
        public ScrollEvent onValueChanged = new ScrollEvent();

        public float value { get => m_Value; set => Set(value, true); }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }

        internal void Set(float input, bool sendCallback)
        {
            input = Mathf.Clamp01(input);
            if (m_Value == input) return;
            m_Value = input;
            if (sendCallback) onValueChanged.Invoke(input);
        }
    }

    /// <summary>
    /// Only the wheel scrolls here, and the content is held inside the view at once, as with
    /// Unity's Clamped movement, unlike Unity's default Elastic movement with inertia and pointer
    /// dragging.
    /// </summary>
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        public float scrollSensitivity = 1f;
        public Scrollbar horizontalScrollbar, verticalScrollbar;
        public float horizontalScrollbarSpacing;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        [NonSerialized] private Vector2 _prevPosition;
        [NonSerialized] private Rect _prevContent, _prevView;
        [NonSerialized] private Scrollbar _hookedH, _hookedV;

        private RectTransform ViewRect => viewport != null ? viewport : (RectTransform)transform;

        /// <summary>The view's rectangle and the content's bounds in the view's space; the bounds are at least as large as the view, grown about the content's pivot.</summary>
        private void Bounds(out Rect view, out Rect bounds)
        {
            view = ViewRect.rect;
            var c = new Vector3[4];
            content.GetWorldCorners(c);
            Vector2 a = ViewRect.InverseTransformPoint(c[0]), b = ViewRect.InverseTransformPoint(c[2]);
            bounds = Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
            for (int i = 0; i < 2; i++)
            {
                float excess = view.size[i] - bounds.size[i];
                if (excess <= 0f) continue;
                float min = bounds.min[i] - excess * content.pivot[i];
                if (i == 0) bounds.xMin = min; else bounds.yMin = min;
                if (i == 0) bounds.width = view.width; else bounds.height = view.height;
            }
        }

        private float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            Bounds(out Rect view, out Rect bounds);
            float hidden = bounds.size[axis] - view.size[axis];
            if (hidden <= 0f) return view.min[axis] > bounds.min[axis] ? 1f : 0f;
            return (view.min[axis] - bounds.min[axis]) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            Bounds(out Rect view, out Rect bounds);
            float hidden = bounds.size[axis] - view.size[axis];
            float shift = view.min[axis] - value * hidden - bounds.min[axis];
            if (Mathf.Abs(shift) <= 0.01f) return;
            Vector2 p = content.anchoredPosition;
            p[axis] += shift;
            content.anchoredPosition = p;
        }


        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || content == null) return;
            Vector2 delta = data.scrollDelta;
            delta.y *= -1f;
            if (vertical && !horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0f; }
            if (horizontal && !vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0f; }
            content.anchoredPosition += delta * scrollSensitivity;
            Bounds(out Rect view, out Rect bounds);
            Vector2 offset = Vector2.zero;
            for (int i = 0; i < 2; i++)
                if (bounds.min[i] > view.min[i]) offset[i] = view.min[i] - bounds.min[i];
                else if (bounds.max[i] < view.max[i]) offset[i] = view.max[i] - bounds.max[i];
            if (offset != Vector2.zero) content.anchoredPosition += offset;
        }

        /// <summary>As the engine does after layout: keeps the scrollbars in step and reports a moved content.</summary>
        protected virtual void LateUpdate()
        {
            if (content == null) return;
            Hook(ref _hookedH, horizontalScrollbar, 0);
            Hook(ref _hookedV, verticalScrollbar, 1);
            Bounds(out Rect view, out Rect bounds);
            if (view == _prevView && bounds == _prevContent && content.anchoredPosition == _prevPosition) return;
            _prevView = view;
            _prevContent = bounds;
            _prevPosition = content.anchoredPosition;
            for (int i = 0; i < 2; i++)
            {
                Scrollbar bar = i == 0 ? horizontalScrollbar : verticalScrollbar;
                if (bar == null) continue;
                bar.size = bounds.size[i] > 0f ? Mathf.Clamp01(view.size[i] / bounds.size[i]) : 1f;
                bar.value = GetNormalized(i);
            }
            onValueChanged.Invoke(new Vector2(GetNormalized(0), GetNormalized(1)));
        }

        private void Hook(ref Scrollbar hooked, Scrollbar bar, int axis)
        {
            if (hooked == bar) return;
            hooked = bar;
            if (bar != null) bar.onValueChanged.AddListener(v => SetNormalized(v, axis));
        }
    }
}
