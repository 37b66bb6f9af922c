/*
 * Forwards OnLibraryRefresh calls to LibraryRefresh subscribers and does nothing when none are
 * subscribed.
 */
using System;
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    public class EditorLibraryManager : MonoBehaviour
    {
        public event Action LibraryRefresh;

        public void OnLibraryRefresh()
        {
            LibraryRefresh?.Invoke();
        }
    }
}
