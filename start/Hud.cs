// The start: the editor scene's Hud part.
using System.Collections.Generic;
using UnityEngine;

namespace Evvavo.Start
{
    internal static class Hud
    {
        internal static void Build(List<GameObject> roots)
        {
        }

        internal static void Join()
        {
        }
    }
}
