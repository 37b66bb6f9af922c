/*
 * Toolbar control that cycles the editor's collider visualization through None, Edges and Solid
 * and back, showing only the button for the current mode. Clicks go to the editor controller, and
 * the view follows the controller's change event, which is subscribed in OnEnable.
 */
using UnityEngine;
using Evvavo.DesktopEditor;

public class ToolsCollidersGroup : MonoBehaviour
{
    public GameObject NoneButton;
    public GameObject EdgesButton;
    public GameObject SolidButton;

    private readonly ColliderVisualizationType[] _switchLoop = new[]
    {
        ColliderVisualizationType.None,
        ColliderVisualizationType.Edges,
        ColliderVisualizationType.Solid
    };

    private ColliderVisualizationType _currentVisualizationType;

    [SerializeField]
    private EditorController _editorController;

    private void OnEnable()
    {
        // Without an assigned controller, the group neither subscribes nor syncs its buttons.
        if (_editorController == null)
        {
            return;
        }

        _editorController.ColliderVisualizationTypeChanged += UpdateColliderTool;
        UpdateColliderTool(_editorController.CurrentColliderVisualizationType);
    }

    public void ChangeColliderVisualisationType()
    {
        // A value not in the loop gives -1 and moves to None; Solid at index 2 wraps around to
        // None at index 0.
        int loopIndex = System.Array.IndexOf(_switchLoop, _currentVisualizationType);
        _currentVisualizationType =
            loopIndex == _switchLoop.Length - 1 ? _switchLoop[0] : _switchLoop[loopIndex + 1];
        
        _editorController.ChangeColliderVisualizationType(_currentVisualizationType);
    }

    public void UpdateColliderTool(ColliderVisualizationType currentVisualizationType)
    {
        _currentVisualizationType = currentVisualizationType;
        NoneButton.SetActive(currentVisualizationType == ColliderVisualizationType.None);
        EdgesButton.SetActive(currentVisualizationType == ColliderVisualizationType.Edges);
        SolidButton.SetActive(currentVisualizationType == ColliderVisualizationType.Solid);
        
        // Changing which button is visible changes the layout, so the parent's layouts are
        // rebuilt.
        Evvavo.UiUtils.RebuildLayouts(transform.parent.gameObject);
    }
}
