/*
 * Fills a LocalizedDropdown with the serialized platform-mode options that the current features
 * allow, and turns a selection into a PlatformModeChanged event carrying that option's mode.
 * Filtering happens once, in Awake, so later feature changes do not alter the list.
 */
using System.Collections.Generic;
using Evvavo.Data;
using UnityEngine;

namespace Evvavo
{
    [RequireComponent(typeof(LocalizedDropdown))]
    public class PlatformModeDropdown : MonoBehaviour
    {
        [SerializeField] private PlatformModeDropdownItem[] _options;
        public UnityEventPlatformMode PlatformModeChanged;
        private LocalizedDropdown _localizedDropdown;

        private void Awake()
        {
            _localizedDropdown = GetComponent<LocalizedDropdown>();
            _localizedDropdown.Dropdown.onValueChanged.AddListener(OnValueChanged);
            AddOptions();
        }


        /// <summary>
        /// The index refers to the filtered Items array, not to _options; entries that are not a
        /// PlatformModeDropdownItem raise nothing.
        /// </summary>
        private void OnValueChanged(int index)
        {
            if (_localizedDropdown.Items[index] is PlatformModeDropdownItem item)
            {
                PlatformModeChanged.Invoke(item.TargetPlatformMode);
            }
        }

        private void AddOptions()
        {
            List<LocalizedDropdownItem> newItems = new List<LocalizedDropdownItem>();
            foreach (PlatformModeDropdownItem option in _options)
            {
                if (IsAvailablePlatformMode(option.TargetPlatformMode))
                {
                    newItems.Add(option);
                }
            }

            _localizedDropdown.Items = newItems.ToArray();
        }

        /// <summary>
        /// The case guards drop VR without the XR feature and NettleDesk without its own feature;
        /// every other mode is kept.
        /// </summary>
        private bool IsAvailablePlatformMode(PlatformMode mode)
        {
            switch (mode)
            {
                case PlatformMode.VR when !FeatureManager.IsAvailable(Feature.XR):
                case PlatformMode.NettleDesk when !FeatureManager.IsAvailable(Feature.NettleDesk):
                    return false;
            }

            return true;
        }

        private void OnDestroy()
        {
            _localizedDropdown.Dropdown.onValueChanged.RemoveListener(OnValueChanged);
        }
    }
}
