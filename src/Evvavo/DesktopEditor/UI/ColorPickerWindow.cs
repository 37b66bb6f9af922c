/*
 * Connects one shared color picker to whichever color property field opened it. Show reads the
 * field's current color, moves the field's ValueChanged subscription to the new field, and
 * preselects that color. Live picker updates are written into the field, or into its list element
 * for array members. A final selection assigns FieldValue. Changes made to the field from
 * elsewhere are mirrored back into the picker only when they differ from its current selection.
 */
using Empyrean.ColorPicker;
using UnityEngine;

namespace Evvavo.DesktopEditor.UI
{
    public class ColorPickerWindow : BaseWindow
    {
        public static ColorPickerWindow Instance { get; private set; }
        
        public ColorPicker ColorPicker;
        private ColorPropertyField _field;

        private void Awake()
        {
            InitWindow();

            // The first window to wake becomes Instance; any later one still initialises and
            // subscribes but is not published.
            if (!Instance)
            {
                Instance = this;
            }

            ColorPicker.ColorUpdated += OnColorUpdated;
            ColorPicker.ColorSelected += OnColorSelected;
        }

        public void Show(ColorPropertyField field)
        {
            // Reopening for the field already being edited while visible only re-clamps the
            // window, so the picker keeps its in-progress color.
            if (_field == field && Instance.gameObject.activeSelf)
            {
                WindowUtils.ConstraintWindowBordersOnScreen(RectTransform);
                return;
            }

            Color fieldColor;

            if (field.IsArrayMember && field.ValueIsArray(field.FieldValue))
            {
                // The list element is cast to a nullable Color, so a null element falls back to
                // the field's default value.
                fieldColor = (Color?) ((System.Collections.IList) field.FieldValue)[field.ArrayIndex] ?? (Color) field.DefaultValue;
            }
            else
            {
                fieldColor = (Color?) field.FieldValue ?? (Color) field.DefaultValue;
            }

            // The previous field's subscription is removed here or in HideWindow.
            if (_field)
            {
                _field.ValueChanged -= OnColorChanged;
            }
            _field = field;
            _field.ValueChanged += OnColorChanged;
            ShowWindow();
            
            // defaultColor is assigned first so both it and the selection hold the color the field
            // had when the window opened.
            ColorPicker.defaultColor = fieldColor;
            ColorPicker.SelectColor(ColorPicker.defaultColor, true);
        }

        public override void HideWindow()
        {
            base.HideWindow();

            if (_field)
            {
                _field.ValueChanged -= OnColorChanged;
            }
        }

        private void OnColorUpdated(Color newColor)
        {
            bool isArrayMember = _field.IsArrayMember;

            // An array member whose value is not currently a list gets no live update, because
            // neither branch runs.
            if (isArrayMember && _field.ValueIsArray(_field.FieldValue))
            {
                ((System.Collections.IList) _field.FieldValue)[_field.ArrayIndex] = newColor;
            }
            else if(!isArrayMember)
            { 
                _field.ColorValue = newColor;
            }
        }

        private void OnColorSelected(Color newColor)
        {
            // Unlike OnColorUpdated, the final selection is written to FieldValue directly, even
            // for array members.
            _field.FieldValue = newColor;
        }

        private void OnColorChanged(object newColor)
        {
            // The comparison keeps the picker from reselecting the color it has just produced.
            if (ColorPicker.SelectedColor != (Color) newColor)
            {
                ColorPicker.SelectColor((Color) newColor, false);
            }
        }
    }
}
