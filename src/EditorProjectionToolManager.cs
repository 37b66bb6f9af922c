/*
 * Turns the ProjectionTool found among the children on when the editor state is entered and off
 * when it is left. Enabling waits one frame in a coroutine, then starts the tool with the desktop
 * editor camera.
 */
using System.Collections;
using UnityEngine;
using RuntimeSceneGizmo;
using Evvavo;
using Evvavo.DesktopEditor;

public class EditorProjectionToolManager : MonoBehaviour, IDesktopEditorManager
{
    private ProjectionTool _projectionTool;

    private void Awake()
    {
        _projectionTool = GetComponentInChildren<ProjectionTool>();
    }

    public void OnStateChange(bool isEditor)
    {
        if (isEditor)
        {
            StartCoroutine(EnableToolCoroutine());
        }
        else
        {
            _projectionTool.enabled = false;
        }
    }
    
    private IEnumerator EnableToolCoroutine()
    {
        // Yielding a value that is not a yield instruction, here a Camera, makes Unity resume the
        // coroutine on the next frame.
        yield return CameraManager.DesktopEditorCamera;
        _projectionTool.enabled = true;
        _projectionTool.StartInit(CameraManager.DesktopEditorCamera);
    }
}
