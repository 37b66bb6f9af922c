using UnityEngine;
using UnityEngine.EventSystems;

namespace Evvavo.DesktopEditor.UI
{
    /// <summary>
    /// This is a fix for the following EventSystem bug:
    /// https://issuetracker.unity3d.com/issues/first-click-on-button-after-a-newly-focused-window-is-not-sent-to-button
    /// </summary>
    public class EventSystemFocusFix : EventSystem
    {
        protected override void OnApplicationFocus(bool hasFocus)
        {
            // Passing true keeps the event system treating the app as focused, so the first click
            // after refocus reaches the UI.
            base.OnApplicationFocus(true); // The actual fix is to always pass true to the base class. 
        }
    }
}
