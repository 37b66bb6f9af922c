// The start: the editor scene's Sidebar part.
using System.Collections.Generic;
using UnityEngine;

namespace Evvavo.Start
{
    internal static class Sidebar
    {
        internal static void Build(List<GameObject> roots)
        {
        }

        internal static void Join()
        {
        }
    }
}
