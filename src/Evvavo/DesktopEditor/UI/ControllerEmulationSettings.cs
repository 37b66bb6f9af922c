/*
 * Fills a dropdown with the emulated headset names that the rig offers and sends the user's choice
 * back to the rig. On enable, a coroutine waits for the input adapter's rig and its GameObject,
 * then reads the rig controller. It rebuilds the options with a localized disabled entry first,
 * followed by the names in alphabetical order. Picking index 0 clears emulation, and any other
 * index passes that option's text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Evvavo.PlatformAdapter;
using Evvavo.XR;

namespace Evvavo.DesktopEditor.UI
{
    public class ControllerEmulationSettings : MonoBehaviour
    {
        public TMP_Dropdown HeadsetNamesDropdown;
        [SerializeField] private SelectionCircleAnimations _selectionAnimations;
        private EvvavoXRRigController _rigController;

        private void OnEnable()
        {
            HeadsetNamesDropdown.onValueChanged.AddListener(OnHeadsetNameChanged);
            StartCoroutine(ProcessDropdownOptions());
        }

        private IEnumerator ProcessDropdownOptions()
        {
            // The null-conditional chain keeps waiting until every link up to the rig exists; the
            // second wait then uses Unity's object check for a live GameObject.
            yield return new WaitWhile(() => InputAdapter.Instance?.PlayerController?.Nodes?.Rig == null);
            yield return new WaitWhile(() => !InputAdapter.Instance.PlayerController.Nodes.Rig.GameObject);
            _rigController = InputAdapter.Instance.PlayerController.Nodes.Rig.GameObject.GetComponent<EvvavoXRRigController>();

            if (!_rigController)
            {
                yield break;
            }

            HeadsetNamesDropdown.options.Clear();

            var options = new List<string>();
            options.Add("DISABLED".Localize());
            options.AddRange(_rigController.ControllerModels.GetAvailableHeadsetNames().ToList().OrderBy(x => x));

            var selectedOptionIndex = 0;

            for (int index = 0; index < options.Count; index++)
            {
                var optionName = options[index];
                HeadsetNamesDropdown.options.Add(new TMP_Dropdown.OptionData(optionName));

                // The row matching the current emulated name is selected; a null or empty name
                // leaves the disabled entry at 0.
                if (optionName == _rigController.EmulatedHeadsetName)
                {
                    selectedOptionIndex = index;
                }
            }

            if (string.IsNullOrEmpty(_rigController.EmulatedHeadsetName))
            {
                selectedOptionIndex = 0;
            }

            // Setting a different value first keeps the second call from being skipped as
            // unchanged, so the shown caption is redrawn; neither call fires onValueChanged.
            HeadsetNamesDropdown.SetValueWithoutNotify(HeadsetNamesDropdown.options.Count);
            HeadsetNamesDropdown.SetValueWithoutNotify(selectedOptionIndex);
        }

        private void OnHeadsetNameChanged(int selectedIndex)
        {
            TMP_Dropdown.OptionData option = HeadsetNamesDropdown.options[selectedIndex];
            _rigController.SetEmulatedHeadset(selectedIndex == 0 ? null : option.text);

            _selectionAnimations.TriggerAnimation();
        }

        private void OnDisable()
        {
            HeadsetNamesDropdown.onValueChanged.RemoveListener(OnHeadsetNameChanged);
        }
    }
}
