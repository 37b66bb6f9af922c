/*
 * Overlay visible only while spawning is blocked and objects can be spawned. It recomputes this
 * from EditorSpawnManager's static state on start, enable and disable, and whenever either of its
 * two change events fires. A core error hides it until the next recompute.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    /// <summary>
    /// Класс загрузочного экрана во время спавна объектов
    /// </summary>
    public sealed class SpawnLoadingOverlay : BaseLoadingOverlay
    {
        private void Start()
        {
            UpdateOverlay();
        }

        private void OnEnable()
        {
            EditorSpawnManager.IsSpawnBlockedChanged.AddListener(UpdateOverlay);
            EditorSpawnManager.CanBeSpawnedChanged.AddListener(UpdateOverlay);
            CoreErrorManager.OnError += CoreErrorManagerOnOnError;
            UpdateOverlay();
        }

        private void OnDisable()
        {
            EditorSpawnManager.IsSpawnBlockedChanged.RemoveListener(UpdateOverlay);
            EditorSpawnManager.CanBeSpawnedChanged.RemoveListener(UpdateOverlay);
            CoreErrorManager.OnError -= CoreErrorManagerOnOnError;
            // Recomputed after the listeners are removed, so the canvas keeps its state from
            // disable time until the component is enabled again.
            UpdateOverlay();
        }

        private void CoreErrorManagerOnOnError(System.Exception obj)
        {
            // Hides only a visible canvas. A later spawn-state event can show it again.
            if (_canvas.enabled)
            {
                ForceHideCanvas();
            }
        }

        private void UpdateOverlay()
        {
            _canvas.enabled = EditorSpawnManager.IsSpawnBlocked && EditorSpawnManager.CanBeSpawned;
        }

        private void ForceHideCanvas()
        {
            _canvas.enabled = false;
        }
    }
}
