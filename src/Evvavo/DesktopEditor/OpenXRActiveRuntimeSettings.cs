/*
 * Fills a dropdown with the OpenXR runtimes that OpenXRRuntimeSelector reports and lets the user
 * switch the active one. After a switch it shows a notice that VR mode must restart. If the active
 * runtime is not among the available ones, it is shown as an extra first entry, and
 * _dropdownOffset shifts dropdown indices by one onto _runtimes. The notice is hidden as soon as
 * the platform mode starts changing, and the container is hidden when the selector reports it is
 * unavailable.
 */
using System.Linq;
using OpenXR.Extensions;
using TMPro;
using UnityEngine;
using Evvavo.Desktop;

namespace Evvavo.DesktopEditor
{
    public class OpenXRActiveRuntimeSettings : MonoBehaviour
    {
        public TMP_Dropdown ActiveRuntimesDropdown;
        public GameObject ActiveRuntimesDropdownContainer;
        
        /// <summary>
        /// Either 0 or 1: the number of leading dropdown entries that are not in _runtimes.
        /// </summary>
        private int _dropdownOffset = 0;

        private System.Collections.Generic.List<OpenXRRuntimeBase> _runtimes;
        
        
        private void Awake()
        {
            ActiveRuntimesDropdown.onValueChanged.AddListener(OnActiveRuntimeChanged);
            ProjectData.PlatformModeChanging += OnPlatformModeSwitching;
        }

        private void OnPlatformModeSwitching(PlatformMode newPlatformMode)
        {
            MenuNotificationMessage.Instance.HideImmediate();
        }

        private void OnActiveRuntimeChanged(int itemIndex)
        {
            // Picking the extra entry for an unlisted active runtime does nothing, since it has no
            // place in _runtimes.
            if (_dropdownOffset == 1 && itemIndex == 0)
            {
                return;
            }
            
            // With an offset of 1, dropdown index 2 maps to _runtimes[1]. The refresh then
            // rebuilds the list from what the selector now reports as active.
            OpenXRRuntimeSelector.SetActiveRuntime(_runtimes[itemIndex - _dropdownOffset]);
            RefreshDropdown();
            
            MenuNotificationMessage.Instance.Show("MAINMENU_NOTIFICATION_RESTART_VR_MODE".Localize());
        }

        private void OnEnable()
        {
            ActiveRuntimesDropdownContainer.SetActive(OpenXRRuntimeSelector.IsAvailable());

            if (!OpenXRRuntimeSelector.IsAvailable())
            {
                return;
            }
            
            RefreshDropdown();
        }

        private void RefreshDropdown()
        {
            // The runtime list is rebuilt on every refresh, so dropdown indices always match the
            // current _runtimes.
            _runtimes = OpenXRRuntimeSelector.GetAvailableRuntimes().ToList();
           
            ActiveRuntimesDropdown.ClearOptions();
            OpenXRRuntimeBase activeRuntime = OpenXRRuntimeSelector.GetActiveRuntime();
           
            _dropdownOffset = 0;
            
            if (!_runtimes.Contains(activeRuntime))
            {
                ActiveRuntimesDropdown.options.Add(new TMP_Dropdown.OptionData(activeRuntime.Name));
                _dropdownOffset = 1;
                // Selecting index 0 here keeps the extra entry chosen after the remaining options
                // are appended.
                ActiveRuntimesDropdown.SetValueWithoutNotify(0);
            }
           
            ActiveRuntimesDropdown.AddOptions(_runtimes.Select(a => a.Name).ToList());
            
            if (_dropdownOffset == 0)
            {
                // SetValueWithoutNotify does not raise onValueChanged, so a refresh never calls
                // OnActiveRuntimeChanged.
                ActiveRuntimesDropdown.SetValueWithoutNotify(_runtimes.IndexOf(activeRuntime));
            }
        }

        private void OnDestroy()
        {
            ActiveRuntimesDropdown.onValueChanged.RemoveListener(OnActiveRuntimeChanged);
            ProjectData.PlatformModeChanging -= OnPlatformModeSwitching;
        }
    }
}
