// Stand-in for Empyrean ColorPicker: the picker component (a slider per channel) with its colour and events.
using System;
using Empyrean.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Empyrean.ColorPicker
{
    /// <summary>
    /// Sliders indexed by SliderType (red, green, blue, alpha, saturation and value from 0 to 1, hue in degrees);
    /// any may be left out. Moving one raises ColorUpdated; letting the mouse go ends the change with ColorSelected.
    /// </summary>
    public class ColorPicker : MonoBehaviour
    {
        public Color defaultColor = Color.white;
        [SerializeField] private Slider[] _sliders = new Slider[7];

        private HSVColor _hsv = new HSVColor(0f, 0f, 1f, 1f);
        private bool _changing;

        public event Action<Color> ColorUpdated;
        public event Action<Color> ColorSelected;

        public Color SelectedColor { get; private set; } = Color.white;

        private void Awake()
        {
            for (int i = 0; i < _sliders.Length; i++)
            {
                var type = (SliderType)i;
                if (_sliders[i]) _sliders[i].onValueChanged.AddListener(value => OnSliderChanged(type, value));
            }

            ShowColor();
        }

        /// <summary>Shows the colour on the sliders; with notify it is also sent out as an update.</summary>
        public void SelectColor(Color color, bool notify)
        {
            SelectedColor = color;
            _hsv = Colorist.RGBtoHSV(color);
            ShowColor();
            if (notify) ColorUpdated?.Invoke(color);
        }

        private void OnSliderChanged(SliderType type, float value)
        {
            Color color = SelectedColor;
            switch (type)
            {
                case SliderType.Hue: _hsv.h = value; break;
                case SliderType.Sat: _hsv.s = value; break;
                case SliderType.Val: _hsv.v = value; break;
                default: color[(int)type] = value; break;
            }

            if (type >= SliderType.Hue)
            {
                _hsv.a = color.a;
                color = Colorist.HSVtoRGB(_hsv);
            }
            else
            {
                _hsv = Colorist.RGBtoHSV(color);
            }

            SelectedColor = color;
            ShowColor();
            _changing = true;
            ColorUpdated?.Invoke(color);
        }

        private void Update()
        {
            if (!_changing || Input.GetMouseButton(0)) return;
            _changing = false;
            ColorSelected?.Invoke(SelectedColor);
        }

        private void ShowColor()
        {
            float[] values = { SelectedColor.r, SelectedColor.g, SelectedColor.b, SelectedColor.a, _hsv.h, _hsv.s, _hsv.v };
            for (int i = 0; i < _sliders.Length; i++)
            {
                if (_sliders[i]) _sliders[i].SetValueWithoutNotify(values[i]);
            }
        }
    }
}
