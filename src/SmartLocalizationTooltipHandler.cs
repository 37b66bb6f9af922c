/*
 * Shows a localized tooltip in the editor's full-name label on hover and hides it on exit. The
 * text for LocalizationKey is resolved at Start and again on every language change, so hovering
 * always reads a cached string.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using Evvavo.DesktopEditor;

/// <summary>
/// Класс используется для отображения всплывающих подсказок
/// </summary>
public class SmartLocalizationTooltipHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Ключ локализации
    /// </summary>
    public string LocalizationKey;

    /// <summary>
    /// Stays null when LocalizationKey is empty, and hovering then shows nothing.
    /// </summary>
    private string _text;

    private bool _pointerDown;

    private EditorUIManager _editorUiManager;

    private void Start()
    {
        _editorUiManager = FindObjectOfType<EditorUIManager>();

        LanguageManager languageManager = LanguageManager.Instance;
        languageManager.OnChangeLanguage += OnChangeLanguage;
        // Called directly once so the text is available before any language change happens.
        OnChangeLanguage(languageManager);
    }

    /// <inheritdoc/>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_editorUiManager && _editorUiManager.FullNameLabel && !string.IsNullOrEmpty(_text))
        {
            _editorUiManager.FullNameLabel.Show(_text);
        }
    }

    /// <inheritdoc/>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (_editorUiManager && _editorUiManager.FullNameLabel)
        {
            _editorUiManager.FullNameLabel.Hide();
        }
    }

    private void OnDestroy()
    {
        // Checks HasInstance first so teardown does not reach for Instance when no manager exists.
        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }

    private void OnChangeLanguage(LanguageManager languageManager)
    {
        if (!string.IsNullOrEmpty(LocalizationKey))
        {
            _text = LanguageManager.Instance.GetTextValue(LocalizationKey);
        }
    }
}
