/*
 * While the mouse is over this element the default cursor is pushed as an override; on exit every
 * override is cleared, and both steps are skipped when an attached Selectable is not interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Evvavo.DesktopEditor;

public class CanvasPointerHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Selectable _selectable;

    private void Awake()
    {
        _selectable = transform.GetComponent<Selectable>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!_selectable || (_selectable && _selectable.interactable))
        {
            CursorChanger.AddCursorOverriding(CursorChanger.Instance.Default);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_selectable || (_selectable && _selectable.interactable))
        {
            CursorChanger.ClearAndUpdateCursor();
        }
    }
}
