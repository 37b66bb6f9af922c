/*
 * Tints any number of UI graphics together as the pointer moves, each graphic using its own
 * ColorBlock, and raises a UnityEvent on click. Enter and exit set a highlight flag and fade to
 * the highlighted or normal color. Down fades to the pressed color. Up fades back to highlighted
 * if the pointer is still over the button, and to normal otherwise. Enabling snaps every graphic
 * to its normal color at once.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Evvavo.Desktop
{
    public class AdvancedButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerExitHandler, IPointerEnterHandler, IPointerClickHandler
    {
        #region Values and Parameters

        /// <summary>
        /// Set true by pointer enter and false by exit, so pointer up knows whether the pointer is
        /// still over the button.
        /// </summary>
        private bool _isHighlighted;
        public GraphicTintContainer[] Containers;
        public UnityEvent Clicked;

        #endregion

        #region Unity Events

        private void OnEnable()
        {
            foreach (var container in Containers)
            {
                var graphic = container.TargetGraphic;
                var colors = container.ColorBlock;

                // Zero duration makes the reset instant, so a button that is re-enabled mid-fade
                // or left pressed starts from its normal color; the two true arguments ignore time
                // scale and also fade alpha.
                graphic.CrossFadeColor(colors.normalColor, 0f, true, true);
            }
        }

        #endregion
        
        #region Event Handlers
        
        public void OnPointerUp(PointerEventData eventData)
        {
            foreach (var container in Containers)
            {
                var graphic = container.TargetGraphic;
                var colors = container.ColorBlock;

                // Example: press, drag off the button (exit clears the flag and fades to normal),
                // then release: the graphic ends on normal rather than highlighted.
                graphic.CrossFadeColor(!_isHighlighted ? colors.normalColor : colors.highlightedColor, colors.fadeDuration, true, true);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            foreach (var container in Containers)
            {
                var graphic = container.TargetGraphic;
                var colors = container.ColorBlock;

                graphic.CrossFadeColor(colors.pressedColor, colors.fadeDuration, true, true);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isHighlighted = false;

            foreach (var container in Containers)
            {
                var graphic = container.TargetGraphic;
                var colors = container.ColorBlock;

                graphic.CrossFadeColor(colors.normalColor, colors.fadeDuration, true, true);
            }
        } 
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            _isHighlighted = true;

            foreach (var container in Containers)
            {
                var graphic = container.TargetGraphic;
                var colors = container.ColorBlock;

                graphic.CrossFadeColor(colors.highlightedColor, colors.fadeDuration, true, true);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Null-conditional, so a button with no event assigned does nothing when clicked.
            Clicked?.Invoke();
        }
        
        #endregion
    }
}
