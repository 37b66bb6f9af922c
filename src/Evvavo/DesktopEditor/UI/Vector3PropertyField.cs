/*
 * Edits a Vector3 or Vector3Int inspector property through a three-axis input handler and records
 * the edits as commands. OnStartEdit snapshots each target's pre-edit value and executes a command
 * that later receives the final value. OnChanged arms a countdown that Update uses to apply typed
 * values after a pause, keeping interim commands in _tempCommands. OnEndEdit removes those interim
 * commands and finalises the start command. ModifyPropertyCallback writes incoming values to the
 * display and to per-axis memento strings, which also restore the display and detect a return to
 * the starting value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.DesktopEditor;
using Evvavo.DesktopEditor.Commands;
using Evvavo.UI;
using WanzyeeStudio.Json;
using Object = UnityEngine.Object;

namespace Evvavo.DesktopEditor.UI
{
    [RequireComponent(typeof(Vector3InputHandler))]
    public class Vector3PropertyField : InspectorPropertyField
    {
        public Selectable ValueContainer;
        public Vector3InputHandler InputHandler;

        /// <summary>
        /// Holds the per-axis text of the last shown value, with "." as the decimal separator, or
        /// "-" when there is no value.
        /// </summary>
        private readonly Dictionary<VectorAxis, string> _mementos = new Dictionary<VectorAxis, string>
        {
            { VectorAxis.X, string.Empty },
            { VectorAxis.Y, string.Empty },
            { VectorAxis.Z, string.Empty },
        };

        /// <summary>
        /// Holds commands added while typing; OnEndEdit removes them from CommandsManager so only
        /// the start-edit command remains.
        /// </summary>
        private readonly List<Command> _tempCommands = new List<Command>();

        private Command _propertyEditCommand;

        private float _changeCountdown;
        private float _lastTempCommandSaveTime;
        private bool _valueChanged;

        protected override void Reset()
        {
            base.Reset();

            InputHandler = GetComponentInChildren<Vector3InputHandler>(true);
        }

        private void Awake()
        {
            if (!InputHandler)
            {
                InputHandler = GetComponentInChildren<Vector3InputHandler>(true);
            }
        }

        private void Update()
        {
            if (!_valueChanged)
            {
                return;
            }

            // Uses unscaled time, so the countdown still runs when Time.timeScale is 0. For
            // example, with a timeout of 0.5 the value is applied on the first frame at least 0.5
            // s after the last keystroke.
            _changeCountdown = Mathf.Max(_changeCountdown - Time.unscaledDeltaTime, 0);

            if (_changeCountdown > Mathf.Epsilon)
            {
                return;
            }

            _valueChanged = false;
            InputHandler.UpdateValues();
            // True once more than LastEditTimeOut seconds have passed since the last temporary
            // command was saved. It is passed as SetFieldValue's second argument, and the third is
            // always true here.
            bool isTempOperation = Time.unscaledTime - _lastTempCommandSaveTime > EditorSettings.LastEditTimeOut;
            SetFieldValue(InputHandler.GetValue(), isTempOperation, true);
            UpdateInfosStartValues();
        }

        private void OnEnable()
        {
            InputHandler.StartEdit += OnStartEdit;
            InputHandler.Changed += OnChanged;
            InputHandler.EndEdit += OnEndEdit;
        }

        private void OnDisable()
        {
            InputHandler.StartEdit -= OnStartEdit;
            InputHandler.Changed -= OnChanged;
            InputHandler.EndEdit -= OnEndEdit;
        }

        protected override void SetFieldValue(object value)
        {
            SetFieldValue(value, false, false);
        }

        private void SetFieldValue(object value, bool addCommand, bool isTempOperation)
        {
            // A null value, or one within tolerance of the current value when no command is
            // requested, only resets the inputs to the memento text.
            if (value == null || (PropertyValue != null && VectorEquals((Vector3)PropertyValue, (Vector3)value) && !addCommand))
            {
                InputHandler.SetValue(MementoToVector3(), false);

                return;
            }

            bool isEquals = true;

            foreach (InspectorPropertyInfo info in Infos)
            {
                // Falls back to the stored property data when this field holds no value yet.
                info.PreviousValue = PropertyValue ?? info.Property.Data?.PropertyValue.GetPropertyRealValue();
                object preModifyValue = info.PreModifyValue == null
                    ? default(Vector3)
                    : info.PreModifyValue is JObject jObject
                        ? JsonConvert.DeserializeObject<Vector3>(jObject.ToString(), new Vector3Converter())
                        : info.PreModifyValue;

                value = value is JObject vectorObject
                    ? JsonConvert.DeserializeObject<Vector3>(vectorObject.ToString(), new Vector3Converter())
                    : value;

                // For array properties, the snapshot is the whole list, so the element at
                // ArrayIndex is compared.
                if (ValueIsArray(preModifyValue))
                {
                    preModifyValue = ((IList)preModifyValue)[ArrayIndex];
                }

                try
                {
                    // isEquals stays true only if every target's pre-edit value matches the new
                    // one; a single differing target allows a command.
                    if (!VectorEquals((Vector3)preModifyValue, (Vector3)value))
                    {
                        isEquals = false;
                    }
                }
                catch (InvalidCastException e)
                {
                    Debug.LogError(
                        $"InvalidCastException: value = {value} [{value?.GetType()}], info.PreModifyValue = {preModifyValue} [{preModifyValue?.GetType()}]\n{e}",
                        this);
                    // A failed cast logs both values with their types and leaves the property
                    // unchanged.
                    return;
                }
            }

            PropertyValue = value;
            // A command is added only when the value actually differs from what some target had
            // before the edit.
            addCommand = addCommand && !isEquals;

            Command command = CreateModifyCommand(PropertyValue, addCommand);
            ((ICommand)command).Execute();

            if (addCommand && isTempOperation)
            {
                _lastTempCommandSaveTime = Time.unscaledTime;
                _tempCommands.Add(command);
            }
        }

        private Command CreateModifyCommand(object value, bool addCommand)
        {
            // Array members are wrapped in ChangeArrayMember with their index and element type, so
            // the command changes one element rather than the whole array.
            object actualValue = IsArrayMember
                ? new ChangeArrayMember { Value = value, ValueType = GetArrayPropertyType(), Index = ArrayIndex }
                : value;

            return
                new Evvavo.Commands.ModifyPropertyCommand(Infos,
                    actualValue,
                    InspectorPropertyFieldProxy.InvokeInspectorPropertyFieldCallback,
                    false,
                    addCommand,
                    IsArrayMember,
                    ArrayIndex,
                    true);
        }

        protected override void InitCustomPropertyField()
        {
            // Only the first target's type is checked; Vector3Int restricts the inputs to
            // integers.
            Type propertyType = Infos.First().Property.PropertyInfo.PropertyType;

            if (propertyType != null && propertyType == typeof(Vector3Int))
            {
                InputHandler.SetContentType(TMP_InputField.ContentType.IntegerNumber);
            }
            else
            {
                InputHandler.SetContentType(TMP_InputField.ContentType.Standard);
            }
        }

        public override void ModifyPropertyCallback(object value, int index = -1)
        {
            // Unity's overloaded bool check skips destroyed fields that a command callback may
            // still reach.
            if (!this)
            {
                return;
            }

            if (ValueIsArray(value))
            {
                value = ((IList)value)[ArrayIndex];
            }

            if (value is JObject jObject)
            {
                value = JsonConvert.DeserializeObject<Vector3>(jObject.ToString(), new Vector3Converter());
            }

            PropertyValue = value;

            if (PropertyValue == null)
            {
                // Null means no common value, so every axis shows "-" and the mementos match the
                // display.
                InputHandler.ShowGroupValue("-", "-", "-");
                _mementos[VectorAxis.X] = "-";
                _mementos[VectorAxis.Y] = "-";
                _mementos[VectorAxis.Z] = "-";
                return;
            }

            if (PropertyValue is Vector3 vector3)
            {
                // ToString uses the current culture, so a value shown as "1,5" under a
                // comma-decimal culture is stored as "1.5".
                _mementos[VectorAxis.X] = vector3.x.ToString().Replace(",", ".");
                _mementos[VectorAxis.Y] = vector3.y.ToString().Replace(",", ".");
                _mementos[VectorAxis.Z] = vector3.z.ToString().Replace(",", ".");
            }
            else if (PropertyValue is Vector3Int v3Int)
            {
                _mementos[VectorAxis.X] = v3Int.x.ToString().Replace(",", ".");
                _mementos[VectorAxis.Y] = v3Int.y.ToString().Replace(",", ".");
                _mementos[VectorAxis.Z] = v3Int.z.ToString().Replace(",", ".");
            }
            else
            {
                // Any other value type is shown as zero on all axes.
                _mementos[VectorAxis.X] = "0";
                _mementos[VectorAxis.Y] = "0";
                _mementos[VectorAxis.Z] = "0";
            }

            InputHandler.ShowGroupValue(_mementos[VectorAxis.X], _mementos[VectorAxis.Y], _mementos[VectorAxis.Z]);
        }

        private void OnStartEdit(TransformPart transformPart, VectorComponentInputField handler)
        {
            _valueChanged = false;

            foreach (InspectorPropertyInfo info in Infos)
            {
                // Snapshots each target's value before editing. SetFieldValue compares against
                // these snapshots to decide whether an edit changed anything.
                info.PreModifyValue = info.Property.Data?.PropertyValue.GetPropertyRealValue(ArrayIndex);

                if (info.PreModifyValue is JObject jObject)
                {
                    info.PreModifyValue =
                        JsonConvert.DeserializeObject<Vector3>(jObject.ToString(), new Vector3Converter());
                }
            }

            InputHandler.UpdateValues();

            _mementos[VectorAxis.X] = InputHandler.GetValue().x.ToString().Replace(",", ".");
            _mementos[VectorAxis.Y] = InputHandler.GetValue().y.ToString().Replace(",", ".");
            _mementos[VectorAxis.Z] = InputHandler.GetValue().z.ToString().Replace(",", ".");

            // The command is created and executed with the unedited value at edit start; OnEndEdit
            // later gives it the final value through SetNewValue.
            _propertyEditCommand = CreateModifyCommand(InputHandler.GetValue(), true);
            ((ICommand)_propertyEditCommand).Execute();
        }

        private void OnChanged(TransformPart transformPart, VectorComponentInputField handler)
        {
            _valueChanged = true;
            // Each keystroke restarts the countdown, so Update applies the value only after typing
            // pauses.
            _changeCountdown = EditorSettings.LastEditTimeOut;

            // If the edited axis is back to its memento text, the value is applied at once without
            // a command, and the memento text is redrawn.
            if (EqualsWithMemento(handler))
            {
                SetFieldValue(InputHandler.GetValue(), false, true);
                InputHandler.ShowGroupValue(_mementos[VectorAxis.X], _mementos[VectorAxis.Y],
                    _mementos[VectorAxis.Z]);
            }
        }

        private void OnEndEdit(TransformPart transformPart, VectorComponentInputField handler)
        {
            _valueChanged = false;
            // Interim commands are removed whether or not an edit was started.
            _tempCommands.ForEach(CommandsManager.RemoveCommand);
            _tempCommands.Clear();

            if (_propertyEditCommand == null)
            {
                return;
            }

            // The final value is applied without a new command; the start-edit command carries it
            // instead.
            SetFieldValue(InputHandler.GetValue(), false, false);
            ((Evvavo.Commands.ModifyPropertyCommand)_propertyEditCommand).SetNewValue(InputHandler.GetValue());
        }

        private bool EqualsWithMemento(VectorComponentInputField handler)
        {
            // The axis value is formatted in the invariant culture so it matches the "."-separated
            // mementos; for example, 1.5f gives "1.5".
            return _mementos[handler.Axis] == handler.Value.ToString(CultureInfo.InvariantCulture);
        }

        private Vector3 MementoToVector3()
        {
            return new Vector3(
                ParseAxisValue(_mementos[VectorAxis.X]),
                ParseAxisValue(_mementos[VectorAxis.Y]),
                ParseAxisValue(_mementos[VectorAxis.Z]));
        }

        private static bool VectorEquals(Vector3 a, Vector3 b)
        {
            // Compares each axis with a 0.00001 tolerance; for example, (1, 2, 3) equals
            // (1.000005, 2, 3).
            return Mathf.Abs(a.x - b.x) < 0.00001f &&
                   Mathf.Abs(a.y - b.y) < 0.00001f &&
                   Mathf.Abs(a.z - b.z) < 0.00001f;
        }

        internal static float ParseAxisValue(string value)
        {
            // Parsing goes through the shared PropertyFieldUtils parser, and the result is cast to
            // float.
            return (float)PropertyFieldUtils.Parse(value, typeof(float));
        }
    }
}
