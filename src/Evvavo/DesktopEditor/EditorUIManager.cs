/*
 * Shows the desktop editor UI only in editor mode outside the launcher, rebuilding every canvas
 * layout when it appears. It hides the VR canvas in multiplayer scenes and maps tool name strings
 * to input manager tools.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor
{
	public class EditorUIManager : MonoBehaviour, IDesktopEditorManager
	{
		public GameObject DesktopEditorUI;
		public GameObject VrCanvas;
		public FullNameLabel FullNameLabel;
		public EditorInputManager EditorInputManager;

		public void OnStateChange(bool isEditor)
		{
			if (isEditor && !EditorController.IsLauncher)
			{
				DesktopEditorUI.SetActive(true);
				RebuildLayouts();
			}
			else
			{
				DesktopEditorUI.SetActive(false);
			}

			// Applied in both modes, independent of the editor check above.
			VrCanvas.SetActive(!ProjectData.IsMultiplayerSceneActive);
		}

		[ContextMenu("Rebuild all layouts")]
		public void RebuildLayouts()
		{
			foreach (Canvas c in FindObjectsOfType<Canvas>())
			{
				UiUtils.RebuildLayouts(c.gameObject, true);
			}
		}

		public void ChangeTool(string newTool)
		{
			switch (newTool)
			{
				case "hand":
					EditorInputManager.EnableHandTool();
					break;
				case "move":
					EditorInputManager.EnableMoveTool();
					break;
				case "rotate":
					EditorInputManager.EnableRotateTool();
					break;
				case "scale":
					EditorInputManager.EnableScaleTool();
					break;
				// Unknown names only log a warning; the active tool stays unchanged.
				default:
					Debug.LogWarning($"cannot match tool: {newTool}");
					break;
			}
		}
	}
}
