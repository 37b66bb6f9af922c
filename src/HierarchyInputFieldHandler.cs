/*
 * Input field handler for hierarchy item names. It turns off rich text, replaces line breaks typed
 * or pasted into the name with spaces, and shows the text cursor only while the field is both
 * hovered and focused. The pointer overrides only set a flag, and Update adds or removes the
 * cursor override when that flag and the field's focus change.
 */
using System;
using Battlehub.UIControls;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Evvavo.DesktopEditor;

public class HierarchyInputFieldHandler : InputFieldHandler
{
    private bool _cursorChanged;
    private bool _cursorOn;

    private void Awake()
    {
        if(!_inputField)
        {
            _inputField = GetComponent<HierarchyInputField>();
        }
        // With rich text off, tags typed into a name appear as plain characters.
        _inputField.richText = false;
    }

    private void OnEnable()
    {
        _inputField.onValueChanged.AddListener(RemoveNewLineSymbols);
    }

    private void OnDisable()
    {
        _inputField.onValueChanged.RemoveListener(RemoveNewLineSymbols);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        _inputField.textComponent.rectTransform.offsetMax = Vector2.zero;
        _inputField.textComponent.rectTransform.offsetMin = Vector2.zero;
    }

    private void Update()
    {
        // Example: hovering an unfocused field does nothing; once it gains focus the text cursor
        // is added, and leaving the field removes it.
        if (_cursorOn && !_cursorChanged && _inputField.isFocused)
        {
            CursorChanger.AddCursorOverriding(CursorChanger.Instance.Text);
            _cursorChanged = true;
        }
        else if (!_cursorOn && _cursorChanged )
        {
            CursorChanger.RemoveCursorOverriding(CursorChanger.Instance.Text);
            _cursorChanged = false;
        }
    }
    
    private void RemoveNewLineSymbols(string value)
    {
        // Setting text raises onValueChanged again, but the new value has no newline, so the
        // repeated call changes nothing.
        if (value.Contains("\n"))
        {
            value = value.Replace('\n',' ');
            _inputField.text = value;

            var textComponent = GetComponentInChildren<TMP_Text>();
            if (textComponent)
            {
                // Turning the text component off and on again sends it through its enable path
                // with the new text.
                textComponent.enabled = false;
                textComponent.enabled = true;
            }
        }
    }
    
    /// <summary>
    /// Overrides the base so no cursor change happens here; Update applies it once the field is
    /// focused.
    /// </summary>
    public override void OnPointerEnter(PointerEventData eventData)
    {
        _cursorOn = true;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        _cursorOn = false;
    }
    
    public override void OnSelect(BaseEventData data)
    {
        lastSelectedInputField = _inputField;
    }
}
