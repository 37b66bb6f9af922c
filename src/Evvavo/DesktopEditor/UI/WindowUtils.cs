/*
 * Clamps a window's anchored position against half the screen size, treating that position as an
 * offset from the screen centre in screen pixels. One helper keeps the whole rectangle inside the
 * screen using half its sizeDelta, and the other keeps only its anchor point inside.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor.UI
{
    public static class WindowUtils
    {
        private static Vector2 HalfScreenSize => 0.5f * new Vector2(Screen.width, Screen.height);
        public static void ConstraintWindowBordersOnScreen(RectTransform rectTransform)
        {
            Vector2 rectAnchoredPosition = rectTransform.anchoredPosition;
            Vector2 rectHalf = 0.5f * rectTransform.sizeDelta;
            // For example, on a 1920 pixel wide screen a 400 pixel wide window has x clamped to
            // the range -760 to 760.
            rectAnchoredPosition.x = Mathf.Clamp(rectAnchoredPosition.x, -HalfScreenSize.x + rectHalf.x, HalfScreenSize.x - rectHalf.x);
            rectAnchoredPosition.y = Mathf.Clamp(rectAnchoredPosition.y, -HalfScreenSize.y + rectHalf.y, HalfScreenSize.y - rectHalf.y);
            rectTransform.anchoredPosition = rectAnchoredPosition;
        }

        public static void ConstraintWindowCenterOnScreen(RectTransform rectTransform)
        {
            Vector2 rectAnchoredPosition = rectTransform.anchoredPosition;
            // For example, on a 1920x1080 screen the point stays within -960 to 960 horizontally
            // and -540 to 540 vertically.
            rectAnchoredPosition.x = Mathf.Clamp(rectAnchoredPosition.x, -HalfScreenSize.x, HalfScreenSize.x);
            rectAnchoredPosition.y = Mathf.Clamp(rectAnchoredPosition.y, -HalfScreenSize.y, HalfScreenSize.y);
            rectTransform.anchoredPosition = rectAnchoredPosition;
        }
    }
}
