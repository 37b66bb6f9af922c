/*
 * Extends the basic show/hide window with a shared static registry and on-screen clamping.
 * Initialising adds the window to AllWindows and caches its RectTransform, showing pulls the whole
 * window back inside the screen, and any pointer press inside it raises it above its sibling
 * windows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evvavo.DesktopEditor.UI
{
    public abstract class BaseWindow : UiWindow, IPointerDownHandler
    {
        public RectTransform RectTransform { get; protected set; }
        
        public static readonly List<BaseWindow> AllWindows = new List<BaseWindow>();
            
        protected override void InitWindow()
        {
            AllWindows.Add(this);
            RectTransform = (RectTransform) transform;
            base.InitWindow();
        }

        protected override void ShowWindow()
        {
            base.ShowWindow();
            // Clamping runs after activation, so a window reopened at a stale position is pulled
            // back inside the screen.
            WindowUtils.ConstraintWindowBordersOnScreen(RectTransform);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            SetOnTop();
        }
    }
}
