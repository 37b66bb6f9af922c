/*
 * Frames a set of objects by smoothly moving the camera in front of their combined bounds.
 * SmoothMoveToTarget drops destroyed transforms, measures the bounds through BoundsUtils and
 * starts one of two coroutines, storing it in the caller's ref. Both coroutines aim at the same
 * point from CalculateFocusPosition, with the distance set by the largest bounds dimension. The
 * orthographic one also eases orthographicSize toward a clamped target. Movement runs for
 * FocusTime seconds of Time.time and then stops without snapping to the exact target.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Evvavo.DesktopEditor.Tools
{
    public class FocusOnObjectTool : CameraTool
    {
        [SerializeField]
        private bool ConsiderRendersBounds = true;
        [SerializeField]
        private bool ConsiderCollidersBounds = true;
        [SerializeField]
        private float MinFocusOffset = 0.1f;
        [SerializeField]
        private float OrthoSizeFactor = 1.41f;
        [SerializeField]
        private float FocusTime = 0.45f;

        /// <summary>
        /// With the default FocusTime of 0.45, this gives a SmoothDamp smooth time of 0.09 seconds,
        /// about a fifth of the run.
        /// </summary>
        private const float FocusSmoothDivideMagicNumber = 5;

        public void SmoothMoveToTarget(
            System.Collections.Generic.IEnumerable<Transform> targets, 
            Camera camera, 
            MonoBehaviour coroutineStarter,
            ref Coroutine coroutine)
        {
            // The bool cast uses Unity's object test, so null and destroyed transforms are
            // skipped.
            var transformArray = targets.Where(t => (bool)t).ToArray();
            var bounds = BoundsUtils.GetBounds(transformArray, ConsiderRendersBounds, ConsiderCollidersBounds);
            coroutine = coroutineStarter.StartCoroutine(camera.orthographic
                ? SmoothOrthographicCameraMove(bounds, camera)
                : SmoothCameraMove(bounds, camera));
        }

        private Vector3 CalculateFocusPosition(Bounds bounds, Camera camera, float targetMaxSize)
        {
            var cameraTransform = camera.transform;
            var eulerAngles = cameraTransform.eulerAngles;
            // Clears the roll on the camera itself before the target is computed, which is a
            // lasting change to its rotation.
            eulerAngles.z = 0;
            cameraTransform.eulerAngles = eulerAngles;
            // Example: with size 2, fieldOfView 60 and near 0.3, 2 / Tan(30°) is about 3.46, plus
            // 0.3 + 0.1, so the camera ends about 3.86 back from the center.
            var offset = (targetMaxSize) / Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) + camera.nearClipPlane +
                         MinFocusOffset;
            // The camera keeps its direction and is placed on the line through the bounds center
            // along its forward axis.
            return bounds.center - cameraTransform.forward * offset;
        }

        private IEnumerator SmoothCameraMove(Bounds bounds, Camera camera)
        {
            var cameraTransform = camera.transform;
            // The largest side sets the distance, so a 2 by 1 by 4 box is framed as if it were 4
            // across.
            var max = Mathf.Max(bounds.size.x, bounds.size.y, bounds.size.z);
            var targetPosition = CalculateFocusPosition(bounds, camera, max);
            // The run length is fixed at FocusTime whatever the distance; SmoothDamp sets the pace
            // within it.
            var endFocusTime = Time.time + FocusTime;
            var smoothTime = FocusTime / FocusSmoothDivideMagicNumber;
            // Velocity starts as the full displacement rather than zero, so the camera is already
            // moving toward the target on the first frames.
            var velocity = targetPosition - cameraTransform.position;

            while (Time.time <= endFocusTime)
            {
                cameraTransform.position =
                    Vector3.SmoothDamp(cameraTransform.position, targetPosition, ref velocity, smoothTime);
                yield return null;
            }
        }

        private IEnumerator SmoothOrthographicCameraMove(Bounds bounds, Camera camera)
        {
            var cameraTransform = camera.transform;
            var max = Mathf.Max(bounds.size.x, bounds.size.y, bounds.size.z);
            var targetPosition = CalculateFocusPosition(bounds, camera, max);
            var velocity = targetPosition - cameraTransform.position;
            var orthoVelocity = 0f;
            // Example: near 0.3 and far 1000 with factor 1.41 give limits of 0.423 and 1410. A
            // largest side of 10 then targets a size of 14.1, which lies between them.
            var minOrthoSize = camera.nearClipPlane * OrthoSizeFactor;
            var maxOrthoSize = camera.farClipPlane * OrthoSizeFactor;
            var scaledTargetOrthoSize = Mathf.Clamp(max * OrthoSizeFactor, minOrthoSize, maxOrthoSize);
            var endFocusTime = Time.time + FocusTime;
            var smoothTime = FocusTime / FocusSmoothDivideMagicNumber;

            while (Time.time < endFocusTime)
            {
                cameraTransform.position = Vector3.SmoothDamp(
                    cameraTransform.position,
                    targetPosition,
                    ref velocity,
                    smoothTime
                );

                // Size and position use the same smoothTime, so the zoom and the move settle
                // together.
                camera.orthographicSize = Mathf.SmoothDamp(
                    camera.orthographicSize,
                    scaledTargetOrthoSize,
                    ref orthoVelocity,
                    smoothTime
                );

                yield return null;
            }
        }
    }
}
