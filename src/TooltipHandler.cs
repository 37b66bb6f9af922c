/*
 * Shows the configured Text in the editor's full-name label while the pointer is over this element
 * and hides it on exit, doing nothing if the manager or its label is missing. Start is protected
 * so subclasses such as PropertyTooltipHandler can call it through base.Start.
 */
using System.Windows.Forms;
using UnityEngine;
using UnityEngine.EventSystems;
using Evvavo.DesktopEditor;

public class TooltipHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Текст, который всплывает в качестве подсказки
    /// </summary>
    public string Text;

    private bool _pointerDown;

    private EditorUIManager _editorUiManager;

    protected void Start()
    {
        _editorUiManager = FindObjectOfType<EditorUIManager>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_editorUiManager && _editorUiManager.FullNameLabel)
        {
            _editorUiManager.FullNameLabel.Show(Text);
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
