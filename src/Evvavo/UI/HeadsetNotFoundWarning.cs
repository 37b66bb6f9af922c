/*
 * Hides a warning, then shows it after OpenDelay seconds of real time, which Time.timeScale does
 * not affect; disabling stops the wait, so each enable restarts the full delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Evvavo.UI
{
    public class HeadsetNotFoundWarning : MonoBehaviour
    {
        [SerializeField] private GameObject WarningRoot;
        [SerializeField] private float OpenDelay = 3;
        
        private void OnEnable()
        {
            WarningRoot.SetActive(false);
            
            StartCoroutine(DoShowWinDelay());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private IEnumerator DoShowWinDelay()
        {
            yield return new WaitForSecondsRealtime(OpenDelay);
            
            WarningRoot.SetActive(true);
        }
    }
}
