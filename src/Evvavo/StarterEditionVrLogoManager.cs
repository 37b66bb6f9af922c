/*
 * Fires the BlinkLogo animator trigger every _blinkInterval seconds of scaled time, but only for a
 * demo license in VR mode.
 */
using UnityEngine;

namespace Evvavo
{
    [RequireComponent(typeof(Animator))]
    public class StarterEditionVrLogoManager : MonoBehaviour
    {
        [SerializeField] 
        private float _blinkInterval = 300.0f;

        private Animator _animator;
        private float _timeSinceLastBlink;
        private static readonly int BlinkLogo = Animator.StringToHash("BlinkLogo");

        private void Start()
        {
            _animator = GetComponent<Animator>();
            _timeSinceLastBlink = 0;
        }

        private void Update()
        {
            _timeSinceLastBlink += Time.deltaTime;

            if (_timeSinceLastBlink < _blinkInterval)
            {
                return;
            }

            // The timer resets each interval even when the trigger is not fired, so after
            // switching into VR the first blink can take up to a full interval.
            _timeSinceLastBlink = 0;

            if (LicenseInfo.IsDemo && ProjectData.PlatformMode == PlatformMode.VR)
            {
                _animator.SetTrigger(BlinkLogo);
            }
        }
    }
}
