// The start: the editor scene's Toolbar part.
using System.Collections.Generic;
using UnityEngine;

namespace Evvavo.Start
{
    internal static class Toolbar
    {
        internal static void Build(List<GameObject> roots)
        {
        }

        internal static void Join()
        {
        }
    }
}
