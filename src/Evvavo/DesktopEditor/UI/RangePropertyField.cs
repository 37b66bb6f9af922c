/*
 * Numeric inspector field that edits a value through a text box and a slider and keeps it within
 * the range set by InitRange. Typing or dragging raises OnInputFieldValueChanged, which opens one
 * ModifyPropertyCommand per edit and starts a countdown. Update applies the typed value once the
 * countdown runs out with no further change, adding temporary commands no faster than the timeout
 * allows. OnInputFieldEndEdit, also reached when a slider drag ends, removes those temporary
 * commands and writes the final value into the edit's command. ModifyPropertyCallback is the path
 * by which stored values come back to be displayed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Evvavo.Commands;
using Command = Evvavo.DesktopEditor.Commands.Command;
using CommandsManager = Evvavo.DesktopEditor.Commands.CommandsManager;

// ReSharper disable once CheckNamespace
namespace Evvavo.DesktopEditor.UI
{
    public class RangePropertyField : InspectorPropertyField
    {
        public TMP_InputField InputField;
        public CustomSlider Slider;

        /// <summary>
        /// Text last shown for the stored value; it is restored when an entered value is rejected,
        /// and new text is compared against it to spot re-entries of the shown value.
        /// </summary>
        private string _memento;
        
        private float _minValue;
        private float _maxValue;
        
        /// <summary>
        /// Seconds left before a pending typed value is applied; restarted on every change.
        /// </summary>
        private float _changeCountdown;
        /// <summary>
        /// Unscaled time at which a temporary command was last added.
        /// </summary>
        private float _lastTempCommandSaveTime;

        /// <summary>
        /// Set while a typed value waits for the countdown to run out.
        /// </summary>
        private bool _valueChanged;
        /// <summary>
        /// True for float, double and decimal properties and false for byte and int; it decides
        /// clamping, rounding and the slider's wholeNumbers.
        /// </summary>
        private bool _isRealValue;

        /// <summary>
        /// Formats numbers with a dot as the decimal separator.
        /// </summary>
        private static CultureInfo _cultureInfo = new CultureInfo("en-US");
        
        /// <summary>
        /// The single command spanning the current edit, from the first change until the end of the
        /// edit; null between edits.
        /// </summary>
        private Command _propertyEditCommand;
        /// <summary>
        /// Interim commands added by Update during an edit; they are removed from CommandsManager
        /// when the edit ends.
        /// </summary>
        private readonly List<Command> _tempCommands = new List<Command>();

        /// <summary>
        /// Arguments may come in either order: InitRange(10, 2) gives the range 2 to 10.
        /// </summary>
        public void InitRange(float minValue, float maxValue)
        {
            _minValue = Mathf.Min(minValue, maxValue);
            _maxValue = Mathf.Max(minValue, maxValue);

            Slider.minValue = _minValue;
            Slider.maxValue = _maxValue;
        }

        private void Update()
        {
            if (!_valueChanged)
            {
                return;
            }
            
            // Unscaled time keeps the countdown independent of Time.timeScale.
            _changeCountdown = Mathf.Max(_changeCountdown - Time.unscaledDeltaTime, 0);

            // An empty box keeps the value pending until text is entered.
            if (_changeCountdown > Mathf.Epsilon || string.IsNullOrEmpty(InputField.text))
            {
                return;
            }

            // Cleared before parsing, so text that fails to parse stays unapplied until the next
            // change.
            _valueChanged = false;

            if (!ParseUtils.TryParse(InputField.text, Infos.First().Property.PropertyInfo.PropertyType, out object value))
            {
                return;
            }
            
            // The time since the last temporary command; one is recorded only after more than 0.66
            // seconds.
            float timeSinceLastTempCommandSave = Time.unscaledTime - _lastTempCommandSaveTime;
            bool addCommand = timeSinceLastTempCommandSave > EditorSettings.LastEditTimeOut;
            SetFieldValue(value, addCommand, true);
            // The applied value becomes the new baseline for judging whether the next change
            // differs.
            UpdateInfosStartValues();
        }

        protected override void SetFieldValue(object value)
        {
            SetFieldValue(value, false, false);
        }

        /// <summary>
        /// Rejects null, and also a value equal to the shown one unless addCommand is set, by
        /// restoring the last shown text. Otherwise it clamps the value, then builds and executes a
        /// modify command. addCommand is passed on only if some object's baseline differs from the
        /// new value.
        /// </summary>
        private void SetFieldValue(object value, bool addCommand, bool isTempOperation)
        {
            if (value == null || (PropertyValue != null && PropertyValue.Equals(value) && !addCommand))
            {
               InputField.SetTextWithoutNotify(_memento);
               return;
            }

            bool valuesEquals = true;

            foreach (InspectorPropertyInfo info in Infos)
            {
                // PreviousValue is the shown value, or the object's stored value read without an
                // index when nothing is shown.
                info.PreviousValue = PropertyValue ?? info.Property.Data?.PropertyValue.GetPropertyRealValue();

                // Compared as strings, so a baseline of 5 and a new value of 5 count as unchanged.
                if (string.Equals(info.PreModifyValue?.ToString(), value.ToString(), StringComparison.Ordinal))
                {
                    continue;
                }

                valuesEquals = false;
            }

            // Clamps to the range; the boxed number is converted, whatever its numeric type.
            PropertyValue = _isRealValue ? Mathf.Clamp(Convert.ToSingle(value), _minValue, _maxValue) : Mathf.Clamp(Convert.ToInt32(value), _minValue, _maxValue);
            
            // With no real change the command still executes, but it gets addCommand as false.
            addCommand = addCommand && !valuesEquals;
            
            Command setPropertyCommand = CreateModifyCommand(PropertyValue, addCommand);
            setPropertyCommand.Execute();
            
            // Only temporary commands built with addCommand are timed and tracked, so that
            // OnInputFieldEndEdit can remove them.
            if (addCommand && isTempOperation)
            {
                _lastTempCommandSaveTime = Time.unscaledTime;
                _tempCommands.Add(setPropertyCommand);
            }
        }

        /// <summary>
        /// Array members wrap the value together with the element type and index, so the command
        /// changes a single element.
        /// </summary>
        private Command CreateModifyCommand(object value, bool addCommand)
        {
            object newValue = IsArrayMember ? new ChangeArrayMember() { Value = value, ValueType = GetArrayPropertyType(), Index = ArrayIndex } : value;

            return new ModifyPropertyCommand(
                Infos,
                newValue,
                InspectorPropertyFieldProxy.InvokeInspectorPropertyFieldCallback,
                false,
                addCommand,
                IsArrayMember,
                ArrayIndex);
        }

        /// <summary>
        /// Registers the listeners and picks integer or real mode from the property type. Byte and
        /// int give whole-number slider steps, while float, double and decimal give continuous
        /// ones; any other type keeps the mode already set, which is false by default.
        /// </summary>
        protected override void InitCustomPropertyField()
        {
            InputField.onValueChanged.AddListener(OnInputFieldValueChanged);
            InputField.onEndEdit.AddListener(OnInputFieldEndEdit);

            Slider.onValueChanged.AddListener(OnSliderValueChanged);
            Slider.minValue = _minValue;
            Slider.maxValue = _maxValue;
            Slider.DragEnded.AddListener(OnSliderDragEnded);
            
            Type type = Infos.First().Property.PropertyInfo.PropertyType;

            if (type != null)
            {
                if (type == typeof(byte) || type == typeof(int))
                {
                    _isRealValue = false;
                }
                else if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                {
                    _isRealValue = true;
                }
            }
            
            Slider.wholeNumbers = !_isRealValue;
        }

        /// <summary>
        /// Redisplays a value coming back from the model; the check skips the work if the Unity
        /// object was destroyed. A whole collection is reduced to this field's element, and null
        /// shows "-" with a mixed-value slider.
        /// </summary>
        public override void ModifyPropertyCallback(object value, int index = -1)
        {
            if (!this)
            {
                return;
            }

            if (ValueIsArray(value))
            {
                value = ((IList)value)[ArrayIndex];
            }

            PropertyValue = value;
            
            if (PropertyValue == null)
            {
                InputField.SetTextWithoutNotify("-");
                _memento = "-";
                
                Slider.ShowMixedValue();

                return;
            }
            
            var strValue = PropertyValue.ToString();

            Type propertyType = Infos.First().Property.PropertyInfo.PropertyType;
            bool isFloatType = propertyType == typeof(double) || propertyType == typeof(float);

            bool isNumericType = isFloatType || 
                                 propertyType == typeof(decimal) || 
                                 propertyType == typeof(int);

            if (isNumericType)
            {
                // Scientific notation is rewritten in fixed form. A float 1E-05 is below 0.001 and
                // prints with F8 as 0.00001000, while 1E+20 prints with F as
                // 100000000000000000000.00.
                if (strValue.Contains("E+") || strValue.Contains("E-"))
                {
                    double dblValue = Convert.ToDouble(PropertyValue);
                    var format = isFloatType ? dblValue < 0.001 ? "F8" : "F" : "D";

                    strValue = Convert.ToDouble(PropertyValue).ToString(format, _cultureInfo);
                }
                else if (isFloatType)
                {
                    // A comma decimal separator from the current culture becomes a dot, so 0,5
                    // turns into 0.5.
                    strValue = strValue.Replace(",", ".");
                }
            }
            
            _memento = strValue;
            
            InputField.SetTextWithoutNotify(strValue);

            // The mode is set here as well, since the first display happens before
            // InitCustomPropertyField runs.
            Type type = Infos.First().Property.PropertyInfo.PropertyType;

            if (type != null)
            {
                if (type == typeof(byte) || type == typeof(int))
                {
                    _isRealValue = false;
                }
                else if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                {
                    _isRealValue = true;
                }
            }

            // The slider is moved without notify so it does not write back into the text box; if
            // the value doesn't parse, the slider keeps its mixed state or its old position.
            if (!ParseUtils.TryParse(PropertyValue?.ToString(), Infos.First().Property.PropertyInfo.PropertyType, out object parsedValue))
            {
                return;
            }

            Slider.HideMixedValue();
            
            if (_isRealValue)
            {
                Slider.SetValueWithoutNotify(Convert.ToSingle(parsedValue));
            }
            else
            {
                Slider.SetValueWithoutNotify(Convert.ToInt32(parsedValue));
            }
        }

        /// <summary>
        /// Runs on every change to the text, including changes made by the slider. Text that
        /// doesn't parse yet, such as a lone minus sign, is ignored.
        /// </summary>
        private void OnInputFieldValueChanged(string newValue)
        {
            if (!ParseUtils.TryParse(newValue, Infos.First().Property.PropertyInfo.PropertyType, out object value))
            {
                return;
            }
            
            if (ParseUtils.TryParse(PropertyValue?.ToString(), Infos.First().Property.PropertyInfo.PropertyType, out object currentValue))
            {
                if (_isRealValue)
                {
                    // Pushing further past a bound is ignored: with a range of 0 to 10 and 10
                    // shown, typing 15 leaves nothing pending, since it would clamp to the same
                    // value.
                    if ((Convert.ToSingle(value) >= _maxValue && Convert.ToSingle(currentValue) >= _maxValue) || (Convert.ToSingle(value) <= _minValue && Convert.ToSingle(currentValue) <= _minValue))
                    {
                        return;
                    }
                }
                else
                {
                    if ((Convert.ToInt32(value) >= (int)_maxValue && Convert.ToInt32(currentValue) >= (int)_maxValue) || (Convert.ToInt32(value) <= (int)_minValue && Convert.ToInt32(currentValue) <= (int)_minValue))
                    {
                        return;
                    }
                }
            }
            
            // Each change restarts the countdown, so Update applies the value only after a pause.
            _valueChanged = true;
            _changeCountdown = EditorSettings.LastEditTimeOut;

            // Text matching the shown value, such as typing back what was there, is applied right
            // away as a temporary edit. The text and caret are put back afterwards, because
            // applying can rewrite the box.
            if (newValue == _memento)
            {
                int caretPosition = InputField.stringPosition;
                SetFieldValue(value, false, true);
                InputField.SetTextWithoutNotify(newValue);
                InputField.stringPosition = caretPosition;
            }
            
            // The first change of an edit snapshots every object's stored value and opens the
            // edit's command with addCommand set, executing it at once.
            if (_propertyEditCommand == null)
            {
                foreach (InspectorPropertyInfo info in Infos)
                {
                    info.PreModifyValue = info.Property.Data?.PropertyValue.GetPropertyRealValue();
                }
                
                _propertyEditCommand = CreateModifyCommand(value, true);
                _propertyEditCommand.Execute();
            }
        }

        private void OnInputFieldEndEdit(string newValue)
        {
            // A value still waiting for the pause is applied, so the edit ends on the value typed
            // or dragged to.
            if (_valueChanged && ParseUtils.TryParse(newValue, Infos.First().Property.PropertyInfo.PropertyType, out object pendingValue))
            {
                SetFieldValue(pendingValue);
            }

            // Assigning text raises onValueChanged, so the pending flag is cleared only after this
            // assignment.
            InputField.text = PropertyValue?.ToString();
            InputField.stringPosition = 0;

            _valueChanged = false;

            // Interim commands leave CommandsManager; only the edit's command remains.
            _tempCommands.ForEach(CommandsManager.RemoveCommand);
            _tempCommands.Clear();

            // Nothing more to do when no edit was opened, for example when only rejected text was
            // typed.
            if (_propertyEditCommand == null)
            {
                return;
            }
            
            // The final clamped value is applied without addCommand and then becomes the new value
            // of the edit's command, so that command ends holding the result of the whole edit.
            object value = PropertyFieldUtils.Parse(PropertyValue?.ToString(), Infos.First().Property.PropertyInfo.PropertyType);
            SetFieldValue(value, false, false);
            
            ((ModifyPropertyCommand)_propertyEditCommand).SetNewValue(value);

            // The next change opens a new edit.
            _propertyEditCommand = null;
        }

        /// <summary>
        /// Routes slider moves through the text box, whose change event runs the same delayed path
        /// as typing.
        /// </summary>
        private void OnSliderValueChanged(float newValue)
        {
            InputField.text = newValue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Ending a drag ends the edit as if the text box had lost focus.
        /// </summary>
        private void OnSliderDragEnded(float newValue)
        {
            OnInputFieldEndEdit(newValue.ToString(CultureInfo.InvariantCulture));
        }
    }
}
