/*
 * Zooms the camera from input axes. An orthographic camera changes orthographicSize within limits
 * based on its clip planes, and a perspective camera moves along its forward axis.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor.Tools
{
    public class MagnifierTool : CameraTool
    {
        [SerializeField]
        private float ZoomSpeed = 1f;
        [Space]
        [SerializeField]
        private float OrthoZoomSpeed = 1f;
        [SerializeField]
        private float OrthoSizeFactor = 1f;
        [SerializeField]
        private float OrthoSizeOffset = 0.1f;

        public void Execute(float xAxis, float yAxis, Camera camera)
        {
            if (!camera)
            {
                return;
            }

            // The axis with the larger magnitude wins, and a tie goes to yAxis, so (0.5, -0.5)
            // zooms by -0.5.
            var axis = Mathf.Abs(xAxis) > Mathf.Abs(yAxis) ? xAxis : yAxis;
            var zoomSpeed = camera.orthographic ? OrthoZoomSpeed : ZoomSpeed;
            
            var movementOffset = axis * zoomSpeed * Time.unscaledDeltaTime;
            
            if (camera.orthographic)
            {
                // A positive axis shrinks the size, which zooms in. The result is clamped between
                // nearClipPlane plus OrthoSizeOffset and farClipPlane.
                var newOrthoSize = camera.orthographicSize - movementOffset * OrthoSizeFactor;
                var nearClipScaled = camera.nearClipPlane + OrthoSizeOffset;
                var farClipScaled = camera.farClipPlane;
                camera.orthographicSize = Mathf.Clamp(newOrthoSize, nearClipScaled, farClipScaled);
            }
            else
            {
                var cameraTransform = camera.transform;
                cameraTransform.position += cameraTransform.forward * movementOffset;
            }
        }
    }
}
