/*
 * Turns an editor camera from two input axes. Execute caches the camera's transform on its first
 * call. It then either orbits the camera around the centre of the selection's combined bounds, or
 * turns it in place when nothing is selected. Turning in place adds the raw axis values to the
 * Euler angles, while orbiting scales them by OrbitingSpeed and frame time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace Evvavo.DesktopEditor.Tools
{
    public class RotateTool : CameraTool
    {
        [FormerlySerializedAs("Speed")]
        [SerializeField]
        private float OrbitingSpeed = 100f;

        [SerializeField]
        private bool ConsiderRendersBounds = true;

        [SerializeField]
        private bool ConsiderCollidersBounds = true;

        private Transform _cameraTransform;
        private Vector3 PivotPoint = Vector3.zero;

        public void Execute(float xAxis, float yAxis, Camera camera, IEnumerable<Transform> selection)
        {
            // Only the first camera passed in is cached; later calls keep moving that same
            // transform even if a different camera is given.
            if (!_cameraTransform)
            {
                _cameraTransform = camera.transform;
            }

            if (selection != null && selection.Any())
            {
                RotateAround(xAxis, yAxis, selection);
            }

            else
            {
                Rotate(xAxis, yAxis);
            }
        }

        private void Rotate(float xAxis, float yAxis)
        {
            Vector3 rotationEulerAngles = _cameraTransform.eulerAngles;

            rotationEulerAngles.x -= yAxis;
            rotationEulerAngles.y += xAxis;

            // Euler x comes back in 0..360, so values of 180 or more are made negative before the
            // clamp: 350 minus 5 gives 345, which becomes -15 and survives the ±90 clamp instead
            // of being forced to 90.
            if (rotationEulerAngles.x >= 180f)
            {
                rotationEulerAngles.x -= 360f;
            }

            rotationEulerAngles.y = Mathf.Repeat(rotationEulerAngles.y, 360f);
            rotationEulerAngles.x = Mathf.Clamp(rotationEulerAngles.x, -90f, 90f);

            _cameraTransform.rotation = Quaternion.Euler(rotationEulerAngles.x, rotationEulerAngles.y, 0);
        }

        private void RotateAround(float xAxis, float yAxis, IEnumerable<Transform> targets)
        {
            if (targets != null && targets.Any())
            {
                Bounds bounds = BoundsUtils.GetBounds(
                    targets,
                    ConsiderRendersBounds,
                    ConsiderCollidersBounds);
                PivotPoint = bounds.center;
            }

            float dt = Time.deltaTime;

            // Degrees per call are axis times OrbitingSpeed times frame time, e.g. 1 × 100 × 0.02
            // = 2. Yaw turns about world up through the pivot; pitch uses the camera's right axis
            // as it stands after that yaw.
            var xPart = xAxis * OrbitingSpeed * dt;
            _cameraTransform.RotateAround(PivotPoint, Vector3.up, xPart);

            var yPart = yAxis * OrbitingSpeed * dt;
            _cameraTransform.RotateAround(PivotPoint, -_cameraTransform.right, yPart);
        }
    }
}
