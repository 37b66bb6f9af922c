/*
 * Dropdown entry carrying the platform mode it selects.
 */
using System;

namespace Evvavo
{
    [Serializable]
    public class PlatformModeDropdownItem : LocalizedDropdownItem
    {
        public PlatformMode TargetPlatformMode;
    }
}
