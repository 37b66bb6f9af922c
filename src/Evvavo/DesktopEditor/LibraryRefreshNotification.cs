/*
 * Refreshes the library through the serialized EditorLibraryManager, then hides this notification
 * until shown again.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    public class LibraryRefreshNotification : MonoBehaviour
    {
        [SerializeField]
        private EditorLibraryManager _editorLibraryManager;
        
        public void RefreshLibrary()
        {
            _editorLibraryManager.OnLibraryRefresh();
            gameObject.SetActive(false);
        }
    }
}
