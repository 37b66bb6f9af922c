/*
 * Makes the child Toggles act as one radio group and reports the selected toggle's index, in child
 * order, through ValueChanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo
{
    public class RadioButtonGroup : MonoBehaviour
    {
        public UnityEventInt ValueChanged;
        
        private Toggle[] _toggles;

        private void Awake()
        {
            _toggles = GetComponentsInChildren<Toggle>();
            
            foreach (Toggle toggle in _toggles)
            {
                toggle.onValueChanged.AddListener(value =>
                {
                    OnToggleValueChanged(toggle, value);
                });
            }
        }

        private void OnToggleValueChanged(Toggle sender, bool newValue)
        {
            UpdateState(sender);
        }
        
        /// <summary>
        /// Runs on any change, including a toggle turning off, so clicking the toggle already on
        /// turns it back on and raises its index again. Other toggles are cleared without
        /// notifying, which keeps this from recursing.
        /// </summary>
        private void UpdateState(Toggle selected)
        {
            for (int index = 0; index < _toggles.Length; index++)
            {
                Toggle toggle = _toggles[index];
                toggle.SetIsOnWithoutNotify(selected == toggle);

                if (selected == toggle)
                {
                    ValueChanged?.Invoke(index);
                }
            }
        }
    }
}
