/*
 * Base handler for TMP input fields. It shows the text cursor on hover, records the last selected
 * field in a static shared by all instances so AnyIsFocused can report whether any field is taking
 * typing, zeroes the text rect offsets on deselect, and selects all text on a double click.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using Evvavo.DesktopEditor;

public class InputFieldHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IPointerDownHandler
{
    /// <summary>
    /// False before any field is selected and after the last selected one loses focus.
    /// </summary>
    public static bool AnyIsFocused => (lastSelectedInputField && lastSelectedInputField.isFocused);
    
    private const float DoubleClickTime = 0.45f;

    [SerializeField]
    [HideInInspector] 
    protected TMP_InputField _inputField;
    /// <summary>
    /// Shared by every handler, so a later selection replaces the earlier one.
    /// </summary>
    protected static TMP_InputField lastSelectedInputField;
    
    private float _lastClickTime = 0f;

    private void Awake()
    {
        if(!_inputField)
        {
            _inputField = GetComponent<TMP_InputField>();
        }
    }
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        CursorChanger.AddCursorOverriding(CursorChanger.Instance.Text);
    }
    
    public virtual void OnPointerExit(PointerEventData eventData)
    {
        CursorChanger.RemoveCursorOverriding(CursorChanger.Instance.Text);
    }
    
    public virtual void OnSelect(BaseEventData data)
    {
        lastSelectedInputField = _inputField;
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
        // Zero offsets make the text rect fill its parent again after deselection.
        _inputField.textComponent.rectTransform.offsetMax = Vector2.zero;
        _inputField.textComponent.rectTransform.offsetMin = Vector2.zero;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Example: clicks at 10.00 and 10.30 seconds give 0.30, below 0.45, so the whole text from
        // 0 to its length is selected.
        float timeSinceClick = Time.time - _lastClickTime;
        if (timeSinceClick < DoubleClickTime)
        {
            _inputField.selectionAnchorPosition = 0;
            _inputField.selectionFocusPosition = _inputField.text.Length;
        }
        _lastClickTime = Time.time;
    }
}
