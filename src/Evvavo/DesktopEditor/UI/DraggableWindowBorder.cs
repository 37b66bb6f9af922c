/*
 * Lets a border element move its parent window. Each drag event shifts the window by the pointer
 * delta and keeps its anchor point on screen, and pressing the border raises the window above its
 * siblings.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evvavo.DesktopEditor.UI
{
    public class DraggableWindowBorder : MonoBehaviour, IDragHandler, IPointerDownHandler
    {
        private BaseWindow _window;

        private void Start()
        {
            _window = GetComponentInParent<BaseWindow>();
        }

        public void OnDrag(PointerEventData eventData)
        {
            _window.transform.position += new Vector3(eventData.delta.x, eventData.delta.y, 0);
            // Only the centre is clamped here, so a window can be dragged partly off screen until
            // BaseWindow clamps its borders on the next show.
            WindowUtils.ConstraintWindowCenterOnScreen(_window.RectTransform);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _window.SetOnTop();
        }
    }
}
