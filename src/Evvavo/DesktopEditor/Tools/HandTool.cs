/*
 * Pans the camera in its own plane from two input axes, scaled by per-axis speeds and by unscaled
 * frame time, so it still moves when timeScale is 0.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor.Tools
{
    public class HandTool : CameraTool
    {
        [SerializeField]
        private float SpeedX = 25;
        [SerializeField]
        private float SpeedY = 25;

        public void Execute(float xAxis, float yAxis, Camera camera)
        {
            if (!camera)
            {
                return;
            }

            var cameraTransform = camera.transform;
            // Moving along negative right means the view follows a drag. For example, xAxis 1,
            // SpeedX 25 and a 0.02 s frame move the camera 0.5 units to its left.
            var velocity = -cameraTransform.right * xAxis * SpeedX * Time.unscaledDeltaTime;
            var verticalVelocity = cameraTransform.up * yAxis * SpeedY * Time.unscaledDeltaTime;
            
            cameraTransform.position += velocity + verticalVelocity;
        }
    }
}
