/*
 * Edits a Vector2 or Vector2Int property shared by one or more inspected objects through a
 * two-axis Vector2InputHandler. The flow matches TextPropertyField: starting an edit captures the
 * pre-edit values and executes one session command. Changes are applied once a countdown of
 * unscaled time runs out, sometimes recording temporary commands. Ending the edit removes those
 * temporary commands and writes the final vector into the session command. Values stored as
 * JObject are turned into Vector2 before any comparison. Per-axis memento strings hold the last
 * shown text, and Vector2Int targets get their axes rounded before a command is built.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.Commands;
using Evvavo.DesktopEditor.Commands;
using EvvavoCommand = Evvavo.DesktopEditor.Commands.Command;
using WanzyeeStudio.Json;
using CommandsManager = Evvavo.DesktopEditor.Commands.CommandsManager;

namespace Evvavo.DesktopEditor.UI
{
    [RequireComponent(typeof(Vector2InputHandler))]
    public class Vector2PropertyField : InspectorPropertyField
    {
        public Selectable ValueContainer;
        public Vector2InputHandler InputHandler;

        /// <summary>
        /// Holds the last shown text for each axis, always with a dot separator, or "-" for each
        /// axis when there is no value.
        /// </summary>
        private readonly Dictionary<VectorAxis, string> _mementos = new()
        {
            {VectorAxis.X, string.Empty},
            {VectorAxis.Y, string.Empty}
        };
        private readonly List<EvvavoCommand> _tempCommands = new ();

        private EvvavoCommand _propertyEditCommand;
        private float _changeCountdown;
        private float _lastTempCommandSaveTime;
        private bool _valueChanged;

        protected override void Reset()
        {
            base.Reset();
            
            // Searches children including inactive ones, so a disabled handler is still found;
            // Awake repeats this when the reference is empty.
            InputHandler = GetComponentInChildren<Vector2InputHandler>(true);
        }

        private void Awake()
        {
            if (!InputHandler)
            {
                InputHandler = GetComponentInChildren<Vector2InputHandler>(true);
            }
        }

        private void Update()
        {
            if (_valueChanged == false)
            {
                return;
            }
            
            _changeCountdown = Mathf.Max(_changeCountdown - Time.unscaledDeltaTime, 0);
            
            // Unlike the text field, changes wait here until no edit has come for
            // EditorSettings.LastEditTimeOut seconds.
            if (_changeCountdown > Mathf.Epsilon)
            {
                return;
            }
            
            _valueChanged = false;
            // Values are read from the handler's inputs before GetValue, so the typed text is what
            // gets applied.
            InputHandler.UpdateValues();

            // A new temporary command is recorded only when the last one is older than the
            // timeout.
            bool tempCommand = ((Time.unscaledTime - _lastTempCommandSaveTime) > EditorSettings.LastEditTimeOut);

            SetFieldValue(InputHandler.GetValue(), tempCommand, true);
            UpdateInfosStartValues();
        }

        private void OnEnable()
        {
            // Each subscription is undone in OnDisable, so a field that is disabled and enabled
            // again is not subscribed twice.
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

        protected override void SetFieldValue(object value) => SetFieldValue(value, false, false);

        private void SetFieldValue(object value, bool addCommand, bool isTempOperation)
        {
            // && binds tighter than ||, so a null value is always rejected, while a vector within
            // tolerance of the current one is rejected only when no command is requested; the
            // handler then shows the memento values again.
            if (value == null || PropertyValue != null && VectorEquals(ToVector2(PropertyValue), ToVector2(value)) && !addCommand)
            {
                InputHandler.SetValue(MementoToVector2(), false);
                return;
            }

            bool commandIsNotEdited = true;

            foreach (InspectorPropertyInfo info in Infos)
            {
                info.PreviousValue = PropertyValue ?? info.Property.Data?.PropertyValue.GetPropertyRealValue(-1);
                // A missing pre-edit value compares as Vector2.zero.
                object preModifyValue = info.PreModifyValue ?? Vector2.zero;
                // Stored values can be JObjects, so they are deserialized with Vector2Converter
                // before any comparison.
                if (info.PreModifyValue is Newtonsoft.Json.Linq.JObject jObject)
                {
                    preModifyValue = JsonConvert.DeserializeObject<Vector2>(jObject.ToString(), new Vector2Converter());
                }

                switch (value)
                {
                    case Newtonsoft.Json.Linq.JObject jsonObject:
                        value = JsonConvert.DeserializeObject<Vector2>(jsonObject.ToString(), new Vector2Converter());
                        break;
                }

                // When the pre-edit value is a whole array, only this field's element is compared.
                if (ValueIsArray(preModifyValue))
                {
                    preModifyValue = ((IList) preModifyValue)[ArrayIndex];
                }

                // A value that is neither a Vector2 nor a Vector2Int makes the cast fail; the
                // error is logged and nothing is applied.
                try
                {
                    if (!VectorEquals(ToVector2(preModifyValue), ToVector2(value)))
                    {
                        commandIsNotEdited = false;
                    }
                }
                catch (System.InvalidCastException e)
                {
                    Debug.LogError($"InvalidCastException: value = {value} [{value?.GetType()}], info.PreModifyValue = {preModifyValue} [{preModifyValue?.GetType()}]\n{e}", this);

                    // The return happens before PropertyValue is set, so nothing is applied to any
                    // object.
                    return;
                }
            }
            
            PropertyValue = value;
            // A requested command is dropped when the new vector matches every object's pre-edit
            // value within 0.00001 on each axis.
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
            // For example, (1.6, -2.4) reaches a Vector2Int property as (2, -2).
            value = ToPropertyValue(value);
            object modifyValue = IsArrayMember ? new ChangeArrayMember {Value = value, ValueType = GetArrayPropertyType(), Index = ArrayIndex} : value;

            return new ModifyPropertyCommand(Infos, modifyValue, InspectorPropertyFieldProxy.InvokeInspectorPropertyFieldCallback, false, addCommand, IsArrayMember, ArrayIndex, true);
        }

        protected override void InitCustomPropertyField()
        {
            System.Type type = System.Linq.Enumerable.First(Infos).Property.PropertyInfo.PropertyType;

            // Vector2Int inputs accept integers only; every other type uses standard input.
            if (type == typeof(Vector2Int))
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
            if (!this)
            {
                return;
            }

            if (ValueIsArray(value))
            {
                // Only the element at ArrayIndex is shown when the whole array arrives.
                value = ((IList) value)[ArrayIndex];
            }

            switch (value)
            {
                case Newtonsoft.Json.Linq.JObject jObject:
                    value = JsonConvert.DeserializeObject<Vector2>(jObject.ToString(), new Vector2Converter());
                    break;
            }

            PropertyValue = value;

            if (PropertyValue == null)
            {
                InputHandler.ShowGroupValue("-", "-");
                _mementos[VectorAxis.X] = "-";
                _mementos[VectorAxis.Y] = "-";
                return;
            }
            
            switch (PropertyValue)
            {
                case Vector2 vector2:
                    _mementos[VectorAxis.X] = vector2.x.ToString().Replace(",", ".");
                    _mementos[VectorAxis.Y] = vector2.y.ToString().Replace(",", ".");
                    break;
                case Vector2Int vector2Int:
                    _mementos[VectorAxis.X] = vector2Int.x.ToString().Replace(",", ".");
                    _mementos[VectorAxis.Y] = vector2Int.y.ToString().Replace(",", ".");
                    break;
                default:
                    // Any value that is neither Vector2 nor Vector2Int is shown as zero on both
                    // axes.
                    _mementos[VectorAxis.X] = "0";
                    _mementos[VectorAxis.Y] = "0";
                    break;
            }
            
            // The mementos are parsed with the invariant culture, as they keep a dot decimal
            // separator.
            if(float.TryParse(_mementos[VectorAxis.X], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float xNewValue) && float.TryParse(_mementos[VectorAxis.Y], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float yNewValue))
            {
                // The handler receives a Vector3 whose z is 0.
                InputHandler.SetValue(new Vector3(xNewValue, yNewValue), true);
            }
        }
        
        private void OnStartEdit(TransformPart transformPart, VectorComponentInputField handler)
        {
            _valueChanged = false;
            
            foreach (InspectorPropertyInfo info in Infos)
            {
                // The pre-edit value is read at index -1, which is the whole stored value even for
                // array members; SetFieldValue picks the element later.
                info.PreModifyValue = info.Property.Data?.PropertyValue.GetPropertyRealValue(-1);
                if (info.PreModifyValue is Newtonsoft.Json.Linq.JObject jObject)
                {
                    info.PreModifyValue = JsonConvert.DeserializeObject<Vector2>(jObject.ToString(), new Vector2Converter());
                }
            }

            // The handler's inputs are read before GetValue, so the mementos and the session
            // command start from what the inputs hold.
            InputHandler.UpdateValues();

            _mementos[VectorAxis.X] = InputHandler.GetValue().x.ToString().Replace(",", ".");
            _mementos[VectorAxis.Y] = InputHandler.GetValue().y.ToString().Replace(",", ".");
            _propertyEditCommand = CreateModifyCommand(InputHandler.GetValue(), true);
            _propertyEditCommand.Execute();
        }

        private void OnChanged(TransformPart transformPart, VectorComponentInputField handler)
        {
            _valueChanged = true;
            _changeCountdown = EditorSettings.LastEditTimeOut;
            

            // When the edited axis is back to its starting text, the change is applied at once and
            // the memento texts are shown again.
            if (EqualsWithMemento(handler))
            {
                SetFieldValue(InputHandler.GetValue(), false, true);
                InputHandler.ShowGroupValue(_mementos[VectorAxis.X], _mementos[VectorAxis.Y]);
            }
        }

        private void OnEndEdit(TransformPart transformPart, VectorComponentInputField handler)
        {
            _valueChanged = false;
            
            // The temporary commands are removed first, so only the session command covers the
            // whole edit.
            _tempCommands.ForEach(CommandsManager.RemoveCommand);
            _tempCommands.Clear();

            if (_propertyEditCommand == null)
            {
                return;
            }
            
            // The vector is applied without a command, and the session command takes the converted
            // value as its new value.
            SetFieldValue(InputHandler.GetValue(), false, false);
            ((ModifyPropertyCommand)_propertyEditCommand).SetNewValue(ToPropertyValue(InputHandler.GetValue()));
        }

        /// <summary>
        /// Only the axis that raised the event is compared, using invariant formatting to match the
        /// dot separator in the mementos.
        /// </summary>
        private bool EqualsWithMemento(VectorComponentInputField handler) => _mementos[handler.Axis] == handler.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);

        private Vector2 MementoToVector2() => new Vector2(ParseFloat(_mementos[VectorAxis.X]), ParseFloat(_mementos[VectorAxis.Y]));

        /// <summary>
        /// Each axis must differ by less than 0.00001, so (1, 2) and (1.000005, 2) count as equal.
        /// </summary>
        private static bool VectorEquals(Vector2 a, Vector2 b) => Mathf.Abs(a.x - b.x) < 0.00001f && Mathf.Abs(a.y - b.y) < 0.00001f;

        /// <summary>
        /// A Vector2Int property, or an element of a Vector2Int array, takes the axes rounded to
        /// whole numbers; other values are handed on as they are.
        /// </summary>
        private object ToPropertyValue(object value)
            => value is Vector2 vector && (IsArrayMember ? GetArrayPropertyType() : System.Linq.Enumerable.First(Infos).Property.PropertyInfo.PropertyType) == typeof(Vector2Int) ? Vector2Int.RoundToInt(vector) : value;

        /// <summary>
        /// Any value that is not a Vector2Int is cast straight to Vector2, which throws
        /// InvalidCastException for other types.
        /// </summary>
        private static Vector2 ToVector2(object value) => value is Vector2Int vector2Int ? new Vector2(vector2Int.x, vector2Int.y) : (Vector2) value;

        internal static float ParseFloat(string value) => (float)PropertyFieldUtils.Parse(value, typeof(float));
    }
}
