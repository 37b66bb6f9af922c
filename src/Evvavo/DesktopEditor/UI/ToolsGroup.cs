/*
 * Highlights the button of the editor's current tool among four tool buttons (hand, move, rotate
 * and scale). The current tool's button gets PressedColor and the others get NormalColor. While
 * enabled the component follows the assigned EditorController's CurrentToolChanged event, and it
 * applies the current tool once on enable. With no controller assigned, nothing is built or
 * subscribed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class ToolsGroup : MonoBehaviour
    {
        public Color NormalColor = Color.white;
        public Color PressedColor = Color.gray;
        
        [SerializeField] private EditorController _editorController = null;

        [SerializeField] private Button _handTool = null;
        [SerializeField] private Button _moveTool = null;
        [SerializeField] private Button _rotateTool = null;
        [SerializeField] private Button _scaleTool = null;

        private Dictionary<EditorTool, Image> _buttons;

        private void Awake()
        {
            if (_editorController)
            {
                // The map is built only when a controller is assigned. Otherwise _buttons stays
                // null and UpdateCurrentTool's loop is skipped.
                _buttons = new Dictionary<EditorTool, Image>
                {
                    {EditorTool.Hand, _handTool.image},
                    {EditorTool.Move, _moveTool.image},
                    {EditorTool.Rotate, _rotateTool.image},
                    {EditorTool.Scale, _scaleTool.image}
                };
            }
        }
        
        

        private void OnEnable()
        {
            if (_editorController != null)
            {
                _editorController.CurrentToolChanged += UpdateCurrentTool;
                UpdateCurrentTool(_editorController.CurrentTool);
            }
        }

        private void OnDisable()
        {
            if (_editorController != null)
            {
                _editorController.CurrentToolChanged -= UpdateCurrentTool;
                UpdateCurrentTool(_editorController.CurrentTool);
            }
        }

        public void UpdateCurrentTool(EditorTool currentTool)
        {
            // Tools listed in the controller's ModTools return early, so the previous highlight
            // stays when one of them becomes current.
            if (_editorController.ModTools.Any(x => x == currentTool))
            {
                return;
            }
            
            if (_buttons != null)
            {
                foreach (var kvp in _buttons)
                {
                    // A tool that is not one of the four keys leaves every button in NormalColor.
                    if (kvp.Key == currentTool)
                    {
                        SetPressed(kvp.Value);
                    }
                    else
                    {
                        SetNormal(kvp.Value);
                    }
                }
            }
        }

        public void SetNormal(Image image)
        {
            // A button without an image maps to null here and is skipped.
            if (image != null)
            {
                image.color = NormalColor;
            }
        }
        
        public void SetPressed(Image image)
        {
            if (image != null)
            {
                image.color = PressedColor;
            }
        }
    }
}
