/*
 * Base asset type for the editor camera tools. ResetValues is an empty hook that a stateful tool
 * such as MoveTool overrides to clear its state.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor.Tools
{
    public abstract class CameraTool : ScriptableObject
    {
        public virtual void ResetValues()
        {
        }
    }
}
