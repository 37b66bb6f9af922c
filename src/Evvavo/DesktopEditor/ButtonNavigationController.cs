/*
 * Lets Space, Return or keypad Enter press the selected UI button. The object comes from the event
 * system's selection, or else from the element NavigationController last selected by Tab. Its
 * Button is clicked and then selected again. A button that also carries an InspectorToggleButton
 * is only selected, not clicked.
 */
using Evvavo.DesktopEditor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor
{
    public class ButtonNavigationController : MonoBehaviour
    {
        private void Update()
        {
            if (!(Input.GetKeyDown(KeyCode.Space)
                || Input.GetKeyDown(KeyCode.Return)
                || Input.GetKeyDown(KeyCode.KeypadEnter)))
            {
                return;
            }

            if (!EventSystem.current)
            {
                return;
            }

            GameObject selectedObject = EventSystem.current.currentSelectedGameObject;

            // When nothing is selected, the element last chosen by Tab is used, if it still
            // exists.
            if (!selectedObject)
            {
                if (NavigationController.Instance && NavigationController.Instance.LastSelectable)
                {
                    selectedObject = NavigationController.Instance.LastSelectable.gameObject;
                }
                else
                {
                    return;
                }
            }

            var button = selectedObject.GetComponent<Button>();
            var inspectorToggleButton = selectedObject.GetComponent<InspectorToggleButton>();

            if (!button)
            {
                return;
            }

            if (!inspectorToggleButton)
            {
                button.onClick?.Invoke();
            }

            if (!button)
            {
                return;
            }

            // Selecting after the click gives focus back to the button, including a fallback one
            // that was not selected before.
            button.Select();
        }
    }
}
