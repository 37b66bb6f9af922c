/*
 * Shows either a Local or a World button to reflect the editor's space mode, and asks the
 * EditorController to switch modes when clicked. OnEnable subscribes to SpaceModeChanged and syncs
 * the buttons immediately. UpdateSpaceTool stores the mode, swaps which button is visible, and
 * rebuilds the parent's layouts.
 */
using Evvavo;
using Evvavo.DesktopEditor;
using UnityEngine;
using UnityEngine.UI;

public class ToolsSpaceGroup : MonoBehaviour
{
    public GameObject LocalButton;
    public GameObject WorldButton;
    
    /// <summary>
    /// Starts as Locale, so a click before any update requests World.
    /// </summary>
    private SpaceMode _currentSpaceMode = SpaceMode.Locale;
    
    [SerializeField]
    private EditorController _editorController;
    
    private void OnEnable()
    {
        if (_editorController != null)
        {
            _editorController.SpaceModeChanged += UpdateSpaceTool;
            UpdateSpaceTool(_editorController.CurrentSpaceMode);
        }
    }
    
    /// <summary>
    /// Decides from the mode last received by UpdateSpaceTool; any mode other than World switches
    /// to World.
    /// </summary>
    public void ChangeSpaceMode()
    {
        if (_currentSpaceMode == SpaceMode.World)
        {
            _editorController.ChangeSpaceMode(SpaceMode.Locale);
        }
        else
        {
            _editorController.ChangeSpaceMode(SpaceMode.World);
        }
    }
    
    public void UpdateSpaceTool(SpaceMode currentSpace)
    {
        _currentSpaceMode = currentSpace;
        
        if (currentSpace == SpaceMode.World)
        {
            LocalButton.SetActive(false);
            WorldButton.SetActive(true);
        }
        else
        {
            LocalButton.SetActive(true);
            WorldButton.SetActive(false);
        }
        
        // Rebuilt from the parent so the surrounding layout reflects the swapped buttons.
        UiUtils.RebuildLayouts(transform.parent.gameObject, true);
    }
}
