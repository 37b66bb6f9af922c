/*
 * Wraps one TMP input field that edits a single vector axis. It keeps a float Value, parsed with
 * the invariant culture, and raises Changed only when the parsed number actually differs.
 * Selecting the field raises StartEdit and marks it as being edited, which blocks non-override
 * SetValue calls until the edit ends. Program writes use SetTextWithoutNotify, so they never call
 * OnValueChanged again. A lone "-" is treated as an unfinished number or a mixed-value marker and
 * is skipped.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    /// <summary>
    /// Компонент ввода компоненты вектора
    /// </summary>
    public class VectorComponentInputField : MonoBehaviour
    {
        public event Action<VectorComponentInputField> Changed;
        public event Action<VectorComponentInputField> StartEdit;
        public event Action<VectorComponentInputField> EndEdit;

        [SerializeField]
        private TMP_InputField _inputField;

        public VectorAxis Axis;
        /// <summary>
        /// The last accepted number. It can differ from the text while group text is shown.
        /// </summary>
        public float Value;
        public TMP_InputField InputField => _inputField;

        /// <summary>
        /// True from select until end edit. While true, SetValue without overrideValue is ignored.
        /// </summary>
        private bool _isValueChanging;

        public TMP_InputField.ContentType ContentType { get; set; }
        
        /// <summary>
        /// Performs initialization during each activation of the game object.
        /// </summary>
        private void OnEnable()
        {
            // Listeners are attached only while this component is enabled.
            _inputField.onValueChanged.AddListener(OnValueChanged);
            _inputField.onSelect.AddListener(OnStartEdit);
            _inputField.onEndEdit.AddListener(OnEndEdit);
            _inputField.onValidateInput += OnValidateInput;
        }

        private void OnDisable()
        {
            _inputField.onValueChanged.RemoveListener(OnValueChanged);
            _inputField.onSelect.RemoveListener(OnStartEdit);
            _inputField.onEndEdit.RemoveListener(OnEndEdit);
            _inputField.onValidateInput -= OnValidateInput;
        }

        /// <summary>
        /// Установить доступность ввода
        /// </summary>
        /// <param name="isInteractable">Доступен ли ввод</param>
        public void SetInteractable(bool isInteractable)
        {
            _inputField.interactable = isInteractable;
        }

        /// <summary>
        /// Вызывается при изменении значения поля ввода компоненнты вектора.
        /// </summary>
        /// <param name="input">Введенный текст.</param>
        private void OnValueChanged(string input)
        {
            // Turns commas into dots and collapses a doubled dot, so "1,5" and "1..5" both parse
            // as 1.5.
            string validatedInput = ValidateText(input);

            if (validatedInput == "-")
            {
                return;
            }

            // Text of eight or more characters with no dot is rejected, and the text is restored
            // from Value. For example, "12345678" reverts to the previous number.
            if (validatedInput.Length >= 8 && validatedInput.IndexOf('.') < 0)
            {
                ValueToInputField(_inputField, Value);
                return;
            }

            // The caret position is saved before the text is written back, so it can be restored
            // afterwards.
            int stringPosition = _inputField.stringPosition;

            // Fires Changed only when parsing succeeds and the number moves by more than Epsilon,
            // so typing "1.50" after "1.5" raises nothing.
            if (TryParseFloat(validatedInput, out float result) && Mathf.Abs(Value - result) > Mathf.Epsilon)
            {
                Value = result;
                Changed?.Invoke(this);
            }
            else
            {
                return;
            }

            // Writes back the typed text, which may still contain a comma, while Value holds the
            // parsed number.
            _inputField.SetTextWithoutNotify(input);
            _inputField.stringPosition = stringPosition;
        }

        /// <summary>
        /// Установить значение ввода
        /// </summary>
        /// <param name="value">Значение</param>
        /// <param name="overrideValue">Принудительно вводить значение</param>
        public void SetValue(float value, bool overrideValue = false)
        {
            // Ignored while the user is editing, unless overrideValue is set.
            if (!_isValueChanging || overrideValue)
            {
                Value = value;
                ValueToInputField(_inputField, Value);
            }
        }
        
        /// <summary>
        /// Display text only. Value stays as it was.
        /// </summary>
        public void SetValue(string value)
        {
            _inputField.SetTextWithoutNotify(value);
        }

        public void ResetValue()
        {
            _inputField.SetTextWithoutNotify(string.Empty);
        }

        /// <summary>
        /// Вызывается при начале редактирования поля ввода компоненты вектора.
        /// </summary>
        /// <param name="input">Введенный текст.</param>
        private void OnStartEdit(string input)
        {
            // Selecting a field that shows the dash raises no StartEdit and leaves it not marked
            // as editing.
            if (NeedSkip(ref input))
            {
                return;
            }

            _isValueChanging = true;
            StartEdit?.Invoke(this);
        }

        /// <summary>
        /// Вызывается при окончании изменении текста в поле ввода компоненты вектора.
        /// </summary>
        /// <param name="input">Введенный текст.</param>
        private void OnEndEdit(string input)
        {
            // Skips only when the text is "-" and no edit was started, so an untouched mixed-value
            // dash stays on screen.
            if (NeedSkip(ref input) && !_isValueChanging)
            {
                return;
            }

            // An emptied field counts as 0 and raises Changed before EndEdit. For example,
            // clearing "3.2" and leaving the field applies 0 and shows "0".
            if (string.IsNullOrEmpty(_inputField.text))
            {
                Value = 0;
                Changed?.Invoke(this);
            }

            // Rewrites the text in Value's invariant form, which replaces any comma the user
            // typed.
            ValueToInputField(_inputField, Value);
            EndEdit?.Invoke(this);
            _isValueChanging = false;
        }

        /// <summary>
        /// Вызывается при изменении, или добавлении компонента в режиме редактирования.
        /// </summary>
        private void Reset()
        {
            // Runs in the Unity editor when the component is added or reset, and finds the child
            // input field.
            _inputField = GetComponentInChildren<TMP_InputField>();
        }

        /// <summary>
        /// Blank or unparsable text sets Value to 0.
        /// </summary>
        public void LoadValue()
        {
            if (TryParseFloat(_inputField.text, out float value))
            {
                Value = value;
            }
            else
            {
                Value = 0;
            }
        }

        public override string ToString()
        {
            return $"{gameObject.name} = {Value}";
        }

        private static string ValidateText(string value)
        {
            return value.Replace(',', '.').Replace("..", ".");
        }

        private static bool TryParseFloat(string text, out float value)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                value = 0;
                return false;
            }

            // Allows only surrounding spaces, a leading sign and a decimal point. Thousands
            // separators and exponents fail, so "1,000" and "1e3" do not parse.
            return float.TryParse(text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value);
            
        }

        /// <summary>
        /// Moves the caret to the end of a focused field so the user keeps typing after the new
        /// number.
        /// </summary>
        private static void ValueToInputField(TMP_InputField field, float value)
        {
            field.SetTextWithoutNotify(value.ToString(CultureInfo.InvariantCulture));
            
            if (field.isFocused)
            {
                field.caretPosition = field.text.Length;
            }
        }

        /// <summary>
        /// Each typed character is checked against this field's current ContentType.
        /// </summary>
        private char OnValidateInput(string text, int charIndex, char addedChar)
        {
            return PropertyFieldUtils.ValidateInput(text, charIndex, addedChar, ContentType, _inputField);
        }
        
        /// <summary>
        /// Matches only the exact single "-" that InspectorTransformHandler uses for mixed values
        /// and that a user types when starting a negative number.
        /// </summary>
        private static bool NeedSkip(ref string input)
        {
            return input == "-";
        }
    }
}
