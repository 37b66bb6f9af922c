/*
 * Turns the attached EventSystem on only while the project is in Play or Replay mode, by following
 * ProjectData's game mode change event while this component is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Evvavo;

namespace DesktopEditor.Scripts.EditorUI
{
    [RequireComponent(typeof(EventSystem))]
    public class PlayModeEventSystem: MonoBehaviour
    {
        [SerializeField]
        private EventSystem _eventSystem;

        /// <summary>
        /// Fills in the sibling EventSystem when the component is reset in the editor.
        /// </summary>
        private void Reset()
        {
            _eventSystem = GetComponent<EventSystem>();
        }

        private void OnEnable()
        {
            ProjectData.GameModeChanged += OnGameModeChanged;
        }

        private void OnDisable()
        {
            ProjectData.GameModeChanged -= OnGameModeChanged;
        }

        private void OnGameModeChanged(GameMode newGameMode)
        {
            _eventSystem.enabled = newGameMode == GameMode.Play || newGameMode == GameMode.Replay;
        }
    }
}
