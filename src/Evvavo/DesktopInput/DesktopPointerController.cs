/*
 * A desktop pointer controller whose manager factory creates DesktopPointerManager instances. On
 * Init, a manager registers itself as both the right and the left manager of the InputAdapter's
 * pointer controller, and it ignores any request to flag a menu as open or to show the UI pointer.
 */
using Evvavo.PlatformAdapter;
using Evvavo.UI;

namespace Evvavo.DesktopInput
{
    public class DesktopPointerController : PointerController
    {
        public DesktopPointerController()
        {
            Managers = new ComponentWrapFactory<PointerManager, DesktopPointerManager, DesktopPointerControllerComponent>();
        }

        /// <summary>
        /// The setter ignores the value it is given.
        /// </summary>
        public override bool IsMenuOpened { set { } }

        public class DesktopPointerManager : PointerManager, IInitializable<DesktopPointerControllerComponent>
        {
            private bool _isMenuOpened;
            private bool _showUiPointer;
            
            public override bool IsMenuOpened
            {
                get => _isMenuOpened;
                // Any assignment stores false, and nothing else sets the field, so the getter
                // always returns false.
                set => _isMenuOpened = false;
            }
            
            public override bool ShowUIPointer
            {
                get => _showUiPointer;
                // Like IsMenuOpened, this always stays false.
                set => _showUiPointer = false;
            }
            
            public void Init(DesktopPointerControllerComponent monoBehaviour)
            {
                // One manager serves both hands.
                InputAdapter.Instance.PointerController.SetRightManager(this);
                InputAdapter.Instance.PointerController.SetLeftManager(this);
            }
        }
    }
}
