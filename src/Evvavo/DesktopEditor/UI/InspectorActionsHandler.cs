/*
 * Shows or hides the inspector's action bar and enables the delete button according to the
 * editor's current selection. Awake finds the EditorController among the parents and redraws once.
 * While the component is enabled, it redraws again on every SelectedObjectsChanged event.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class InspectorActionsHandler : MonoBehaviour
    {
        [SerializeField] private GameObject _actionsComponent;
        
        [Space]
        [SerializeField] private Button _deleteObjectButton;
        [SerializeField] private TMP_Text _deleteObjectText;

        private EditorController _editorController;
        /// <summary>
        /// These hold the original label colour and a copy with its alpha halved (alpha 1 becomes
        /// 0.5), which dims the delete label when deleting isn't allowed.
        /// </summary>
        private Color _activeDeleteTextColor;
        private Color _disableDeleteTextColor;
        
        private void Awake()
        {
            _editorController = GetComponentInParent<EditorController>();

            _activeDeleteTextColor = _deleteObjectText.color;
            _disableDeleteTextColor = _deleteObjectText.color;
            _disableDeleteTextColor.a *= 0.5f;

            // Runs after the colours are captured, since RedrawDeleteObjectButton reads them.
            Redraw(_editorController.SelectedObjects);
        }

        private void OnEnable()
        {
            if (_editorController != null)
            {
                _editorController.SelectedObjectsChanged += Redraw;
                Redraw(_editorController.SelectedObjects);
            }
        }

        private void OnDisable()
        {
            if (_editorController != null)
            {
                _editorController.SelectedObjectsChanged -= Redraw;
                Redraw(_editorController.SelectedObjects);
            }
        }

        private void Redraw(List<ObjectController> selectedObjects)
        {
            // The bar counts as active only for a non-null, non-empty list whose first entry isn't
            // null. When the bar is inactive, the delete button keeps its previous state.
            var selectedObjectIsEnable = selectedObjects != null && selectedObjects.Count != 0 && selectedObjects[0] != null;
            
            RedrawActionsComponent(selectedObjectIsEnable);
            
            if (selectedObjectIsEnable)
            {
                RedrawDeleteObjectButton(selectedObjects);
            }
        }

        private void RedrawActionsComponent(bool isActive)
        {
            if (_actionsComponent)
            {
                _actionsComponent.SetActive(isActive);
            }
        }
        
        private void RedrawDeleteObjectButton(List<ObjectController> selectedObjects)
        {
            // Delete stays usable if at least one selected object is neither embedded nor virtual.
            // For example, one embedded object plus one ordinary object still enables it.
            bool isActive = selectedObjects.Any(x => x.IsEmbedded == false && x.IsVirtualObject == false);

            _deleteObjectButton.interactable = isActive;
            _deleteObjectText.color = isActive ? _activeDeleteTextColor : _disableDeleteTextColor;
        }
    }
}
