/*
 * Window base that sets a static flag while a modal window is shown and clears it on hide. The
 * flag is a single shared bool rather than a count.
 */
namespace Evvavo.DesktopEditor.UI
{
    public class ModalWindow : UiWindow
    {
        public static bool IsModalWindowActive;

        protected override void ShowWindow()
        {
            IsModalWindowActive = true;
            base.ShowWindow();
        }

        public override void HideWindow()
        {
            IsModalWindowActive = false;
            base.HideWindow();
        }
    }
}
