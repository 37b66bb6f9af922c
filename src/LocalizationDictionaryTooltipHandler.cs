/*
 * Shows the dictionary's string for the current locale in the editor's full-name label while the
 * pointer is over this element, and hides the label on exit. The manager is looked up in Start,
 * and both handlers do nothing if it or its label is missing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Evvavo.DesktopEditor;
using Evvavo.Public;

public class LocalizationDictionaryTooltipHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public LocalizationDictionary LocalizationDictionary;
    private bool _pointerDown;
    
    private EditorUIManager _editorUiManager;

    private void Start()
    {
        _editorUiManager = FindObjectOfType<EditorUIManager>();
    }

    public void OnPointerEnter (PointerEventData eventData)
    {
        if (_editorUiManager && _editorUiManager.FullNameLabel)
        {
            _editorUiManager.FullNameLabel.Show(LocalizationDictionary.GetCurrentLocale());
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_editorUiManager && _editorUiManager.FullNameLabel)
        {
            _editorUiManager.FullNameLabel.Hide();
        }
    }
}
