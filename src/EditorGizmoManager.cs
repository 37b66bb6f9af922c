/*
 * Connects the editor controller with a RuntimeGizmos TransformGizmo. ChangeTool maps editor tools
 * to enabling the gizmo and choosing its transform type, and SetGizmosInteractable decides from
 * the controller's selection whether handles may be used. Selection moves both ways: parent-change
 * events push objects into the gizmo as targets, and gizmo selections are passed to the controller
 * without player objects. ChangeTransformStart and ChangeTransformEnd take local-transform
 * snapshots before and after a drag, hand both lists to the controller, and raise ModifyStart and
 * ModifyFinish around the edit; Start must come before End for the two lists to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RuntimeGizmos;
using UnityEngine;
using Evvavo;
using Evvavo.DesktopEditor;
using Evvavo.DesktopEditor.UI;
using Evvavo.Models.Data;
using Evvavo.Public;

public class EditorGizmoManager : MonoBehaviour, IDesktopEditorManager
{
    [SerializeField] 
    private TransformGizmo _transformGizmoOriginal;

    /// <summary>
    /// Both lists are cleared and refilled on each drag, in the order of the transforms list the
    /// gizmo passes in.
    /// </summary>
    private List<TransformDT> previousTransformState = new List<TransformDT>();
    private List<TransformDT> lastTransformState = new List<TransformDT>();

    private EditorController _editorController;
    
    public event Action ModifyStart;
    public event Action ModifyFinish;

    private void Awake()
    {
        _editorController = GetComponent<EditorController>();
    }

    private void OnEnable()
    {
        EvvavoCommonMethods.UpdateGizmos += SetPivotPoint;
        ProjectData.ParentChangedObjects += SendSelectObjectToGizmoSystem;
    }

    private void OnDisable()
    {
        EvvavoCommonMethods.UpdateGizmos -= SetPivotPoint;
        ProjectData.ParentChangedObjects -= SendSelectObjectToGizmoSystem;
    }

    /// <summary>
    /// Hand turns the gizmo off; the other three tools turn it on, set its transform type, then
    /// recheck interactability; tools not listed leave the gizmo unchanged.
    /// </summary>
    public void ChangeTool(EditorTool toolType)
    {
        switch (toolType)
        {
            case EditorTool.Hand:
                GizmoSystemActive(false);
                break;
            case EditorTool.Scale:
                GizmoSystemActive(true);
                _transformGizmoOriginal.transformType = TransformType.Scale;
                SetGizmosInteractable();
                break;
            case EditorTool.Move:
                GizmoSystemActive(true);
                _transformGizmoOriginal.transformType = TransformType.Move;
                SetGizmosInteractable();
                break;
            case EditorTool.Rotate:
                GizmoSystemActive(true);
                _transformGizmoOriginal.transformType = TransformType.Rotate;
                SetGizmosInteractable();
                break;
        }
    }


    private void GizmoSystemActive(bool on)
    {
        _transformGizmoOriginal.enabled = on;
    }
    
    private void SetGizmosInteractable()
    {
        // A disabled gizmo or no selection means nothing to update.
        if (!_transformGizmoOriginal.enabled || _editorController.SelectedObjects == null)
        {
            return;
        }

        SetGizmosInteractable(_editorController.SelectedObjects);
    }

    private void SetGizmosInteractable(List<ObjectController> selectedObjects)
    {
        // The result is decided from the editor controller's current selection.
        if (_editorController.SelectedObjects == null || _editorController.SelectedObjects.Count == 0)
        {
            return;
        }

        // Player and scene-template objects, or a null entry, make the whole selection
        // non-interactable.
        bool allAreValid = _editorController.SelectedObjects.All(x => x != null && !x.IsPlayerObject && !x.IsSceneTemplateObject);

        if (allAreValid)
        {
            // One spawn point anywhere in the selection switches to spawn-point rules.
            bool isSpawnPoint = _editorController.SelectedObjectsTransform.Any(x => x != null && x.GetComponent<SpawnPoint>() != null);

            if (isSpawnPoint)
            {
                // Example: a selected spawn point with the Rotate tool calls the two-argument
                // overload with false, true; Scale disables handles; Move and any other type
                // enable them.
                switch (_transformGizmoOriginal.transformType)
                {
                    case TransformType.Rotate:
                        _transformGizmoOriginal.SetGizmosInteractable(false, true);
                        return;
                    case TransformType.Scale:
                        _transformGizmoOriginal.SetGizmosInteractable(false);
                        return;
                    default:
                        _transformGizmoOriginal.SetGizmosInteractable(true);
                        return;
                }
            }
            else
            {
                // Without spawn points, embedded and virtual objects also block the handles; the
                // earlier null check makes dereferencing each entry here hold up.
                allAreValid = _editorController.SelectedObjects.All(x => !x.IsPlayerObject && !x.IsSceneTemplateObject && !x.IsEmbedded && !x.IsVirtualObject);
            }
        }

        _transformGizmoOriginal.SetGizmosInteractable(allAreValid);
    }

    public void SendSelectObjectToGizmoSystem(ParentChangedObjectsEventArgs ea)
    {
        // A null event argument is ignored.
        if (ea == null) return;
 
        SetGizmosInteractable(ea.ObjectControllers);
        // Interactability is computed before the changed objects are added as group targets.
        _transformGizmoOriginal.AddGroupTarget(ea.ObjectControllers);
    }

    public void SendDeselectObjectToGizmoSystem()
    {
        _transformGizmoOriginal.ClearTargets();
    }

    public void SetPivotPoint()
    {
        _transformGizmoOriginal.SetPivotPoint();
    }

    public void ChangePivotMode(bool center)
    {
        _transformGizmoOriginal.ChangePivotPoint(center ? TransformPivot.Center : TransformPivot.Pivot);
    }

    public void ChangeSpaceMode(bool global)
    {
        _transformGizmoOriginal.space = global ? TransformSpace.Global : TransformSpace.Local;
    }

    public void SendSelectObjectsToEditor(List<ObjectController> selectedObjects)
    {
        // Player objects never reach the editor selection through the gizmo.
        selectedObjects = selectedObjects.Where(x => !x.IsPlayerObject).ToList();

        _editorController.SelectObjects(selectedObjects);
        SetGizmosInteractable(selectedObjects);
    }

    public void SendDeselectObjectToEditor()
    {
        _editorController.DeselectObject();
    }

    public void ChangeTransformStart(List<Transform> transformsInfo)
    {
        previousTransformState.Clear();
        foreach (var transformsInfoItem in transformsInfo)
        {
            previousTransformState.Add(transformsInfoItem.ToLocalTransformDT());
        }
        
        ModifyStart?.Invoke();
    }

    public void ChangeTransformEnd(List<Transform> transformsInfo)
    {
        lastTransformState.Clear();
        foreach (var transformsInfoItem in transformsInfo)
        {
            lastTransformState.Add(transformsInfoItem.ToLocalTransformDT());
        }

        // The controller receives the before and after snapshots together, and ModifyFinish fires
        // only after it has them.
        _editorController.ChangeObjectTransform(previousTransformState, lastTransformState);
        
        ModifyFinish?.Invoke();
    }

    public void OnStateChange(bool isEditor)
    {
        
    }
}
