// The start: the editor scene's Inspector part.
using System.Collections.Generic;
using UnityEngine;

namespace Evvavo.Start
{
    internal static class Inspector
    {
        internal static void Build(List<GameObject> roots)
        {
        }

        internal static void Join()
        {
        }
    }
}
