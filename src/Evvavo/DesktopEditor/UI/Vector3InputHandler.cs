/*
 * Groups the X, Y and Z vector-component fields under one TransformPart. It passes on their start,
 * change and end events with that part attached, so InspectorTransformHandler knows which vector
 * and axis was edited. The setters fan out to all three fields. SetValue leaves a focused field
 * alone unless overrideValue is set. Ending an edit removes focus from the field before listeners
 * are told.
 */
using System;
using TMPro;
using UnityEngine;

namespace Evvavo.DesktopEditor.UI
{
    /// <summary>
    /// Обьединяет компоненты ввода вектора
    /// </summary>
    public class Vector3InputHandler : MonoBehaviour
    {
        /// <summary>
        /// Each event carries this handler's TransformPart and the field that raised it.
        /// </summary>
        public event Action<TransformPart, VectorComponentInputField> Changed;
        public event Action<TransformPart, VectorComponentInputField> StartEdit;
        public event Action<TransformPart, VectorComponentInputField> EndEdit;

        /// <summary>
        /// Set by InspectorTransformHandler in its Awake.
        /// </summary>
        public TransformPart TransformPart;

        [SerializeField]
        private VectorComponentInputField _xInputField;
        [SerializeField]
        private VectorComponentInputField _yInputField;
        [SerializeField]
        private VectorComponentInputField _zInputField;

        public VectorComponentInputField XInputField
        {
            get => _xInputField;
        }
        
        public VectorComponentInputField YInputField
        {
            get => _yInputField;
        }
        
        public VectorComponentInputField ZInputField
        {
            get => _zInputField;
        }

        /// <summary>
        /// Assigns the axes that ChangeFocusedField uses to pick which component of a vector to
        /// replace.
        /// </summary>
        private void Awake()
        {
            _xInputField.Axis = VectorAxis.X;
            _yInputField.Axis = VectorAxis.Y;
            _zInputField.Axis = VectorAxis.Z;
        }

        /// <summary>
        /// Performs initialization during each activation of the game object.
        /// </summary>
        private void OnEnable()
        {
            // Field events are forwarded only while this component is enabled.
            _xInputField.Changed += OnAnyInputChanged;
            _yInputField.Changed += OnAnyInputChanged;
            _zInputField.Changed += OnAnyInputChanged;

            _xInputField.StartEdit += OnAnyInputStartEdit;
            _yInputField.StartEdit += OnAnyInputStartEdit;
            _zInputField.StartEdit += OnAnyInputStartEdit;

            _xInputField.EndEdit += OnAnyInputEndEdit;
            _yInputField.EndEdit += OnAnyInputEndEdit;
            _zInputField.EndEdit += OnAnyInputEndEdit;
        }


        private void OnDisable()
        {
            _xInputField.Changed -= OnAnyInputChanged;
            _yInputField.Changed -= OnAnyInputChanged;
            _zInputField.Changed -= OnAnyInputChanged;

            _xInputField.StartEdit -= OnAnyInputStartEdit;
            _yInputField.StartEdit -= OnAnyInputStartEdit;
            _zInputField.StartEdit -= OnAnyInputStartEdit;

            _xInputField.EndEdit -= OnAnyInputEndEdit;
            _yInputField.EndEdit -= OnAnyInputEndEdit;
            _zInputField.EndEdit -= OnAnyInputEndEdit;
        }

        private void OnAnyInputChanged(VectorComponentInputField inputField)
        {
            Changed?.Invoke(TransformPart, inputField);
        }

        private void OnAnyInputStartEdit(VectorComponentInputField inputField)
        {
            StartEdit?.Invoke(TransformPart, inputField);
        }

        private void OnAnyInputEndEdit(VectorComponentInputField inputField)
        {
            // Moves the caret to the start and deactivates the field before EndEdit listeners run,
            // so the field is no longer focused when they redraw it.
            inputField.InputField.caretPosition = 0;
            inputField.InputField.DeactivateInputField();
            EndEdit?.Invoke(TransformPart, inputField);
        }

        public void SetInteractable(bool isInteractable)
        {
            _xInputField.SetInteractable(isInteractable);
            _yInputField.SetInteractable(isInteractable);
            _zInputField.SetInteractable(isInteractable);
        }

        /// <summary>
        /// Used for spawn points, where only the Y field stays editable.
        /// </summary>
        public void SetInteractableXYZ(bool xInteractable, bool yInteractable, bool zInteractable)
        {
            _xInputField.SetInteractable(xInteractable);
            _yInputField.SetInteractable(yInteractable);
            _zInputField.SetInteractable(zInteractable);
        }

        public void SetValue(Vector3 value, bool overrideValue = false)
        {
            SetValue(_xInputField, value.x, overrideValue);
            SetValue(_yInputField, value.y, overrideValue);
            SetValue(_zInputField, value.z, overrideValue);
        }

        /// <summary>
        /// A field the user is typing in keeps its text unless overrideValue is true. The field's
        /// own editing check then applies as well.
        /// </summary>
        private void SetValue(VectorComponentInputField field, float value, bool overrideValue = false)
        {
            if (field.InputField.isFocused && !overrideValue)
            {
                return;
            }
            field.SetValue(value, overrideValue);
        }

        /// <summary>
        /// Writes display text, possibly the dash, without touching each field's Value.
        /// </summary>
        public void ShowGroupValue(string x, string y, string z)
        {
            _xInputField.SetValue(x);
            _yInputField.SetValue(y);
            _zInputField.SetValue(z);
        }

        public void ResetValue()
        {
            _xInputField.ResetValue();
            _yInputField.ResetValue();
            _zInputField.ResetValue();
        }

        /// <summary>
        /// Parses each field's text into its Value. Text that cannot be parsed becomes 0.
        /// </summary>
        public void UpdateValues()
        {
            _xInputField.LoadValue();
            _yInputField.LoadValue();
            _zInputField.LoadValue();
        }

        /// <summary>
        /// Built from the stored Values, not from the text currently shown.
        /// </summary>
        public Vector3 GetValue()
        {
            return new Vector3(_xInputField.Value, _yInputField.Value, _zInputField.Value);
        }

        public void SetContentType(TMP_InputField.ContentType contentType)
        {
            SetContentType(_xInputField, contentType);
            SetContentType(_yInputField, contentType);
            SetContentType(_zInputField, contentType);
        }

        /// <summary>
        /// The content type is stored on the field, where its validator reads it on each typed
        /// character.
        /// </summary>
        public void SetContentType(VectorComponentInputField inputField, TMP_InputField.ContentType contentType)
        {
            inputField.ContentType = contentType;
        }
    }
}
