/*
 * Lets the user resize a side panel by dragging its edge, and highlights the edge images and
 * requests a horizontal-resize cursor while the edge is hovered or dragged. A drag records the
 * mouse position and panel size at its start. Each drag event then changes the width by the
 * horizontal mouse movement since that start, clamped between the minimum and maximum width.
 * Static events announce the start and end of a resize to any listener. _isDrag keeps the
 * pointer-exit handler from resetting colours and cursor mid-drag, and _isClosed blocks the resize
 * steps.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class SidePanelView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private RectTransform _panelRect;
        [SerializeField] private SpriteAlignment _alignment = default;
        [SerializeField] private float _minWidth = default;
        [SerializeField] private float _maxWidth = default;
        [SerializeField] private Image[] _images = default;
        [SerializeField] private GameObject _toggleButton = default;
        [SerializeField] private Color _normalColor = default;
        [SerializeField] private Color _hoverColor = default;

        private bool _isDrag = false;
        private bool _isClosed = default;

        private Vector3 _closePosition;
        private Vector2 _dragSize;
        private Vector3 _dragStartPosition;

        public static event Action SidePanelResizingStart;
        public static event Action SidePanelResizingEnd;

        private void Awake()
        {
            _toggleButton.SetActive(false);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_isClosed) return;

            SidePanelResizingStart?.Invoke();

            // Both values are kept for the whole drag, because each OnDrag computes the width from
            // these starting values rather than from the previous event.
            _dragStartPosition = Input.mousePosition;
            _dragSize = _panelRect.sizeDelta;
            foreach (var image in _images)
            {
                image.color = _hoverColor;
            }

            _isDrag = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_isClosed)
            {
                // Working from the start values means the edge follows the total mouse movement,
                // so after hitting a clamp it resumes as soon as the mouse comes back.
                Vector2 sizeDelta = _dragSize;
                Vector3 delta = Input.mousePosition - _dragStartPosition;

                // With LeftCenter the panel grows as the mouse moves right, and with RightCenter
                // it grows as the mouse moves left. For example, a right-aligned panel 300 wide
                // dragged 50 pixels left becomes 350. Other alignments keep the start width, apart
                // from clamping.
                switch (_alignment)
                {
                    case SpriteAlignment.LeftCenter:
                        sizeDelta.x += delta.x;
                        break;
                    case SpriteAlignment.RightCenter:
                        sizeDelta.x -= delta.x;
                        break;
                }

                sizeDelta.x = Mathf.Clamp(sizeDelta.x, _minWidth, _maxWidth);
                _panelRect.sizeDelta = sizeDelta;
            }
            
            CursorChanger.AddCursorOverriding(CursorChanger.Instance.HorizontalResize, false);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!_isClosed)
            {
                foreach (Image image in _images)
                {
                    image.color = _normalColor;
                }

                _isDrag = false;

                SidePanelResizingEnd?.Invoke();
            }
            
            CursorChanger.RemoveCursorOverriding(CursorChanger.Instance.HorizontalResize);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!_isDrag)
            {
                foreach (Image image in _images)
                {
                    image.color = _hoverColor;
                }
            }

            // Over an object named CameraProjectionTool the method returns before requesting the
            // resize cursor, though the hover colour has already been applied.
            foreach (GameObject target in eventData.hovered)
            {
                if (target.name == "CameraProjectionTool")
                {
                    return;
                }
            }
            
            if (!_isClosed)
            {
                CursorChanger.AddCursorOverriding(CursorChanger.Instance.HorizontalResize, false);                
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!_isDrag)
            {
                foreach (Image image in _images)
                {
                    image.color = _normalColor;
                }

                // During a drag, leaving the edge keeps the colours and cursor. OnEndDrag resets
                // them instead.
                CursorChanger.RemoveCursorOverriding(CursorChanger.Instance.HorizontalResize);
            }
        }
    }
}
