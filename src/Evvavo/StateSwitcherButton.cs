/*
 * Shows one of three state objects according to pointer hover and press, refreshing after each
 * enter, exit, down and up event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evvavo
{
    public class StateSwitcherButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public GameObject NormalState;
        public GameObject HighlightedState;
        public GameObject ClickedState;

        private bool _pointerDowned;
        private bool _pointerEntered;
        
        /// <summary>
        /// Sets the starting look: Normal on, the other two off.
        /// </summary>
        private void Awake()
        {
            UpdateVisual();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _pointerEntered = true;
            UpdateVisual();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _pointerEntered = false;
            UpdateVisual();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
        }
        
        public void OnPointerDown(PointerEventData eventData)
        {
            _pointerDowned = true;
            UpdateVisual();
        }
        
        public void OnPointerUp(PointerEventData eventData)
        {
            _pointerDowned = false;
            UpdateVisual();
        }
        
        /// <summary>
        /// Normal shows only when the pointer is neither pressing nor hovering. Highlighted and
        /// Clicked are independent, so pressing while hovering shows both, and pressing then
        /// dragging out shows only Clicked.
        /// </summary>
        private void UpdateVisual()
        {
            NormalState.SetActive(!_pointerDowned && !_pointerEntered);
            HighlightedState.SetActive(_pointerEntered);
            ClickedState.SetActive(_pointerDowned);
        }
    }
}
