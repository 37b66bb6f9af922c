/*
 * Keeps every assigned CanvasScaler's reference resolution in step with the screen's DPI and size,
 * so editor UI keeps a similar physical size across display scale settings. Start applies it once,
 * and Update reapplies it whenever DPI, width or height differ from the values last recorded by
 * DPIRescale. The static ScaleFactor is shared with any other code that reads it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DesktopEditor.Scripts.EditorUI
{
    public class CanvasDPIScaler : MonoBehaviour
    {
        /// <summary>
        /// Static and shared across instances; stays at its last value when the current DPI has no
        /// table entry.
        /// </summary>
        public static float ScaleFactor = 1;

        [SerializeField]
        private CanvasScaler[] _scalers;

        /// <summary>
        /// Floors for the reference resolution, so very small windows do not give a tiny reference
        /// size.
        /// </summary>
        private const float MinScreenWidth = 800f;
        private const float MinScreenHeight = 600f;

        #region DPI Constants
        
        // windows scale settings
        private const int DPI100 = 96;
        private const int DPI125 = 120;
        private const int DPI150 = 144;
        private const int DPI175 = 168;
        private const int DPI200 = 192;
        private const int DPI225 = 216;
        
        #endregion

        /// <summary>
        /// Maps each listed Windows DPI step to the divisor applied to screen size.
        /// </summary>
        private static readonly Dictionary<int, float> DPIResolutions = new Dictionary<int, float>
        {
            { DPI100, 1 },
            { DPI125, 1.15f },
            { DPI150, 1.25f },
            { DPI175, 1.4f },
            { DPI200, 1.65f },
            { DPI225, 1.8f },
        };

        private Vector2 _referenceOnMaximizeResolution;
        private Vector2Int _currentScreenSize;
        private bool _windowMinimized;

        private int _currentDPI;
        /// <summary>
        /// Truncated to an int so it can be compared exactly with the table keys.
        /// </summary>
        private int DPI => (int)Screen.dpi;

        private void Start()
        {
            if (_scalers != null)
            {
                DPIRescale(DPI, Screen.width, Screen.height);
            }
        }

        private void Update()
        {
            if (_windowMinimized)
            {
                return;
            }

            // Skips screen sizes of one pixel or less in both directions, so they are not recorded
            // as the current size.
            if (Screen.width <= 1 && Screen.height <= 1)
            {
                return;
            }

            if ((DPI != _currentDPI) || (_currentScreenSize.x != Screen.width) || _currentScreenSize.y != Screen.height)
            {
                DPIRescale(DPI, Screen.width, Screen.height);
            }
        }

        private void DPIRescale(int dpi, float width, float height)
        {
            // Clamping turns a DPI of zero or below into 96, which maps to 1; in-range values that
            // are not table keys, such as 110, leave ScaleFactor unchanged.
            dpi = Mathf.Clamp(dpi, DPI100, DPI225);
            if ((_currentDPI != dpi) && DPIResolutions.ContainsKey(dpi))
            {
                ScaleFactor = DPIResolutions[dpi];
            }

            // At 144 DPI on 1920x1080, ScaleFactor is 1.25, so the reference becomes 1536x864.
            var referenceWidth = Mathf.Max(MinScreenWidth, (width / ScaleFactor));
            var referenceHeight = Mathf.Max(MinScreenHeight, (height / ScaleFactor));
            var referenceResolution = new Vector2(referenceWidth, referenceHeight);

            foreach (var canvasScaler in _scalers)
            {
                canvasScaler.referenceResolution = referenceResolution;
            }

            // Recording these values is what stops Update from rescaling again on every frame.
            _currentDPI = dpi;
            _currentScreenSize.x = Screen.width;
            _currentScreenSize.y = Screen.height;
        }
    }
}
