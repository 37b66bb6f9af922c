/*
 * Forwards a pointer click to the bound ResourcePropertyField. Depending on resourceButtonMode, it
 * either opens the field's selection window or deletes its value; any other mode does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evvavo.DesktopEditor.UI
{
    public class ResourceSelectionButton : MonoBehaviour, IPointerClickHandler
    {
        public ResourcePropertyField BoundProperty;
        public ResourceButtonMode resourceButtonMode;
        public void OnPointerClick(PointerEventData eventData)
        {
            switch (resourceButtonMode)
            {
                case ResourceButtonMode.Select:
                    BoundProperty.ShowSelectionWindow();
                    break;
                    case ResourceButtonMode.Delete:
                    BoundProperty.DeleteValue();
                    break;
            }
        }
    }
}
