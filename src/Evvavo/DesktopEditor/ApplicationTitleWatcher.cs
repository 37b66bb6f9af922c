/*
 * Rebuilds the window title every frame from a fixed prefix, the scene name read once at start,
 * and an asterisk while project objects are changed, then restores the default name on destroy.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    public class ApplicationTitleWatcher : MonoBehaviour
    {
        private const string DesktopTitle = "Evvavo Desktop Editor";
        
        private string _sceneTemplateName;
        
        private void Start()
        {
            // Needs a WorldDescriptor in the scene, since FindObjectOfType gives null when none
            // exists.
            _sceneTemplateName = FindObjectOfType<WorldDescriptor>().Name;
        }

        private void Update()
        {
            if (ProjectData.ObjectsAreChanged)
            {
                WinAPIBind.SetApplicationWindowName($"{DesktopTitle} {_sceneTemplateName}*");
            }
            else
            {
                WinAPIBind.SetApplicationWindowName($"{DesktopTitle} {_sceneTemplateName}");
            }
        }

        private void OnDestroy()
        {
            WinAPIBind.SetApplicationWindowName(WinAPIBind.DefaultAppName);
        }
    }
}
