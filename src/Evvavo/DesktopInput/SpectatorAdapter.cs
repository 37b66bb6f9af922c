/*
 * Assembles the spectator SDKAdapter from desktop appearance, input, interaction and pointer
 * parts, a spectator player controller and universal pointable and tooltip factories, and passes
 * null as the last base argument.
 */
using Evvavo.PlatformAdapter;
using Evvavo.SDK;

namespace Evvavo.DesktopInput
{
    public class SpectatorAdapter : SDKAdapter
    {
        public SpectatorAdapter() : base(
            new DesktopPlayerAppearance(),
            new DesktopControllerInput(),
            new DesktopObjectInteraction(),
            new DesktopControllerInteraction(),
            new SpectatorPlayerController(),
            new DesktopPointerController(),
            new ComponentFactory<PointableObject, UniversalPointableObject>(),
            new ComponentWrapFactory<Tooltip, UniversalTooltip, TooltipObject>(),
            null
        )
        {
        }
    }
}
