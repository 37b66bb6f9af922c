/*
 * Groups two vector-component fields, X and Y, under one TransformPart. It passes on their start,
 * change and end events with that part attached, so a listener can tell which vector and axis
 * changed. The setters fan out to both fields. SetValue accepts a Vector3 and reads only its x and
 * y.
 */
using System;
using TMPro;
using UnityEngine;

namespace Evvavo.DesktopEditor.UI
{
    /// <summary>
    /// Обьединяет компоненты ввода вектора
    /// </summary>
    public class Vector2InputHandler : MonoBehaviour
    {
        /// <summary>
        /// Each event carries this handler's TransformPart and the field that raised it.
        /// </summary>
        public event Action<TransformPart, VectorComponentInputField> Changed;
        public event Action<TransformPart, VectorComponentInputField> StartEdit;
        public event Action<TransformPart, VectorComponentInputField> EndEdit;

        /// <summary>
        /// Set by the owning component. It is reported unchanged in every event.
        /// </summary>
        public TransformPart TransformPart;

        [SerializeField]
        private VectorComponentInputField _xInputField;
        [SerializeField]
        private VectorComponentInputField _yInputField;

        public VectorComponentInputField XInputField
        {
            get => _xInputField;
        }
        
        public VectorComponentInputField YInputField
        {
            get => _yInputField;
        }

        /// <summary>
        /// Assigns the axes that listeners read to decide which component a field edits.
        /// </summary>
        private void Awake()
        {
            _xInputField.Axis = VectorAxis.X;
            _yInputField.Axis = VectorAxis.Y;
        }

        /// <summary>
        /// Performs initialization during each activation of the game object.
        /// </summary>
        private void OnEnable()
        {
            // Field events are forwarded only while this component is enabled.
            _xInputField.Changed += OnAnyInputChanged;
            _yInputField.Changed += OnAnyInputChanged;

            _xInputField.StartEdit += OnAnyInputStartEdit;
            _yInputField.StartEdit += OnAnyInputStartEdit;

            _xInputField.EndEdit += OnAnyInputEndEdit;
            _yInputField.EndEdit += OnAnyInputEndEdit;
        }


        private void OnDisable()
        {
            _xInputField.Changed -= OnAnyInputChanged;
            _yInputField.Changed -= OnAnyInputChanged;

            _xInputField.StartEdit -= OnAnyInputStartEdit;
            _yInputField.StartEdit -= OnAnyInputStartEdit;

            _xInputField.EndEdit -= OnAnyInputEndEdit;
            _yInputField.EndEdit -= OnAnyInputEndEdit;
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
            EndEdit?.Invoke(TransformPart, inputField);
        }

        public void SetInteractable(bool isInteractable)
        {
            _xInputField.SetInteractable(isInteractable);
            _yInputField.SetInteractable(isInteractable);
        }

        public void SetInteractableXYZ(bool xInteractable, bool yInteractable, bool zInteractable)
        {
            _xInputField.SetInteractable(xInteractable);
            _yInputField.SetInteractable(yInteractable);
        }

        /// <summary>
        /// Passes overrideValue straight to each field, with no focus check at this level.
        /// </summary>
        public void SetValue(Vector3 value, bool overrideValue = false)
        {
            _xInputField.SetValue(value.x, overrideValue);
            _yInputField.SetValue(value.y, overrideValue);
        }

        /// <summary>
        /// Writes display text only and leaves each field's Value unchanged, so GetValue returns
        /// the old numbers until UpdateValues runs.
        /// </summary>
        public void ShowGroupValue(string x, string y)
        {
            _xInputField.SetValue(x);
            _yInputField.SetValue(y);
        }

        public void ResetValue()
        {
            _xInputField.ResetValue();
            _yInputField.ResetValue();
        }

        /// <summary>
        /// Parses the current text back into Value. Text that cannot be parsed, such as "-",
        /// becomes 0.
        /// </summary>
        public void UpdateValues()
        {
            _xInputField.LoadValue();
            _yInputField.LoadValue();
        }

        /// <summary>
        /// Built from the stored Values, not from the displayed text.
        /// </summary>
        public Vector2 GetValue()
        {
            return new Vector2(_xInputField.Value, _yInputField.Value);
        }

        /// <summary>
        /// The content type is stored on each field, where its input validator reads it.
        /// </summary>
        public void SetContentType(TMP_InputField.ContentType contentType)
        {
            SetContentType(_xInputField, contentType);
            SetContentType(_yInputField, contentType);
        }

        public void SetContentType(VectorComponentInputField inputField, TMP_InputField.ContentType contentType)
        {
            inputField.ContentType = contentType;
        }
    }
}
