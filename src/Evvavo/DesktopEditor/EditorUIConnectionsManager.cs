/*
 * Adjusts the transform space buttons for the active editor tool. Hand, move and rotate show the
 * space and pivot groups and enable the local and world buttons. Scale only disables those buttons
 * and leaves the groups' visibility unchanged. Any other tool changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor
{
    public class EditorUIConnectionsManager : MonoBehaviour
    {
        [SerializeField] 
        private ToolsSpaceGroup _toolsSpaceGroup;
        [SerializeField]
        private ToolsPivotGroup _toolsPivotGroup;
        
        private Button _localButton;
        private Button _worldButton;

        private void Awake()
        {
            // The Button components are fetched in Awake, so ChangeTool needs Awake to have run
            // first.
            _localButton = _toolsSpaceGroup.LocalButton.GetComponent<Button>();
            _worldButton = _toolsSpaceGroup.WorldButton.GetComponent<Button>();
        }

        public void ChangeTool(EditorTool toolType)
        {
            switch (toolType)
            {
                case EditorTool.Hand:
                    SetDefaultMode();
                    break;
                case EditorTool.Scale:
                    SetScalingMode();
                    break;
                case EditorTool.Move:
                    SetDefaultMode();
                    break;
                case EditorTool.Rotate:
                    SetDefaultMode();
                    break;
            }
        }

        private void SetDefaultMode()
        {
            _toolsSpaceGroup.gameObject.SetActive(true);
            _toolsPivotGroup.gameObject.SetActive(true);
            SetAxisButtonsInteractable(true);
        }
        
        private void SetScalingMode()
        {
            SetAxisButtonsInteractable(false);
        }
        
        private void SetAxisButtonsInteractable(bool value)
        {
            _localButton.interactable = value;
            _worldButton.interactable = value;
        }
    }
}
