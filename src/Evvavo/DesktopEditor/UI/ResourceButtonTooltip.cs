/*
 * Shows a resource button's full name in a shared label while the pointer hovers over it, together
 * with a pointer cursor. Both are hidden on pointer exit or when the object is disabled. Both
 * lookups happen once in Awake, and if either is missing, every handler does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evvavo.DesktopEditor.UI
{
    public class ResourceButtonTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private ResourceToggleButton _resourceToggleButton;
        private EditorUIManager _editorUiManager;

        private void Awake()
        {
            _resourceToggleButton = transform.GetComponent<ResourceToggleButton>();
            _editorUiManager = FindObjectOfType<EditorUIManager>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_resourceToggleButton && _editorUiManager)
            {
                _editorUiManager.FullNameLabel.Show(_resourceToggleButton.Text.text);
                CursorChanger.AddCursorOverriding(CursorChanger.Instance.Pointer, false);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            HideTooltip();
        }

        /// <summary>
        /// Hiding on disable covers a button that is deactivated or destroyed while the pointer is
        /// over it, such as when the resource list is cleared.
        /// </summary>
        private void OnDisable()
        {
            HideTooltip();
        }

        private void HideTooltip()
        {
            if (_resourceToggleButton && _editorUiManager)
            {
                _editorUiManager.FullNameLabel.Hide();
                CursorChanger.ClearAndUpdateCursor();
            }
        }
    }
}
