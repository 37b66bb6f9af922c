// The start: the editor scene's Overlays part.
using System.Collections.Generic;
using UnityEngine;

namespace Evvavo.Start
{
    internal static class Overlays
    {
        internal static void Build(List<GameObject> roots)
        {
        }

        internal static void Join()
        {
        }
    }
}
