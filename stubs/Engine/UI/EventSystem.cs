// Stand-in for Unity UI: UnityEngine.EventSystems (event data, handler interfaces, ExecuteEvents, EventSystem with the UI ray cast, StandaloneInputModule reading Input).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system is dropped; unlike Unity's, this event data has no used flag,
        /// selectedObject or currentInputModule.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        internal GameObject LastPress;
        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<IInitializePotentialDragHandler> initializePotentialDrag = (h, d) => h.OnInitializePotentialDrag((PointerEventData)d);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);
        public static readonly EventFunction<IDropHandler> dropHandler = (h, d) => h.OnDrop((PointerEventData)d);
        public static readonly EventFunction<IScrollHandler> scrollHandler = (h, d) => h.OnScroll((PointerEventData)d);
        public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);

        private static IEnumerable<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
            => go == null || !go.activeInHierarchy ? Enumerable.Empty<T>()
                : go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>();

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target).ToList();
            foreach (T h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Any();

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> Systems = new List<EventSystem>();
        public static EventSystem current
        {
            get => Systems.Count > 0 ? Systems[0] : null;
            set { Systems.Remove(value); Systems.Insert(0, value); }
        }

        /// <summary>What the host's actions point at: while the mouse stays where they put it, the ray cast finds this object (or nothing).</summary>
        internal static GameObject Pointed;
        internal static Vector2? PointedAt;

        public GameObject currentSelectedGameObject { get; private set; }
        public BaseInputModule currentInputModule { get; private set; }
        private bool _selecting;
        public bool isFocused { get; private set; } = true;

        protected override void OnEnable() => Systems.Add(this);
        protected override void OnDisable()
        {
            Systems.Remove(this);
            currentInputModule = null;
        }

        protected virtual void OnApplicationFocus(bool hasFocus) => isFocused = hasFocus;

        /// <summary>
        /// No module gets UpdateModule or activation calls here, whereas Unity ticks every module
        /// each frame and activates the one it switches to.
        /// </summary>
        protected virtual void Update()
        {
            if (current != this) return;
            BaseInputModule module = GetComponents<BaseInputModule>().FirstOrDefault(m => m.isActiveAndEnabled);
            if (module != currentInputModule)
            {
                currentInputModule = module;
                return;
            }
            if (module != null) module.Process();
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested call made while a selection is under way just returns, where Unity logs an
            // error first.
            if (_selecting || selected == currentSelectedGameObject) return;
            _selecting = true;
            ExecuteEvents.Execute(currentSelectedGameObject, pointer, ExecuteEvents.deselectHandler);
            currentSelectedGameObject = selected;
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            _selecting = false;
        }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(StandaloneInputModule.kMouseLeftId);
        public bool IsPointerOverGameObject(int pointerId) => currentInputModule != null && currentInputModule.IsPointerOverGameObject(pointerId);

        /// <summary>The raycast-target graphics of the screen-space canvases under the point, front to back.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (!ReferenceEquals(Pointed, null) && Pointed == null) PointedAt = null;
            if (PointedAt.HasValue && PointedAt.Value == (Vector2)Input.mousePosition)
            {
                if (Pointed != null && Pointed.activeInHierarchy) raycastResults.Add(new RaycastResult { gameObject = Pointed, screenPosition = eventData.position });
                return;
            }
            PointedAt = null;
            // No raycaster components take part: hits come from walking every root's hierarchy, so
            // physics objects and world-space canvases are never hit, unlike with Unity's
            // raycasters.
            var hits = new List<KeyValuePair<Graphic, long>>();
            int index = 0;
            foreach (Transform root in Transform.Roots.ToArray()) Collect(root, null, 0, eventData.position, hits, ref index);
            raycastResults.AddRange(hits.OrderByDescending(h => h.Value).Select(h => new RaycastResult { gameObject = h.Key.gameObject, screenPosition = eventData.position }));
        }

        private static void Collect(Transform t, Canvas canvas, int order, Vector2 point, List<KeyValuePair<Graphic, long>> hits, ref int index)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var c = t.GetComponent<Canvas>();
            if (c != null)
            {
                if (!c.enabled || c.renderMode == RenderMode.WorldSpace) return;
                // Only the outermost canvas's sortingOrder counts, so a nested canvas can't sort
                // itself apart as it can in Unity; within one order, objects visited later come
                // first, such as a child before its parent.
                if (canvas == null) order = c.sortingOrder;
                canvas = c;
            }
            foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                if (g.enabled && !g.blocksRaycasts) return;
            index++;
            var graphic = t.GetComponent<Graphic>();
            if (canvas != null && graphic != null && graphic.isActiveAndEnabled && graphic.raycastTarget && UIScreen.Contains(graphic.rectTransform, point))
                hits.Add(new KeyValuePair<Graphic, long>(graphic, ((long)order << 32) + index));
            foreach (Transform child in t.Children.ToArray()) Collect(child, canvas, order, point, hits, ref index);
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public abstract void Process();
        public virtual void UpdateModule() { }
        public virtual bool IsPointerOverGameObject(int pointerId) => false;
    }

    public class StandaloneInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1, kMouseRightId = -2, kMouseMiddleId = -3;
        /// <summary>
        /// Both are fixed here; Unity takes the drag threshold from EventSystem.pixelDragThreshold.
        /// </summary>
        private const float ClickInterval = 0.3f, DragThreshold = 10f;
        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();
        private readonly List<RaycastResult> _results = new List<RaycastResult>();

        public override bool IsPointerOverGameObject(int pointerId)
            => m_PointerData.TryGetValue(pointerId, out PointerEventData data) && data.pointerEnter != null;

        private PointerEventData Pointer(int id, PointerEventData.InputButton button, Vector2 position)
        {
            if (!m_PointerData.TryGetValue(id, out PointerEventData data))
                m_PointerData[id] = data = new PointerEventData(eventSystem) { button = button, position = position };
            data.delta = position - data.position;
            data.position = position;
            data.scrollDelta = Input.mouseScrollDelta;
            data.pointerCurrentRaycast = _results.FirstOrDefault();
            return data;
        }

        /// <summary>
        /// Mouse only: unlike Unity's module, this sends no touch events, no update-selected event
        /// and no move, submit or cancel events from axes or keys.
        /// </summary>
        public override void Process()
        {
            if (!eventSystem.isFocused) return;
            Vector2 position = Input.mousePosition;
            var left = new PointerEventData(eventSystem) { position = position };
            eventSystem.RaycastAll(left, _results);
            GameObject over = _results.Count > 0 ? _results[0].gameObject : null;
            left = Pointer(kMouseLeftId, PointerEventData.InputButton.Left, position);
            var buttons = new[] { left, Pointer(kMouseRightId, PointerEventData.InputButton.Right, position), Pointer(kMouseMiddleId, PointerEventData.InputButton.Middle, position) };
            for (int i = 0; i < 3; i++)
            {
                PointerEventData data = buttons[i];
                if (Input.GetMouseButtonDown(i)) Press(data, over);
                if (i == 0) HandlePointerExitAndEnter(data, over);
                Drag(data);
                if (Input.GetMouseButtonUp(i)) Release(data, over);
            }
            if (left.scrollDelta.sqrMagnitude > 0f)
                ExecuteEvents.ExecuteHierarchy(ExecuteEvents.GetEventHandler<IScrollHandler>(over), left, ExecuteEvents.scrollHandler);
        }

        private void Press(PointerEventData data, GameObject over)
        {
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = data.position;
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != eventSystem.currentSelectedGameObject) eventSystem.SetSelectedGameObject(null, data);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            float time = Time.unscaledTime;
            data.clickCount = pressed == data.LastPress && time - data.clickTime < ClickInterval ? data.clickCount + 1 : 1;
            data.clickTime = time;
            data.pointerPress = data.LastPress = pressed;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
        }

        private void Release(PointerEventData data, GameObject over)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            else if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            data.pointerDrag = null;
        }

        private void Drag(PointerEventData data)
        {
            if (data.pointerDrag == null || !data.IsPointerMoving()) return;
            if (!data.dragging && (!data.useDragThreshold || (data.pressPosition - data.position).sqrMagnitude >= DragThreshold * DragThreshold))
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (!data.dragging) return;
            if (data.pointerPress != data.pointerDrag)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }

        /// <summary>Sends exit to the objects the pointer left and enter to those it entered, up to their common parent.</summary>
        private static void HandlePointerExitAndEnter(PointerEventData data, GameObject enter)
        {
            if (enter == null || data.pointerEnter == null)
            {
                foreach (GameObject h in data.hovered.ToArray()) ExecuteEvents.Execute(h, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Clear();
                if (enter == null) { data.pointerEnter = null; return; }
            }
            if (data.pointerEnter == enter) return;
            Transform common = null;
            for (Transform t = enter.transform; t != null && common == null; t = t.parent)
                if (data.pointerEnter != null && data.pointerEnter.transform.IsChildOf(t)) common = t;
            for (Transform t = data.pointerEnter != null ? data.pointerEnter.transform : null; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Remove(t.gameObject);
            }
            data.pointerEnter = enter;
            for (Transform t = enter.transform; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
        }
    }
}
