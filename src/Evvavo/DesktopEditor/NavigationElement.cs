using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor
{
    /// <summary>A control that Tab reaches within its group, in Priority order; registered while enabled.</summary>
    public class NavigationElement : MonoBehaviour
    {
        public NavigationGroup NavigationGroup;
        public int Priority;
        public Selectable Selectable;

        private void Awake()
        {
            if (!Selectable)
            {
                Selectable = GetComponent<Selectable>();
            }
        }

        private void OnEnable() => Controller?.RegisterNavigationElement(this);

        private void OnDisable() => Controller?.UnregisterNavigationElement(this);

        /// <summary>The controller, also before its Awake has run.</summary>
        private static NavigationController Controller => NavigationController.Instance ? NavigationController.Instance : FindObjectOfType<NavigationController>();
    }
}
