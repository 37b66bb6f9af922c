/*
 * Spins the object each frame about its local Axis at Speed degrees per second.
 */
using UnityEngine;

namespace Evvavo
{
    public class RotationController : MonoBehaviour
    {
        public Vector3 Axis;
        public float Speed;

        private void Update()
        {
            transform.rotation *= Quaternion.AngleAxis(Speed * Time.deltaTime, Axis);
        }
    }
}
