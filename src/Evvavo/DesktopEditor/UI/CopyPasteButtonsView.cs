/*
 * Keeps the copy and paste buttons wired to the editor controller found among the parent objects,
 * and greys them out according to the objects manager's CanCopy and CanPaste flags. Button clicks
 * go straight to the controller's copy and paste methods. Selection changes and manager state
 * changes both lead to the same refresh. Start runs that refresh once, so the buttons show the
 * right state before any event fires.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor.UI
{
    public class CopyPasteButtonsView : MonoBehaviour
    {
        [SerializeField] private InteractableButtonView CopyButtonView;
        [SerializeField] private InteractableButtonView PasteButtonView;

        private EditorController EditorController;
        private EditorObjectsManager ObjectsManager;
        
        private void Awake()
        {
            // Both references are looked up in Awake so they are set before OnEnable subscribes to
            // them. Each lookup needs a matching component on this object or one of its ancestors.
            EditorController = GetComponentInParent<EditorController>();
            ObjectsManager = GetComponentInParent<EditorObjectsManager>();
        }

        private void OnEnable()
        {
            CopyButtonView.Button.onClick.AddListener(EditorController.CopyObject);
            PasteButtonView.Button.onClick.AddListener(EditorController.PasteObject);
            
            EditorController.SelectedObjectsChanged += OnSelectedObjectChanged;
            ObjectsManager.StateChanged += UpdateButtonViews;
        }

        private void OnDisable()
        {
            CopyButtonView.Button.onClick.RemoveListener(EditorController.CopyObject);
            PasteButtonView.Button.onClick.RemoveListener(EditorController.PasteObject);
            
            EditorController.SelectedObjectsChanged -= OnSelectedObjectChanged;
            ObjectsManager.StateChanged -= UpdateButtonViews;
        }

        private void Start()
        {
            UpdateButtonViews();
        }

        /// <summary>
        /// The selection list is not read. The handler only matches the event's signature, and the
        /// buttons take their state from the manager's flags.
        /// </summary>
        private void OnSelectedObjectChanged(System.Collections.Generic.List<ObjectController> selectedObjects)
        {
            UpdateButtonViews();
        }
        
        private void UpdateButtonViews()
        {
            CopyButtonView.Interactable = ObjectsManager.CanCopy;
            PasteButtonView.Interactable = ObjectsManager.CanPaste;
        }
    }
}
