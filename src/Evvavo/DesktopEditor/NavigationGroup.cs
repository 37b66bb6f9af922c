/*
 * Marks a navigation group area; resetting the component fills its name and RectTransform from its
 * own object.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    [RequireComponent(typeof(CanvasGroup))]
    public class NavigationGroup : MonoBehaviour
    {
        public string Name;
        public RectTransform RectTransform;

        private void Reset()
        {
            Name = gameObject.name;
            RectTransform = (RectTransform) transform;
        }
    }
}
