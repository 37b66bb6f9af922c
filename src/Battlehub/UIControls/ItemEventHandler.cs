/*
 * Callback signature for item events that carries the sending ItemContainer and Unity pointer
 * data.
 */
using UnityEngine.EventSystems;

namespace Battlehub.UIControls
{
    public delegate void ItemEventHandler(ItemContainer sender, PointerEventData eventData);
}
