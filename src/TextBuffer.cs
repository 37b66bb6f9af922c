/*
 * Copies text from the focused TextMesh Pro input field to the system clipboard through a shared
 * IMGUI TextEditor, which also performs pasting. AddToBuffer picks the text, loads it into the
 * editor, and selects all of it before CopyRawText writes the selection out.
 */
using System;
using TMPro;
using UnityEngine;

public static class TextBuffer
{
    public static TextEditor _textEditor = new TextEditor();

    public static void AddToBuffer()
    {
        TMP_InputField[] inputFields = UnityEngine.Object.FindObjectsOfType<TMP_InputField>();
        if (inputFields.Length == 0)
            return;
        TMP_InputField focusedField = null;
        foreach (TMP_InputField inputField in inputFields)
        {
            if (inputField.isFocused)
            {
                focusedField = inputField;
                break;
            }
        }

        if (focusedField == null)
        {
            return;
        }

        // Anchor and focus can come in either order; anchor 7 and focus 3 give 4 characters copied
        // from index 3. An empty or full selection copies the whole text.
        int selectionLength = Mathf.Abs(focusedField.selectionAnchorPosition - focusedField.selectionFocusPosition);
        if (selectionLength == 0 || selectionLength == focusedField.text.Length)
        {
            _textEditor.text = focusedField.text;
        }
        else
        {
            char[] sourceChars = focusedField.text.ToCharArray();
            char[] selectedChars = new char[selectionLength];
            int sourceIndex = Mathf.Min(focusedField.selectionAnchorPosition, focusedField.selectionFocusPosition);
            Array.Copy(sourceChars, sourceIndex, selectedChars, 0, selectionLength);
            _textEditor.text = TMPro.TMPro_ExtensionMethods.ArrayToString(selectedChars);
        }
        _textEditor.SelectAll();
        CopyRawText();
    }

    private static void CopyRawText()
    {
        // Nothing is copied for an empty selection, such as empty text after SelectAll, or for a
        // password field.
        if (_textEditor.selectIndex == _textEditor.cursorIndex || _textEditor.isPasswordField)
        {
            return;
        }
        GUIUtility.systemCopyBuffer = _textEditor.SelectedText;
    }

    public static void Paste()
    {
        _textEditor.Paste();
    }
}
