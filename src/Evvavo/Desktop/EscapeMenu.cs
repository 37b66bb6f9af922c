using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.Data;
using Evvavo.Data.ServerData;
using Evvavo.DesktopEditor;
using TMPro;
using ProjectStructureEx = Evvavo.Data.ServerData.ProjectStructureEx;

namespace Evvavo.Desktop
{

    /// <summary>
    /// Viewer/Desktop/Escape Menu
    /// </summary>
    public class EscapeMenu : MonoBehaviour
    {
        #region Values and Parameters

        /// <summary>
        /// Project Description label
        /// </summary>
        public TMP_Text ProjectDescriptionText;

        /// <summary>
        /// VR Mode Button. Hides if feature is not activated.
        /// </summary>
        public AdvancedButton VRButton;

        /// <summary>
        /// NettleDesk Mode Button. Hides if feature is not activated.
        /// </summary>
        public AdvancedButton NettledeskButton;

        /// <summary>
        /// NettleDesk Mode Switcher available in Desktop Player
        /// </summary>
        public AdvancedButton DPFromNettledeskButton;

        /// <summary>
        /// VR Mode Switcher available in Desktop Player
        /// </summary>
        public AdvancedButton DPFromVRButton;

        /// <summary>
        /// AR Mode Switcher available in Desktop Player
        /// </summary>
        public AdvancedButton DPFromARButton;

        /// <summary>
        /// AR Mode Button. Hides if feature is not activated.
        /// </summary>
        public AdvancedButton ARButton;

        /// <summary>
        /// Escape to Desktop Editor button
        /// </summary>
        public AdvancedButton DEButton;

        /// <summary>
        /// Settings menu
        /// </summary>
        public AdvancedButton SettingsButton;

        #endregion

        #region Unity Events

        /// <summary>
        /// Unity OnEnable. Hides buttons if features turned off.
        /// </summary>
        private void OnEnable()
        {
            // Switching counts as enabled unless the active configuration explicitly sets
            // DisablePlatformModeSwitching to true; a missing configuration or a null flag leaves
            // it enabled.
            bool isSwitchingEnabled = ProjectData.ProjectStructure.ProjectConfigurations.GetProjectConfigurationById(ProjectData.ProjectConfigurationId)?.DisablePlatformModeSwitching != true;
            // The AR, VR and NettleDesk entry buttons are offered only from the desktop player or
            // spectator modes.
            bool isPlayerMode = ProjectData.PlatformMode == PlatformMode.VrDesktop || ProjectData.PlatformMode == PlatformMode.Spectator;

            ARButton.gameObject.SetActive(FeatureManager.IsAvailable(Feature.Augmented) && isPlayerMode && isSwitchingEnabled);
            VRButton.gameObject.SetActive(FeatureManager.IsAvailable(Feature.Virtual) && isPlayerMode && isSwitchingEnabled);
            NettledeskButton.gameObject.SetActive(FeatureManager.IsAvailable(Feature.NettleDesk) && isPlayerMode && isSwitchingEnabled);

            // Each "back to desktop player" button appears only while in the mode it leaves, so at
            // most one of the three is visible.
            DPFromNettledeskButton.gameObject.SetActive(ProjectData.PlatformMode == PlatformMode.NettleDesk && isSwitchingEnabled);
            DPFromVRButton.gameObject.SetActive(ProjectData.PlatformMode == PlatformMode.Vr && isSwitchingEnabled);
            DPFromARButton.gameObject.SetActive(ProjectData.PlatformMode == PlatformMode.Augmented && isSwitchingEnabled);

            // The desktop editor button needs both switching enabled and the development game
            // mode.
            DEButton.gameObject.SetActive(isSwitchingEnabled && ProjectData.GameMode == GameMode.Development);
            // Settings are shown only for the modes SettingsMenu has fields for: VR, VR desktop
            // and NettleDesk.
            SettingsButton.gameObject.SetActive(ProjectData.PlatformMode == PlatformMode.Vr || ProjectData.PlatformMode == PlatformMode.VrDesktop || ProjectData.PlatformMode == PlatformMode.NettleDesk);

            // VersionString is used as a format pattern with VersionNumber as its single argument.
            string versionString = string.Format(EvvavoVersionInfoContainer.VersionString, EvvavoVersionInfoContainer.VersionNumber);
            string platformMode;
            switch (ProjectData.PlatformMode)
            {
                case PlatformMode.Vr:
                    platformMode = "MULTIPLAYER_VR".Localize();
                    break;
                case PlatformMode.VrDesktop:
                    platformMode = "MULTIPLAYER_DESKTOP".Localize();
                    break;
                case PlatformMode.NettleDesk:
                    platformMode = "MULTIPLAYER_NETTLEDESK".Localize();
                    break;
                case PlatformMode.Spectator:
                    platformMode = "MULTIPLAYER_SPECTATOR".Localize();
                    break;
                case PlatformMode.Augmented:
                    platformMode = "MULTIPLAYER_AR".Localize();
                    break;
                // The VR editor mode has no localized label and shows a fixed placeholder.
                case PlatformMode.VrEditor:
                    platformMode = "UNDEFINED";
                    break;
                default:
                    // Any mode not listed here throws, so adding a PlatformMode value requires a
                    // new case or opening the menu fails.
                    throw new ArgumentOutOfRangeException();
            }

            // Three lines: project name, localized mode label, version.
            ProjectDescriptionText.text = ProjectData.ProjectStructure.ProjectName + "\n" + "PLATFORM_MODE".Localize() + ": " + platformMode + "\n" + versionString;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Escape to VR Mode
        /// </summary>
        public void SwitchToVR()
        {
            EditorController.Instance.SetVRMode();
        }

        /// <summary>
        /// Escape to AR Mode
        /// </summary>
        public void SwitchToAR()
        {
            EditorController.Instance.SetARMode();
        }

        /// <summary>
        /// Escape to Desktop
        /// </summary>
        public void SwitchToDesktopPlayer()
        {
            EditorController.Instance.SetDesktopPlayerMode();
        }

        /// <summary>
        /// Escape to Desktop Editor
        /// </summary>
        public void SwitchToDesktopEditor()
        {
            EditorController.Instance.SetDesktopEditorMode();
        }
        
        /// <summary>
        /// Escape to NettleDesk
        /// </summary>
        public void SwitchToNettleDesk()
        {
            EditorController.Instance.SetNettleDeskMode();
        }

        /// <summary>
        /// Quit the game
        /// </summary>
        public void Exit()
        {
            Application.Quit();
        }

        #endregion
    }
}
