/*
 * Abstract component base for controllers: subclasses alone set ForcedGrab and implement the
 * forced release operations.
 */
using UnityEngine;

namespace Evvavo.NettleDeskPlayer
{
    public abstract class NettleDeskControllerBase : MonoBehaviour
    {
        public bool ForcedGrab { get; protected set; } = false;

        public abstract void ForceDrop();
        public abstract void ForceUnUse();
        public abstract void ForceUnTouch();
    }
}
