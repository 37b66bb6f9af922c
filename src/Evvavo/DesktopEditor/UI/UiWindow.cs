/*
 * Minimal window base. Showing and hiding toggle the GameObject's active state, initialising hides
 * it, and SetOnTop moves it to the end of its parent's children so it draws last. Update runs only
 * on active windows, so Escape hides every window that is open.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor.UI
{
    public class UiWindow : MonoBehaviour {

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                HideWindow();
            }
        }

        protected virtual void InitWindow()
        {
            HideWindow();
        }

        protected virtual void ShowWindow()
        {
            gameObject.SetActive(true);
        }

        public virtual void HideWindow()
        {
            gameObject.SetActive(false);
        }

        public void SetOnTop()
        {
            gameObject.transform.SetAsLastSibling();
        }
    }
}
