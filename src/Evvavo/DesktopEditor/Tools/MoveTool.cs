/*
 * Flies the camera with WASD plus E and Q and builds speed the longer a direction is held. Execute
 * reads the keys on each call, while InerialMovement feeds zero input so the stored velocity eases
 * toward zero. Both lerp _currentVelocity toward the computed target and translate the camera in
 * its local space. ResetValues clears the held duration and the velocity state.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor.Tools
{
    public class MoveTool : CameraTool
    {
        private const float VelocityDamp = 15;
        private const float VelocityDeltaTimeCompensation = 400;
        private const float VelocityDurationPow = 1.3f;

        [SerializeField]
        private float Speed;
        [SerializeField]
        private float MaxSpeed;
        [SerializeField]
        private float Acceleration;
        [SerializeField]
        private float ShiftMultiplier;

        private float MaxShift => MaxSpeed * 2;
        /// <summary>
        /// Seconds a direction has been held. It is shrunk on turns, reset when input stops, and
        /// drives the acceleration term.
        /// </summary>
        private float _movementDuration;
        private Vector3 _lastInputVelocity;
        private Vector3 _currentVelocity;

        public override void ResetValues()
        {
            _currentVelocity = Vector3.zero;
            _lastInputVelocity = Vector3.zero;
            _movementDuration = 0;
        }

        public void Execute(Camera camera)
        {
            if (!camera)
            {
                return;
            }

            var inputVelocity = CalculateVelocity(true);
            // With VelocityDamp 15 and a 1/60 s frame, the lerp factor is 0.25, so the velocity
            // closes a quarter of the gap each frame.
            _currentVelocity = Vector3.Lerp(_currentVelocity, inputVelocity, VelocityDamp * Time.smoothDeltaTime);
            // Translate defaults to local space, so forward is the camera's view direction.
            camera.transform.Translate(_currentVelocity);
        }

        public void InerialMovement(Camera camera)
        {
            var inputVelocity = CalculateVelocity(false);

            _currentVelocity = Vector3.Lerp(_currentVelocity, inputVelocity, VelocityDamp * Time.smoothDeltaTime);
            camera.transform.Translate(_currentVelocity);
        }

        private Vector3 CalculateVelocity(bool useInput)
        {
            var inputVelocity = useInput ? GetInputVelocity() : Vector3.zero;

            var angle = Vector3.Angle(inputVelocity, _lastInputVelocity);
            _lastInputVelocity = inputVelocity;

            // A turn scales the held time by (180 - angle) / 180: a 90° turn halves it and a full
            // reversal sets it to zero.
            _movementDuration *= (180f - angle) / 180f;

            if (inputVelocity == Vector3.zero)
                _movementDuration = 0;

            var shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            var maxSpeed = shift ? MaxShift : MaxSpeed;
            var speed = Speed * (shift ? ShiftMultiplier : 1);

            // The held time is clamped to [0, maxSpeed]. With MaxSpeed 2, acceleration stops
            // growing after 2 seconds held, or 4 with Shift.
            _movementDuration = Mathf.Clamp(
                _movementDuration + Time.smoothDeltaTime,
                0,
                maxSpeed
            );

            // The magnitude is Speed plus Acceleration times (3 × held time)^1.3. At 1 second
            // held, that is Speed + 4.17 × Acceleration.
            inputVelocity *= speed + Mathf.Pow(3 * _movementDuration, VelocityDurationPow) * Acceleration;
            // Makes the step proportional to frame time; at 60 fps the factor is about 6.67.
            inputVelocity *= Time.smoothDeltaTime * VelocityDeltaTimeCompensation;
            // Each axis is clamped separately, so a diagonal can exceed maxSpeed in total length.
            inputVelocity.x = Mathf.Clamp(inputVelocity.x, -maxSpeed, maxSpeed);
            inputVelocity.y = Mathf.Clamp(inputVelocity.y, -maxSpeed, maxSpeed);
            inputVelocity.z = Mathf.Clamp(inputVelocity.z, -maxSpeed, maxSpeed);

            return inputVelocity;
        }

        private static Vector3 GetInputVelocity()
        {
            var moveVector = Vector3.zero;

            // When both keys of a pair are held, W, D and E win over S, A and Q.
            if (Input.GetKey(KeyCode.W))
            {
                moveVector += Vector3.forward;
            }
            else if (Input.GetKey(KeyCode.S))
            {
                moveVector -= Vector3.forward;
            }

            if (Input.GetKey(KeyCode.D))
            {
                moveVector += Vector3.right;
            }
            else if (Input.GetKey(KeyCode.A))
            {
                moveVector -= Vector3.right;
            }

            if (Input.GetKey(KeyCode.E))
            {
                moveVector += Vector3.up;
            }
            else if (Input.GetKey(KeyCode.Q))
            {
                moveVector -= Vector3.up;
            }

            // Normalizing keeps diagonal input at the same speed as a single direction.
            return moveVector.normalized;
        }
    }
}
