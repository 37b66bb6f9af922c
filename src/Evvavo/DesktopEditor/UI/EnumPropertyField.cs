/*
 * Edits an enum property, or one element of an enum array or list, through a TMP dropdown.
 * PrepareForValueLoading reads the enum's public static members into _enumValues and _enumOrders,
 * which convert between dropdown indices and enum values in both directions. When ValuesAreEqual
 * reports differing values across the selection, a "-" option is put first and every index is
 * shifted by one. Stored string names are parsed into enum values on load, and changes are
 * committed through a ModifyPropertyCommand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine.Events;
using Evvavo.Commands;
using Evvavo.DesktopEditor.Commands;

namespace Evvavo.DesktopEditor.UI
{
    public sealed class EnumPropertyField : InspectorPropertyField
    {
        public TMP_Dropdown Dropdown;

        /// <summary>
        /// Enum value to its position in _enumValues, used to turn a stored value into a dropdown
        /// index.
        /// </summary>
        private Dictionary<object, int> _enumOrders;

        private Array _enumValues;
        private Type _enumType;
        /// <summary>
        /// Recomputed by every UpdateDropdownOptions call; false means the "-" placeholder occupies
        /// index 0.
        /// </summary>
        private bool _valuesAreEqual;

        #region virtual functions

        protected override void SetFieldValue(object value)
        {
            // Choosing "-" gives null, which is ignored, so no command runs.
            if (value == null)
            {
                return;
            }
            
            foreach (InspectorPropertyInfo info in Infos)
            {
                info.PreModifyValue = PropertyValue ?? info.Property.Data?.PropertyValue.GetPropertyRealValue();
            }

            PropertyValue = value;

            var valueToChange = IsArrayMember
                ? new ChangeArrayMember {Value = value, ValueType = GetArrayPropertyType(), Index = ArrayIndex}
                : value;
            var command = new ModifyPropertyCommand(Infos, valueToChange, InspectorPropertyFieldProxy.InvokeInspectorPropertyFieldCallback, false, true, IsArrayMember, ArrayIndex);
            command.Execute();
        }

        protected override void PrepareForValueLoading()
        {
            Type enumType = Infos.First().Property.PropertyInfo.PropertyType;

            if (enumType.ImplementInterface(typeof(IEnumerable)))
            {
                // Arrays use their element type; generic collections must have exactly one type
                // argument.
                enumType = enumType.GetElementType() ?? enumType.GetGenericArguments().Single();
            }

            _enumType = enumType;
            // Public static fields of an enum are its members, so this gives the boxed values in
            // declaration order.
            _enumValues = enumType.GetFields(BindingFlags.Static | BindingFlags.Public).Select(x => x.GetValue(null)).ToArray();
            _enumOrders = new Dictionary<object, int>();
            for (int i = 0; i < _enumValues.Length; i++)
            {
                // Maps each enum value to its position so a value can be turned into a dropdown
                // index; an aliased value keeps the position of its last member.
                _enumOrders[_enumValues.GetValue(i)] = i;
            }

            UpdateDropdownOptions();
        }

        private void UpdateDropdownOptions()
        {
            // Options are rebuilt on every call so the placeholder follows the current
            // ValuesAreEqual result.
            Dropdown.options.Clear();

            _valuesAreEqual = ValuesAreEqual();
            if (!_valuesAreEqual)
            {
                Dropdown.options.Add(new TMP_Dropdown.OptionData("-"));
            }

            Type enumType = Infos.First().Property.PropertyInfo.PropertyType;

            if (enumType.ImplementInterface(typeof(IEnumerable)))
            {
                enumType = enumType.IsArray ? enumType.GetElementType() : enumType.GetGenericArguments().Single();
            }

            // Options follow the order of the public static members, the same order as _enumValues
            // used for the indices.
            foreach (System.Reflection.MemberInfo memberInfo in enumType.GetMembers(BindingFlags.Static | BindingFlags.Public))
            {
                ItemAttribute itemAttribute = memberInfo.GetCustomAttribute<ItemAttribute>();
                // Members without ItemAttribute show their own name as the English entry.
                I18n locales = itemAttribute != null ? itemAttribute.LocalizedNames : new I18n {en = memberInfo.Name};
                string value = locales.GetCurrentLocale();
                Dropdown.options.Add(new TMP_Dropdown.OptionData(value));
            }
        }

        protected override void InitCustomPropertyField()
        {
            Dropdown.onValueChanged.AddListener(OnValueChanged);
        }

        protected override void LoadValue()
        {
            if (!_valuesAreEqual)
            {
                // Differing values across the selection show the placeholder instead of any one
                // value.
                InitializeValue(null);
                return;

            }

            Type propertyType = Infos.First().Property.PropertyInfo.PropertyType;

            if (Infos.First().Property.Data != null)
            {
                object value = Infos.First().Property.Data.PropertyValue.GetPropertyRealValue();

                if (value is not string && value.GetType().ImplementInterface(typeof(IEnumerable)))
                {
                    IList list = (IList) value;
                    
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Stored string names are parsed into enum values in place; an unknown
                        // name gives the enum's default value.
                        list[i] = TryConvertStringToEnum(list[i], _enumType);
                    }
                }
                else if (value is string)
                {
                    value = TryConvertStringToEnum(value, _enumType);
                }
                
                InitializeValue(value);
            }
            else if (Infos.First().Property.PropertyInfo.PropertyType.IsValueType)
            {
                InitializeValue(Activator.CreateInstance(propertyType));
            }
        }

        private static object TryConvertStringToEnum(object value, Type enumType)
        {
            if (value is string stringValue)
            {
                try
                {
                    return Enum.Parse(enumType, stringValue);
                }
                catch (ArgumentException)
                {
                    return Activator.CreateInstance(enumType);
                }
            }

            return value;
        }

        protected override void InitializeValue(object value)
        {
            if (value != null)
            {
                PropertyValue = value;
            }

            ModifyPropertyCallback(value);
        }

        private void OnValueChanged(int newValue)
        {
            object value;
            if (_valuesAreEqual)
            {
                value = _enumValues.GetValue(newValue);
            }
            else
            {
                // Example with members A, B, C and the placeholder: index 0 is null and index 2
                // gives _enumValues[1], which is B.
                value = newValue == 0 ? null : _enumValues.GetValue(newValue - 1);
            }

            // Assigns only real changes, so reselecting the current value issues no command.
            if (!Equals(FieldValue, value))
            {
                FieldValue = value;
            }
        }

        #endregion

        #region callback

        public override void ModifyPropertyCallback(object value, int index = -1)
        {
            if (!this)
            {
                return;
            }

            if (ValueIsArray(value))
            {
                value = ((IList) value)[ArrayIndex];
            }

            PropertyValue = value;

            UpdateDropdownOptions();

            if (value == null)
            {
                // Null selects index 0 and sets the caption directly.
                Dropdown.value = 0;
                Dropdown.captionText.text = "-";

                return;
            }

            // The inverse of OnValueChanged: B has order 1, so it shows at index 1, or at index 2
            // when "-" is present.
            Dropdown.value = _valuesAreEqual ? _enumOrders[PropertyValue] : _enumOrders[PropertyValue] + 1;
            Dropdown.captionText.text = Dropdown.options[Dropdown.value].text;
        }

        #endregion callback
    }
}
