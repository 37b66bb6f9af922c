/*
 * Names where a dragged item lands relative to the drop target, or None for no placement.
 */
namespace Battlehub.UIControls
{
    public enum ItemDropAction
    {
        None,
        SetLastChild,
        SetPrevSibling,
        SetNextSibling,
    }
}
