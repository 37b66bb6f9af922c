/*
 * Each frame, shows the starter-edition logo only for a demo license in Desktop mode with the log
 * console hidden, and shifts it right past the left sidebar when the sidebar is visible.
 */
using UnityEngine;

namespace Evvavo
{
    public class StarterEditionDesktopLogoManager : MonoBehaviour
    {
        [SerializeField] 
        private GameObject _starterEditionLogo;
        [SerializeField]
        private RectTransform _leftSidebarCanvasTransform;

        private void Update()
        {
            if (!_starterEditionLogo)
            {
                Debug.Log("Starter edition logo object not found");

                return;
            }
            
            _starterEditionLogo.SetActive(LicenseInfo.IsDemo 
                && ProjectData.PlatformMode == PlatformMode.Desktop 
                && !global::LogConsole.IsShown);

            // A missing sidebar only skips positioning; the logo's visibility has already been
            // updated.
            if (!_leftSidebarCanvasTransform)
            {
                Debug.Log("Left sidebar canvas object not found");

                return;
            }
            
            // An anchored x below zero leaves the logo at the origin; otherwise a sidebar 300 wide
            // puts it at (300, 0, 0).
            if (_leftSidebarCanvasTransform.gameObject.activeInHierarchy
                && _leftSidebarCanvasTransform.anchoredPosition.x >= 0)
            {
                _starterEditionLogo.transform.localPosition =
                    Vector3.right * _leftSidebarCanvasTransform.rect.width;  
            }
            else
            {
                _starterEditionLogo.transform.localPosition = Vector3.zero;
            }
        }
    }
}
