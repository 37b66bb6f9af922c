/*
 * Callback signature that takes a single PopupWindowArgs argument and returns nothing.
 */
namespace Battlehub.UIControls
{
    public delegate void PopupWindowAction(PopupWindowArgs args);
}
