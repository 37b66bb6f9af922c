/*
 * Edits a Color property: the button opens the ColorPickerWindow for this field, the ColorValue
 * setter applies a value straight to the controllers as a live preview, and SetFieldValue commits
 * a value through a ModifyPropertyCommand. Colors stored as JSON arrive as JObjects and are
 * deserialized with ColorConverter before display. The callback updates the RGB swatch and the
 * alpha slider and raises ValueChanged, except when the update comes from ColorValue or
 * InitializeValue.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.Commands;
using Evvavo.DesktopEditor.Commands;
using WanzyeeStudio.Json;

namespace Evvavo.DesktopEditor.UI
{
    public sealed class ColorPropertyField : InspectorPropertyField
    {
        public Button Button;
        public Image RgbImage;
        public Slider AlphaSlider;

        public readonly object DefaultValue = Color.white;
        
        #region virtual functions

        protected override void SetFieldValue(object value)
        {
            object convertedValue = value;
            
            if (value is JObject jObject)
            {
                convertedValue = JsonConvert.DeserializeObject<Color>(jObject.ToString(),new ColorConverter());
            }
            
            // A command runs when the value differs from PropertyValue, or when it equals both
            // PropertyValue and the last ColorValue; a value equal to PropertyValue but not to
            // ColorValue is dropped.
            if (Equals(PropertyValue, convertedValue) && !Equals(_colorValue,convertedValue))
            {
                return;
            }
            
            PropertyValue = value;
            
            var valueToChange = IsArrayMember
                ? new ChangeArrayMember {Value = value, ValueType = GetArrayPropertyType(), Index = ArrayIndex}
                : value;
            var command = new ModifyPropertyCommand(Infos, valueToChange, InspectorPropertyFieldProxy.InvokeInspectorPropertyFieldCallback, false, true, IsArrayMember, ArrayIndex);
            command.Execute();
        }

        /// <summary>
        /// An empty default handler lets ValueChanged be invoked without a null check.
        /// </summary>
        public event Action<object> ValueChanged = delegate { };
        /// <summary>
        /// Last value applied through ColorValue; repeats of it are ignored.
        /// </summary>
        private object _colorValue;

        public object ColorValue
        {
            set
            {
                if (Equals(_colorValue, value))
                {
                    return;
                }
                
                _colorValue = value;

                // Old values are saved before the preview is written, so PreModifyValue holds the
                // value from before the edit.
                SaveOldValues();
                foreach (InspectorPropertyInfo info in Infos)
                {
                    info.Controller.SetInspectorPropertyValue(info.Property.Name, value, false, IsArrayMember, ArrayIndex);
                }
                
                // sendEvent is false, so a preview write does not raise ValueChanged.
                ModifyPropertyCallback(value, false);
            }
        }

        private void SaveOldValues()
        {
            foreach (InspectorPropertyInfo info in Infos)
            {
                info.PreModifyValue = PropertyValue ?? info.Property.Data?.PropertyValue.GetPropertyRealValue();
            }
        }

        protected override void InitCustomPropertyField()
        {
            Button.onClick.AddListener(OnClick);
        }

        #endregion virtual functions

        private void OnClick()
        {
            ColorPickerWindow.Instance.Show(this);
        }

        protected override void InitializeValue(object value)
        {
            if (value == null)
            {
                // A missing value is shown as white while PropertyValue stays null.
                value = Color.white;
                PropertyValue = null;
            }
            else
            {
                PropertyValue = ParseValue(value);
            }

            ModifyPropertyCallback(value, false);
        }

        private object ParseValue(object value)
        {
            if (value is JObject jObject)
            {
                return JsonConvert.DeserializeObject<Color>(jObject.ToString(), new ColorConverter());
            }

            // Lists are converted element by element in place and the same list instance is
            // returned.
            if (ValueIsArray(value))
            {
                IList list = (IList) value;
                for (int i = 0; i < list.Count; i++)
                {
                    list[i] = ParseValue(list[i]);
                }
            }

            return value;
        }

        #region callback

        public override void ModifyPropertyCallback(object value, int index)
        {
            ModifyPropertyCallback(value, true);
        }

        private void ModifyPropertyCallback(object value, bool sendEvent)
        {
            if (!this)
            {
                return;
            }

            if (ValueIsArray(value))
            {
                value = ((IList) value)[ArrayIndex];
            }

            // After this line the value must be a Color, because the cast below requires it.
            value = value == null ? Color.white : ParseValue(value);

            // The swatch shows the opaque RGB part; the alpha goes to the slider.
            if (RgbImage && AlphaSlider)
            {
                Color colorValue = (Color) value;
                RgbImage.color = new Color(colorValue.r, colorValue.g, colorValue.b);
                AlphaSlider.value = colorValue.a;
            }

            if (sendEvent)
            {
                ValueChanged.Invoke(value);
            }
        }


        #endregion callback
    }
}
