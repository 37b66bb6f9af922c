/*
 * Decides whether the save button can be pressed, from the shared ProjectData.ObjectsAreChanged
 * flag and a one-shot suppression flag. Save, scene, scene-object and command-history events all
 * lead to the same redraw. Start and each save set the suppression flag, so the redraw that
 * follows them leaves the button off.
 */
using Evvavo.DesktopEditor.Commands;
using UnityEngine;

namespace Evvavo.DesktopEditor.UI
{
    public class FilesButtonView : MonoBehaviour
    {
        [SerializeField] private InteractableButtonView _saveButtonView = null;

        /// <summary>
        /// The flag is true only until the next RedrawSaveButton call consumes it.
        /// </summary>
        private bool _disableButton;

        private void OnEnable()
        {
            ProjectData.OnSave += OnSave;
            ProjectData.SceneObjectsChanged += RedrawSaveButton;
            ProjectData.SceneChanged += RedrawSaveButton;
            CommandsManager.HistoryChanged += CommandsManagerOnHistoryChanged;
        }

        private void OnDisable()
        {
            ProjectData.OnSave -= OnSave;
            ProjectData.SceneChanged -= RedrawSaveButton;
            CommandsManager.HistoryChanged -= CommandsManagerOnHistoryChanged;
            ProjectData.SceneObjectsChanged -= RedrawSaveButton;
        }

        private void Start()
        {
            _disableButton = true;
            RedrawSaveButton();
        }

        private void OnSave(bool forceSave)
        {
            _disableButton = true;
            RedrawSaveButton();
        }
        
        private void CommandsManagerOnHistoryChanged()
        {
            RedrawSaveButton(); 
        }


        private void RedrawSaveButton()
        {
            // For example, a save sets the flag, so this redraw turns the button off and clears
            // the flag. A later history change then turns the button back on if ObjectsAreChanged
            // is still true.
            _saveButtonView.Interactable = GetSaveButtonActivity() && !_disableButton;
            _disableButton = false;
        }

        /// <summary>
        /// Marks the shared project data as changed before redrawing, so the button comes on unless
        /// a suppression is pending.
        /// </summary>
        private void ForceActivateSaveButton()
        {
            ProjectData.ObjectsAreChanged = true;
            RedrawSaveButton();
        }
    

        private bool GetSaveButtonActivity()
        {
            return ProjectData.ObjectsAreChanged;
        }
    }
}
