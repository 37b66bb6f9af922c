/*
 * Three toggle states, On, Off and Undefined, with On as the default value 0.
 */
namespace Evvavo.DesktopEditor.UI
{
    public enum InspectorToggleState
    {
        On,
        Off,
        Undefined
    }
}
