/*
 * Renders a smoothed copy of the VR headset view. In VR play mode, each LateUpdate eases an
 * anchor, parented like the VR camera, toward the headset's local pose. It then copies the
 * anchor's world pose and clip planes onto this camera. Smoothing and a custom field of view apply
 * only while Activated; otherwise the anchor follows the headset exactly and the field of view is
 * 60. Both settings are saved in PlayerPrefs, the field of view as a 0 to 1 position between
 * MinFovAngle and MaxFovAngle, and are loaded in Awake.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    public class SmoothCamera : MonoBehaviour
    {
        public const float MinFovAngle = 50f;
        public const float MaxFovAngle = 110f;
        
        /// <summary>
        /// Easing rate per second. With 4 and a 1/60 s frame, the anchor covers about 6.7% of the
        /// remaining gap each frame.
        /// </summary>
        [SerializeField] private float Speed = 4f;
        
        private Camera _camera;
        private bool _activated;
        /// <summary>
        /// Remembered even while not activated, so turning smoothing on brings it back.
        /// </summary>
        private float _fieldOfView = 60f;
        private Transform _smoothCameraAnchor;

        public bool Activated
        {
            get => _activated;
            set
            {
                SetActivityWithoutNotify(value);
                PlayerPrefs.SetInt("SmoothCameraEnabled", value ? 1 : 0);
            }
        }

        public float FieldOfView
        {
            get => _fieldOfView;
            set
            {
                SetFieldOfViewWithoutNotify(value);

                // The angle is saved as its position in the range; 80 degrees is stored as 0.5.
                // InverseLerp clamps, so 120 is saved as 1 and reloads as 110.
                PlayerPrefs.SetFloat("SmoothCameraFieldOfViewScale", Mathf.InverseLerp(MinFovAngle, MaxFovAngle, value));
            }
        }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            _camera = GetComponent<Camera>();
            ProjectData.PlatformModeChanged += OnPlatformModeChanged;
            LoadSavedData();
        }

        private void LoadSavedData()
        {
            // A missing key means smoothing is off.
            SetActivityWithoutNotify(PlayerPrefs.HasKey("SmoothCameraEnabled") && 
                                     PlayerPrefs.GetInt("SmoothCameraEnabled") == 1);

            if (PlayerPrefs.HasKey("SmoothCameraFieldOfViewScale"))
            {
                SetFieldOfViewWithoutNotify(Mathf.Lerp(MinFovAngle, MaxFovAngle, PlayerPrefs.GetFloat("SmoothCameraFieldOfViewScale")));
            }
        }

        private void SetFieldOfViewWithoutNotify(float fov)
        {
            // The camera gets the custom angle only while activated, but the value is always
            // remembered.
            _camera.fieldOfView = Activated ? fov : 60f;
            _fieldOfView = fov;
        }
        private void SetActivityWithoutNotify(bool active)
        {
            // Switching on applies the remembered field of view; switching off falls back to 60.
            _camera.fieldOfView = active ? FieldOfView : 60f;
            _activated = active;
        }

        private void LateUpdate()
        {
            if (ProjectData.PlatformMode != PlatformMode.VrPlay || !CameraManager.VrCamera)
            {
                return;
            }

            Transform transform = CameraManager.VrCamera.transform;
            
            // Created on the first VR frame as a sibling of the VR camera, so its local pose is in
            // the same space as the headset's.
            if (!_smoothCameraAnchor)
            {
                _smoothCameraAnchor = new GameObject("SmoothCameraAnchor").transform;
                _smoothCameraAnchor.parent = transform.parent;
                _smoothCameraAnchor.localPosition = transform.localPosition;
                _smoothCameraAnchor.localRotation = transform.localRotation;
            }

            float t = UIFadeInOutController.Instance.Alpha;
            // Doubling the fade alpha and clamping it means 0.25 gives 0.5, and 0.5 or more gives
            // 1. From half opacity on, the anchor snaps to the headset instead of lagging.
            float calcT = Mathf.Clamp01(2f * t);

            Vector3 localPosition = transform.localPosition;
            Quaternion localRotation = transform.localRotation;
            
            Vector3 smoothPosition = Vector3.Lerp(_smoothCameraAnchor.localPosition, localPosition, Speed * Time.unscaledDeltaTime);
            Quaternion smoothRotation = Quaternion.Lerp(_smoothCameraAnchor.localRotation, localRotation, Speed * Time.unscaledDeltaTime);
            _smoothCameraAnchor.localPosition = Activated ? Vector3.Lerp(smoothPosition, localPosition, calcT) : localPosition;
            _smoothCameraAnchor.localRotation = Activated ? Quaternion.Lerp(smoothRotation, localRotation, calcT) : localRotation;

            // base.transform is needed because the local variable named transform hides the
            // component's own transform.
            base.transform.position = _smoothCameraAnchor.position;
            base.transform.rotation = _smoothCameraAnchor.rotation;

            _camera.nearClipPlane = CameraManager.VrCamera.nearClipPlane;
            _camera.farClipPlane = CameraManager.VrCamera.farClipPlane;
        }

        private void OnPlatformModeChanged(PlatformMode newPlatformMode)
        {
            // The camera renders only in VrPlay, although the component stays alive across scene
            // loads.
            _camera.enabled = newPlatformMode == PlatformMode.VrPlay;
        }

        private void OnDestroy()
        {
            ProjectData.PlatformModeChanged -= OnPlatformModeChanged;
        }
    }
}
