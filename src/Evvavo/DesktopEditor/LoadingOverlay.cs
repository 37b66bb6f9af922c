/*
 * Shows a loading canvas while the editor spawn manager reports that spawning is both blocked and
 * possible, and hides it when the core error manager raises an error. OnEnable subscribes to the
 * two spawn-state events and to OnError, and OnDisable removes those subscriptions. Every
 * spawn-state change recomputes visibility from the current flags. BaseLoadingOverlay only holds a
 * canvas that Reset fills in.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    public class LoadingOverlay : MonoBehaviour
    {
        [SerializeField] private Canvas _canvas;

        private void Reset()
        {
            // Reset runs when the component is added or reset in the editor; _canvas must end up
            // non-null, or every UpdateOverlay call throws.
            _canvas = GetComponent<Canvas>();
        }

        void Start()
        {
            UpdateOverlay();
        }

        private void OnEnable()
        {
            EditorSpawnManager.IsSpawnBlockedChanged.AddListener(UpdateOverlay);
            EditorSpawnManager.CanBeSpawnedChanged.AddListener(UpdateOverlay);
            UpdateOverlay();

            CoreErrorManager.OnError += CoreErrorManagerOnOnError;
        }

        private void OnDisable()
        {
            EditorSpawnManager.IsSpawnBlockedChanged.RemoveListener(UpdateOverlay);
            EditorSpawnManager.CanBeSpawnedChanged.RemoveListener(UpdateOverlay);
            UpdateOverlay();

            CoreErrorManager.OnError -= CoreErrorManagerOnOnError;
        }

        private void CoreErrorManagerOnOnError(System.Exception obj)
        {
            // A later spawn-state event recomputes from the flags, so it can show the canvas again
            // after an error.
            if (_canvas.enabled)
            {
                ForceHideCanvas();
            }
        }

        private void UpdateOverlay()
        {
            // The canvas shows only when both flags are true; for example, blocked with
            // CanBeSpawned false leaves it hidden.
            _canvas.enabled = EditorSpawnManager.IsSpawnBlocked && EditorSpawnManager.CanBeSpawned;
        }

        private void ForceHideCanvas()
        {
            _canvas.enabled = false;
        }
    }

    public abstract class BaseLoadingOverlay : MonoBehaviour
    {
        [SerializeField] protected Canvas _canvas;

        protected virtual void Reset()
        {
            _canvas = GetComponent<Canvas>();
        }
    }
}
