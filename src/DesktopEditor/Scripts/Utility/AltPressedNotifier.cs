/*
 * Watches the mouse each frame and sends an "offscreen_focus" pipe command once, when the pointer
 * leaves the current camera's view while either Alt key is held.
 */
using UnityEngine;
using Evvavo;
using Evvavo.UI;
using Evvavo.Web;

namespace DesktopEditor.Scripts.Utility
{
    public class AltPressedNotifier : MonoBehaviour
    {
        private Camera _camera => CameraManager.CurrentCamera;

        private bool _outOfScreen = false;

        private void Update()
        {
            if (!_camera) return;
            
            Vector3 mousePos = _camera.ScreenToViewportPoint(Input.mousePosition);
            // Viewport coordinates span 0 to 1 across the camera's view, so any component outside
            // that range means the pointer is off it.
            bool mouseOut = mousePos.x < 0 || mousePos.x > 1 || mousePos.y < 0 || mousePos.y > 1;

            if (mouseOut != _outOfScreen)
            {
                if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                {
                    if (_outOfScreen == false)
                    {
                        var cmd = new Command<string>("offscreen_focus");
                        Core.Evvavo.CommandPipe.Instance.SendPipeCommand(cmd, false);
                    }
                    _outOfScreen = mouseOut;
                }
            }

            // Coming back in clears the flag even without Alt, so a later Alt exit can send the
            // command again.
            if (!mouseOut && _outOfScreen)
            {
                _outOfScreen = false;
            }
        }
    }
}
