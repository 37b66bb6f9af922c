/*
 * Shows either a Pivot or a Center button to reflect the editor's pivot mode, and asks the
 * EditorController to switch modes when clicked. OnEnable subscribes to PivotModeChanged and syncs
 * the buttons at once. UpdatePivotTool records the mode, swaps which button is visible, and
 * rebuilds the parent's layouts.
 */
using Evvavo;
using Evvavo.DesktopEditor;
using UnityEngine;
using UnityEngine.UI;

public class ToolsPivotGroup : MonoBehaviour
{
    public GameObject PivotButton;
    public GameObject CenterButton;

    private PivotMode _currentPivotMode;
    
    [SerializeField]
    private EditorController _editorController;

    private void OnEnable()
    {
        if (_editorController != null)
        {
            _editorController.PivotModeChanged += UpdatePivotTool;
            UpdatePivotTool(_editorController.CurrentPivotMode);
        }
    }

    /// <summary>
    /// Decides from the mode last received by UpdatePivotTool; any mode other than Center switches
    /// to Center.
    /// </summary>
    public void ChangePivotMode()
    {
        if (_currentPivotMode == PivotMode.Center)
        {
            _editorController.ChangePivotMode(PivotMode.Pivot);
        }
        else
        {
            _editorController.ChangePivotMode(PivotMode.Center);
        }
    }

    public void UpdatePivotTool(PivotMode currentPivot)
    {
        _currentPivotMode = currentPivot;
        
        if (currentPivot == PivotMode.Center)
        {
            PivotButton.SetActive(false);
            CenterButton.SetActive(true);
        }
        else
        {
            PivotButton.SetActive(true);
            CenterButton.SetActive(false);
        }
        
        // Rebuilt from the parent so the surrounding layout reflects the swapped buttons.
        UiUtils.RebuildLayouts(transform.parent.gameObject, true);
    }
}
