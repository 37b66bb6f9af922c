/*
 * Swaps the mouse cursor while the pointer is over this UI element. Entering adds a cursor
 * override for the shape chosen in Hover, and leaving calls ClearAndUpdateCursor rather than
 * removing only that override.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Evvavo.DesktopEditor;

public class PointerHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public enum Pointer{
        Default,
        Eye,
        Grab,
        Grabbing,
        Pointer,
        Zoom,
        Text,
        HorizontalResize,
        VerticalResize
    }

    public Pointer Hover;

    public void OnPointerEnter(PointerEventData eventData)
    {
        CursorChanger.AddCursorOverriding(GetCursorData(Hover));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        CursorChanger.ClearAndUpdateCursor();
    }

    /// <summary>
    /// Maps each shape to the matching cursor on the CursorChanger singleton; values outside the
    /// enum, such as a cast integer, fall back to Default.
    /// </summary>
    public CursorData GetCursorData(Pointer pointer)
    {
        switch (pointer)
        {
            case(Pointer.Default):
                return CursorChanger.Instance.Default;
            case(Pointer.Eye):
                return CursorChanger.Instance.Eye;
            case(Pointer.Grab):
                return CursorChanger.Instance.Grab;
            case(Pointer.Grabbing):
                return CursorChanger.Instance.Grabbing;
            case(Pointer.Pointer):
                return CursorChanger.Instance.Pointer;
            case(Pointer.Zoom):
                return CursorChanger.Instance.Zoom;
            case(Pointer.Text):
                return CursorChanger.Instance.Text;
            case(Pointer.HorizontalResize):
                return CursorChanger.Instance.HorizontalResize;
            case(Pointer.VerticalResize):
                return CursorChanger.Instance.VerticalResize;
            default:
                return CursorChanger.Instance.Default;
        }
    }
}
