/*
 * Settings panel that shows the field of view, smooth camera and stylus emulation controls
 * according to platform mode. It writes their new values to the smooth camera, the desktop player
 * or the NettleDesk settings. OnEnable loads the current values into the controls and chooses
 * which fields are visible. The public methods take the controls' new values.
 */
using DesperateDevs.Utils;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.DesktopEditor;
using Evvavo.DesktopPlayer;
using Evvavo.NettleDeskPlayer;

namespace Evvavo.Desktop
{
    public class SettingsMenu : MonoBehaviour
    {
        #region Values and Parameters

        public SmoothCamera SmoothCamera;
        
        public Slider FieldOfViewSlider;
        public Toggle SmoothCameraToggle;
        public Toggle StylusEmulationToggle;

        public GameObject EmulationControllerField;
        public GameObject SmoothCameraField;
        public GameObject StylusEmulationField;
        public GameObject FieldOfViewField;

        #endregion
        
        #region Unity Events

        private void OnEnable()
        {
            // Without-notify setters keep change handlers from firing and writing the loaded
            // values straight back.
            FieldOfViewSlider.SetValueWithoutNotify(ProjectData.PlatformMode == PlatformMode.VrDesktop ? DesktopPlayerController.Instance.FieldOfView : SmoothCamera.FieldOfView);
            SmoothCameraToggle.SetIsOnWithoutNotify(SmoothCamera.Activated);
            StylusEmulationToggle.SetIsOnWithoutNotify(NettleDeskSettings.StylusSupport);

            FieldOfViewField.SetActive(ProjectData.PlatformMode == PlatformMode.Vr || ProjectData.PlatformMode == PlatformMode.VrDesktop);
            EmulationControllerField.SetActive(ProjectData.PlatformMode == PlatformMode.Vr);
            SmoothCameraField.SetActive(ProjectData.PlatformMode == PlatformMode.Vr);
            StylusEmulationField.SetActive(ProjectData.PlatformMode == PlatformMode.NettleDesk);
        }

        #endregion

        #region Public Methods

        public void OnFieldOfViewValueChanged(float newValue)
        {
            // The field of view control is shown only in Vr and VrDesktop, so the value goes to
            // SmoothCamera or DesktopPlayerController, matching where OnEnable read it.
            if (ProjectData.PlatformMode == PlatformMode.Vr)
            {
                SmoothCamera.FieldOfView = newValue;
                return;
            }
            
            DesktopPlayerController.Instance.FieldOfView = newValue;
        }
        
        public void OnStylusEmulationChanged(bool newValue)
        {
            NettleDeskSettings.StylusSupport = newValue;
        }

        public void OnSmoothCameraValueChanged(bool newValue)
        {
            SmoothCamera.Activated = newValue;
        }

        #endregion
    }
}
