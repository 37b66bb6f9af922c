/*
 * Keeps a single-line inspector text field in sync with a property shared by one or more inspected
 * objects, parsing typed text into the property's type. Selecting the field captures each object's
 * value before the change and executes one edit command. While the user types, Update applies the
 * parsed text and may record temporary commands. Ending the edit removes those temporary commands
 * and writes the final value into the edit command. ModifyPropertyCallback pushes external
 * property changes back into the text and into _memento, which is the text restored when a value
 * is rejected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Evvavo.Commands;
using Evvavo.DesktopEditor.Commands;
using EvvavoCommand = Evvavo.DesktopEditor.Commands.Command;
using CommandsManager = Evvavo.DesktopEditor.Commands.CommandsManager;

namespace Evvavo.DesktopEditor.UI
{
    public sealed class TextPropertyField : InspectorPropertyField
    {
        /// <summary>
        /// The input field whose events are hooked up in InitCustomPropertyField; OnEnable also
        /// writes to it, so it must be assigned in the scene or prefab.
        /// </summary>
        public TMP_InputField InputField;

        /// <summary>
        /// Used only to format exponent values, so "F" and "F8" output always uses a dot as the
        /// decimal separator, whatever the machine's culture.
        /// </summary>
        private static readonly System.Globalization.CultureInfo CultureInfo = new ("en-US");
        /// <summary>
        /// Commands recorded by Update during one edit session; OnEndEdit removes each of them from
        /// CommandsManager, so only _propertyEditCommand remains for the session.
        /// </summary>
        private readonly List<EvvavoCommand> _tempCommands = new ();
        /// <summary>
        /// The text last shown for the property value ("-" when there is no value); it is restored
        /// when SetFieldValue rejects a value.
        /// </summary>
        private string _memento;
        private TMP_InputField.ContentType _contentType;
        private float _changeCountdown;
        /// <summary>
        /// Unscaled time at which the last temporary command was recorded; Update compares it with
        /// EditorSettings.LastEditTimeOut to decide whether the next change records another
        /// command.
        /// </summary>
        private float _lastTempCommandSaveTime;
        private bool _valueChanged;

        /// <summary>
        /// Created and executed on select and finished in OnEndEdit; it stays null when the field
        /// showed "-", and then OnEndEdit applies nothing.
        /// </summary>
        private EvvavoCommand _propertyEditCommand;

        private void OnEnable()
        {
            InputField.onFocusSelectAll = true;
        }

        private void Update()
        {
            if (_valueChanged == false)
            {
                return;
            }
            
            // _changeCountdown is set to 0.66 on each keystroke and counts down here; while it
            // is still above zero the pending text is applied, so typing takes effect within the
            // same frame rather than after a pause.
            _changeCountdown = Mathf.Max(_changeCountdown - Time.unscaledDeltaTime, 0);

            // Once the countdown reaches zero, the pending change waits here until the next
            // keystroke resets the countdown.
            if (_changeCountdown <= Mathf.Epsilon)
            {
                return;
            }
            
            // Empty text is not parsed, so clearing the field leaves the property unchanged and
            // keeps _valueChanged set.
            if (string.IsNullOrEmpty(InputField.text))
            {
                return;
            }

            // The flag is cleared before parsing, so text that fails to parse is not retried until
            // another keystroke.
            _valueChanged = false;

            object parsedValue = PropertyFieldUtils.Parse(InputField.text, Infos.First().Property.PropertyInfo.PropertyType);

            if (parsedValue == null)
            {
                return;
            }

            string textValue = InputField.text;
            Type type = Infos.First().Property.PropertyInfo.PropertyType;

            if (type == typeof(float) || type == typeof(decimal) || type == typeof(double))
            {
                // Both separators end up as a dot, e.g. "1,5" becomes "1.5".
                textValue = textValue.Replace(",", ".");
            }
            
            // With a timeout of 0.66, a change made 0.8 s after the last recorded one records a
            // new temporary command, while one made 0.3 s after it only applies the value.
            bool tempCommand = ((Time.unscaledTime - _lastTempCommandSaveTime) > EditorSettings.LastEditTimeOut);

            // The normalized text, not parsedValue, is stored as the new property value and handed
            // to the modify command.
            SetFieldValue(textValue, tempCommand, true);
            UpdateInfosStartValues();
        }

        protected override void SetFieldValue(object value)
        {
            SetFieldValue(value, false, false);
        }
        
        private void SetFieldValue(object value, bool addCommand, bool isTempOperation)
        {
            // && binds tighter than ||, so a null value is always rejected, while an equal value
            // is rejected only when no command is requested; in both cases the text reverts to
            // _memento.
            if (value == null || PropertyValue != null && PropertyValue.Equals(value) && !addCommand)
            {
                InputField.SetTextWithoutNotify(_memento);
                return;
            }
            
            bool commandIsNotEdited = true;

            foreach (InspectorPropertyInfo info in Infos)
            {
                // PreviousValue falls back to the object's own stored value at index -1 when this
                // field has no value yet.
                info.PreviousValue = PropertyValue ?? info.Property.Data?.PropertyValue.GetPropertyRealValue(-1);
                
                // The values are compared by their ordinal ToString text, so 1 and "1" count as
                // the same value.
                if (!string.Equals(info.PreModifyValue.ToString(), value.ToString(), StringComparison.Ordinal))
                {
                    commandIsNotEdited = false;
                }
            }

            PropertyValue = value;
            // A requested command is dropped when the new value's text matches every object's
            // pre-edit value, so typing back to the starting value records nothing.
            addCommand = addCommand && !commandIsNotEdited;
            
            EvvavoCommand modifyCommand = CreateModifyCommand(PropertyValue, addCommand);
            modifyCommand.Execute();
            
            if (addCommand && isTempOperation)
            {
                _lastTempCommandSaveTime = Time.unscaledTime;
                _tempCommands.Add(modifyCommand);
            }
        }
        
        private EvvavoCommand CreateModifyCommand(object value, bool addCommand)
        {
            // Array elements are wrapped with their index and element type so the command changes
            // only that slot.
            object modifyValue = IsArrayMember ? new ChangeArrayMember {Value = value, ValueType = GetArrayPropertyType(), Index = ArrayIndex} : value;

            return new ModifyPropertyCommand(Infos, modifyValue, InspectorPropertyFieldProxy.InvokeInspectorPropertyFieldCallback, false, addCommand, IsArrayMember, ArrayIndex, true);
        }

        protected override void InitCustomPropertyField()
        {
            InputField.onEndEdit.AddListener(OnEndEdit);
            InputField.onValueChanged.AddListener(OnValueChanged);
            InputField.onSelect.AddListener(OnSelectListener);
            InputField.onValidateInput += OnValidateInput;

            Type type = Infos.First().Property.PropertyInfo.PropertyType;

            // The content type chosen here is what OnValidateInput uses to filter typed
            // characters.
            if (type == typeof(int) || type == typeof(byte))
            {
                _contentType = TMP_InputField.ContentType.IntegerNumber;
            }
            else if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
            {
                _contentType = TMP_InputField.ContentType.DecimalNumber;
            }
            else
            {
                _contentType = TMP_InputField.ContentType.Standard;
            }
        }

        public override void ModifyPropertyCallback(object value, int index = -1)
        {
            // This is Unity's destroyed-object check, because the callback can arrive after the
            // component is destroyed.
            if (!this)
            {
                return;
            }
            
            // When the whole array arrives, only the element this field edits is shown.
            if (ValueIsArray(value))
            {
                value = ((IList) value)[ArrayIndex];
            }

            PropertyValue = value;

            if (PropertyValue == null)
            {
                InputField.SetTextWithoutNotify("-");
                _memento = "-";
                return;
            }

            string result = PropertyValue.ToString();

            Type type = Infos.First().Property.PropertyInfo.PropertyType;
            bool isFloatType = type == typeof(float) || type == typeof(double);

            if (isFloatType || type == typeof(decimal) || type == typeof(int))
            {
                // Exponent notation is replaced by fixed-point text, e.g. 1.5E-05 has doubleResult
                // < 0.001 and gives "F8", "0.00001500", and 1E+10 gives "F", "10000000000.00".
                if (result.Contains("E+") || result.Contains("E-"))
                {
                    double doubleResult = Convert.ToDouble(PropertyValue);
                    string format = isFloatType ? doubleResult < 0.001 ? "F8" : "F" : "D";
                    result = Convert.ToDouble(PropertyValue).ToString(format, CultureInfo);
                }
                else if (isFloatType)
                {
                    // The plain ToString output follows the current culture, so a comma separator
                    // is turned into a dot.
                    result = result.Replace(",", ".");
                }
            }
      
            _memento = result;
            InputField.SetTextWithoutNotify(result);
        }

        private void OnSelectListener(string text)
        {
            foreach (InspectorPropertyInfo info in Infos)
            {
                info.PreModifyValue = info.Property.Data?.PropertyValue.GetPropertyRealValue(ArrayIndex);
            }

            // A field showing "-" starts no edit command.
            bool needSkipEditing = NeedSkipEditing(Infos.Count, ref text);

            if (needSkipEditing)
            {
                _propertyEditCommand = null;
                return;
            }

            _memento = text;

            object parsedValue = PropertyFieldUtils.Parse(text, Infos.First().Property.PropertyInfo.PropertyType);
            _propertyEditCommand = CreateModifyCommand(parsedValue, true);
            _propertyEditCommand.Execute();
        }

        private void OnEndEdit(string value)
        {
            _valueChanged = false;
            
            // The temporary commands are removed before the final value is applied, so only the
            // session command covers the whole edit.
            _tempCommands.ForEach(CommandsManager.RemoveCommand);
            _tempCommands.Clear();

            if (_propertyEditCommand == null)
            {
                return;
            }
            
            object parsedValue = PropertyFieldUtils.Parse(value, Infos.First().Property.PropertyInfo.PropertyType);

            // The final value is applied without a command, and then the session command takes it
            // as its new value.
            SetFieldValue(parsedValue, false, false);
            ((ModifyPropertyCommand)_propertyEditCommand).SetNewValue(parsedValue);
        }
        
        private void OnValueChanged(string value)
        {
            _valueChanged = true;
            _changeCountdown = EditorSettings.LastEditTimeOut;

            // When the text is back to the starting text, it is applied at once instead of waiting
            // for Update.
            if (value == _memento)
            {
                // The caret position is saved because SetFieldValue may reset the text to
                // _memento; the text and caret are then put back.
                int position = InputField.stringPosition;
                
                SetFieldValue(PropertyFieldUtils.Parse(value, Infos.First().Property.PropertyInfo.PropertyType), false, true);
                InputField.SetTextWithoutNotify(value);
                InputField.stringPosition = position;
            }
        }

        private char OnValidateInput(string text, int charIndex, char addedChar) => PropertyFieldUtils.ValidateInput(text, charIndex, addedChar, _contentType, InputField);
        /// <summary>
        /// Only the "-" placeholder skips editing; the object count is not used.
        /// </summary>
        private static bool NeedSkipEditing(int selectedObjectsCount, ref string input) => input == "-";
    }
}
