/*
 * Mirrors a slider's minimum, maximum and current value into three text labels while the object is
 * enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.Desktop
{
    public class SliderFields : MonoBehaviour
    {
        public Slider Slider;
        public TMP_Text MinValueField;
        public TMP_Text MaxValueField;
        public TMP_Text ValueField;

        private void OnEnable()
        {
            MinValueField.text = $"{Slider.minValue}";
            MaxValueField.text = $"{Slider.maxValue}";
            ValueField.text = $"{Slider.value}";

            Slider.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnDisable()
        {
            // Removing the listener here keeps repeated enable and disable cycles from stacking
            // duplicate listeners.
            Slider.onValueChanged.RemoveListener(OnValueChanged);
        }

        private void OnValueChanged(float value)
        {
            ValueField.text = $"{Slider.value}";
        }
    }
}
