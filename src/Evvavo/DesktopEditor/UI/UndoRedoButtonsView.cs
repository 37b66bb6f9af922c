/*
 * Keeps the undo and redo buttons interactable only while the command history allows each action.
 * It refreshes on every history change while enabled and once in Start.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor.UI
{
    public class UndoRedoButtonsView : MonoBehaviour
    {
        [SerializeField] private InteractableButtonView UndoButtonView;
        [SerializeField] private InteractableButtonView RedoButtonView;

        private void OnEnable()
        {
            Commands.CommandsManager.HistoryChanged += UpdateButtonViews;
        }

        private void OnDisable()
        {
            Commands.CommandsManager.HistoryChanged -= UpdateButtonViews;
        }

        private void Start()
        {
            UpdateButtonViews();
        }

        private void UpdateButtonViews()
        {
            UndoButtonView.Interactable = Commands.CommandsManager.CanUndo();
            RedoButtonView.Interactable = Commands.CommandsManager.CanRedo();
        }
    }
}
