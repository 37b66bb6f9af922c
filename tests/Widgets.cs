/*
 * Checks that a loading icon rotates clockwise in whole steps over simulated frames, and that
 * window helpers pull a far-off window back onto the screen by its borders or by its center.
 */
using Evvavo.DesktopEditor.UI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class Widgets
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so Player is reset before every test.
        /// </summary>
        public Widgets() => Player.Reset();

        [Fact]
        public void LoadingIconTurnsInWholeStepsClockwise()
        {
            var icon = new GameObject("Icon", typeof(RectTransform)).AddComponent<LoadingOverlayIcon>();
            icon.RotationDuration = 1.2f;
            Player.Frames(6);
            // 6 frames of 1/60 s: progress 1/12 of a turn = 30 degrees, one whole 30 degree step.
            Assert.Equal(330f, icon.transform.localEulerAngles.z, 2);
        }

        [Fact]
        public void WindowIsKeptOnScreen()
        {
            var window = (RectTransform)new GameObject("Window", typeof(RectTransform)).transform;
            window.sizeDelta = new Vector2(400f, 300f);
            window.anchoredPosition = new Vector2(5000f, -5000f);
            WindowUtils.ConstraintWindowBordersOnScreen(window);
            // 760 and -390 are 960 and 540 less half of the 400 by 300 size, so the edges stop at
            // the limit.
            Assert.Equal(new Vector2(760f, -390f), window.anchoredPosition);
            window.anchoredPosition = new Vector2(5000f, 0f);
            WindowUtils.ConstraintWindowCenterOnScreen(window);
            // Only the center is held back here, so x stops at 960 itself.
            Assert.Equal(new Vector2(960f, 0f), window.anchoredPosition);
        }
    }
}
