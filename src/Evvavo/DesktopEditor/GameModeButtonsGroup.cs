/*
 * Shows or hides the VR, AR and NettleDesk play-mode buttons according to FeatureManager
 * availability. It checks once in Awake and again whenever any feature's active state changes. It
 * unsubscribes when destroyed.
 */
using UnityEngine;
using Evvavo.Data;

namespace Evvavo.DesktopEditor
{
    public class GameModeButtonsGroup : MonoBehaviour
    {
        public GameObject VRButton;
        public GameObject ARButton;
        public GameObject NettleDeskButton;

        private void Awake()
        {
            RefreshState();
            FeatureManager.FeatureActiveChanged += OnFeatureActiveChanged;
        }

        private void OnFeatureActiveChanged(Feature feature, bool isActive)
        {
            // Any feature change re-checks all three buttons; the arguments are not used.
            RefreshState();
        }

        private void RefreshState()
        {
            VRButton.SetActive(FeatureManager.IsAvailable(Feature.VrPlayMode));
            NettleDeskButton.SetActive(FeatureManager.IsAvailable(Feature.PlayMode));
            ARButton.SetActive(FeatureManager.IsAvailable(Feature.ARMode));
        }

        private void OnDestroy()
        {
            FeatureManager.FeatureActiveChanged -= OnFeatureActiveChanged;
        }
    }
}
