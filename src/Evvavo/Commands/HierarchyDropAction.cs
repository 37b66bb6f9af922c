/*
 * Three hierarchy drop placements, last child, next sibling and previous sibling, with no None
 * value.
 */
namespace Evvavo.Commands
{
    public enum HierarchyDropAction
    {
        SetLastChild,
        SetNextSibling,
        SetPrevSibling,
    }
}
