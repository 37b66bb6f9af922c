/*
 * Exposes the module's cached left-mouse pointer data; returns false if none exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EvvavoStandaloneInputModule : StandaloneInputModule
{
    public bool TryGetPointerData(out PointerEventData pointerEventData)
    {
        return this.m_PointerData.TryGetValue(kMouseLeftId, out pointerEventData);
    }
}
