/*
 * Spins a loading icon in discrete steps rather than smoothly, using unscaled time so it keeps
 * turning while the game is paused.
 */
using UnityEngine;

public class LoadingOverlayIcon : MonoBehaviour
{
    [SerializeField]
    private RectTransform _rectTransform;

    public float RotationAngle = 30f;

    public float RotationDuration = 1f;

    public bool Clockwise = true;

    private float _rotationProgress = 0f;

    void Awake()
    {
        if (_rectTransform == null)
        {
            _rectTransform = (RectTransform) this.transform;
        }
    }

    void OnEnable()
    {
        _rotationProgress = 0f;
        _rectTransform.localRotation = Quaternion.identity;
    }

    void Update()
    {
        if (RotationDuration > 0f)
        {
            // Progress wraps between 0 and 1 once per RotationDuration seconds; a zero or negative
            // duration freezes it.
            _rotationProgress = Mathf.Repeat(_rotationProgress + (Time.unscaledDeltaTime / RotationDuration), 1f);
        }

        // Rounds the angle up to a multiple of RotationAngle. For example, progress 0.1 gives 36,
        // divided by 30 is 1.2, rounded up to 2, which yields 60 degrees.
        float rotationAngle = (Mathf.Ceil(360f * _rotationProgress / RotationAngle)) * RotationAngle;
        _rectTransform.localEulerAngles = (Clockwise ? -1f : 1f) * rotationAngle * Vector3.forward;
    }
}
