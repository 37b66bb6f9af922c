/*
 * Switches to the pointer cursor while the mouse is over this element through CursorChanger's add
 * and remove overriding calls; if a Selectable sits on the same object, this happens only while
 * that Selectable is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Evvavo.DesktopEditor;

public class ButtonPointerHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Selectable _selectable;

    private void Awake()
    {
        _selectable = transform.GetComponent<Selectable>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // An element without a Selectable is treated as always interactable.
        if (!_selectable || (_selectable && _selectable.interactable))
        {
            CursorChanger.AddCursorOverriding(CursorChanger.Instance.Pointer);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_selectable || (_selectable && _selectable.interactable))
        {
            CursorChanger.RemoveCursorOverriding(CursorChanger.Instance.Pointer);
        }
    }
}
