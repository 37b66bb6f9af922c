/*
 * Edits a boolean property with an InspectorToggleButton: a toggle change assigns FieldValue,
 * SetFieldValue records the old values and runs a ModifyPropertyCommand, and the callback pushes
 * the stored value back into the toggle.
 */
using System;
using System.Collections;
using Evvavo.Commands;
using Evvavo.DesktopEditor.Commands;

namespace Evvavo.DesktopEditor.UI
{
    public sealed class BoolPropertyField : InspectorPropertyField
    {
        public InspectorToggleButton Toggle;

        #region virtual functions

        protected override void SetFieldValue(object value)
        {
            foreach (InspectorPropertyInfo info in Infos)
            {
                // The old value is the field's current value, or the stored real value when none
                // has been loaded yet.
                info.PreModifyValue = PropertyValue ?? info.Property.Data.PropertyValue.GetPropertyRealValue();
            }

            PropertyValue = value;

            // Array elements are wrapped in ChangeArrayMember so only the entry at ArrayIndex
            // changes.
            var valueToChange = IsArrayMember
                ? new ChangeArrayMember {Value = value, ValueType = GetArrayPropertyType(), Index = ArrayIndex}
                : value;

            var command = new ModifyPropertyCommand(Infos, valueToChange, InspectorPropertyFieldProxy.InvokeInspectorPropertyFieldCallback, false, true, IsArrayMember, ArrayIndex);
            command.Execute();
        }

        protected override void InitCustomPropertyField()
        {
            Toggle.StateChanged += OnStateChanged;
        }

        private void OnStateChanged(object newValue)
        {
            // Ignores toggle reports that match the current value, so no redundant command runs.
            if (Equals(FieldValue, newValue))
            {
                return;
            }

            FieldValue = newValue;
        }

        #endregion virtual functions

        #region callback

        public override void ModifyPropertyCallback(object value, int index)
        {
            // Unity's destroyed-object check: the callback can arrive after this field was
            // removed.
            if (!this)
            {
                return;
            }

            // A whole list is reduced to this field's own element by ArrayIndex.
            if (ValueIsArray(value))
            {
                value = ((IList) value)[ArrayIndex];
            }

            PropertyValue = value;
            Toggle.SetState(PropertyValue);
        }

        #endregion callback
    }
}
