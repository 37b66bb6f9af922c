/*
 * Slider that reports its value at the start and end of a drag, and can hide its handle to show a
 * mixed-value state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class CustomSlider : Slider, IBeginDragHandler, IEndDragHandler
    {
        public SliderEvent DragStarted;
        public SliderEvent DragEnded;

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!MayDrag(eventData))
            {
                return;
            }

            DragStarted?.Invoke(value);
        }

        /// <summary>
        /// There is no MayDrag check here, so an end can be reported for a drag whose start was
        /// filtered out.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            DragEnded?.Invoke(value);
        }

        private bool MayDrag(PointerEventData eventData)
        {
            return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
        }

        public void ShowMixedValue()
        {
            handleRect.gameObject.SetActive(false);
        }

        public void HideMixedValue()
        {
            handleRect.gameObject.SetActive(true);
        }
    }
}
