/*
 * Drives the inspector header for the editor's selection: the name field, ID, type label, icon,
 * and tri-state toggles for activity, logic-editor visibility, child locking and selectability.
 * Redraw is the central path: it stores the selection, resets the header, then fills the toggle
 * states and interactability from the selected objects. Selection changes, parent changes and
 * saves all lead into Redraw. Toggle changes run commands that receive Redraw as their callback.
 * Name edits are committed through RenameObjectCommand; commits are throttled while typing and
 * flushed before a save.
 */
using System;
using System.Linq;
using Battlehub.UIControls;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Evvavo.DesktopEditor.Commands;
using Evvavo.ECS.Components;

namespace Evvavo.DesktopEditor.UI
{
    public class InspectorHeaderHandler : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _nameInputField;
        [SerializeField] private Image _iconImage;
        [SerializeField] private TMP_Text _idText;
        [SerializeField] private TMP_Text _typeText;
        [SerializeField] private Sprite _emptySelectedObjectSprite;
        [SerializeField] private InspectorToggleButton _enableInBlocklyEditorToggle;
        [SerializeField] private InspectorToggleButton _lockedToggle;
        [SerializeField] private InspectorToggleButton _activityToggle;
        [SerializeField] private InspectorToggleButton _selectableToggle;

        /// <summary>
        /// Minimum gap, in seconds, between rename commits triggered by typing.
        /// </summary>
        private const float SaveNameTime = .35f;
        private float _lastNameSaveTime;
        private EditorController _editorController;

        private System.Collections.Generic.List<ObjectController> _selectedObjects;

        /// <summary>
        /// The setter moves ParentChanged subscriptions from the old list to the new one, so
        /// reparenting a selected object redraws the header. The check is by reference, so
        /// assigning the same list instance again leaves the subscriptions unchanged.
        /// </summary>
        private System.Collections.Generic.List<ObjectController> SelectedObjects
        {
            get => _selectedObjects;
            set
            {
                if (_selectedObjects == value)
                {
                    return;
                }

                if (_selectedObjects != null)
                {
                    foreach (var objectController in _selectedObjects)
                    {
                        objectController.ParentChanged -= OnSelectedObjectParentChanged;
                    }
                }
                
                _selectedObjects = value;
                
                if (_selectedObjects != null)
                {
                    foreach (var objectController in _selectedObjects)
                    {
                        objectController.ParentChanged += OnSelectedObjectParentChanged;
                    }
                }
            }
        }

        public event Action<ObjectController, string> NameChanged;

        private void Awake()
        {
            _editorController = GetComponentInParent<EditorController>();
            // Keeps this component enabled only in Editor game mode. Toggling enabled runs
            // OnEnable and OnDisable, which attach and detach the selection, save and rename
            // handlers.
            ProjectData.GameModeChanged += mode => { enabled = ProjectData.GameMode == GameMode.Editor; };
            _activityToggle.StateChanged += ToggleObjectActivity;
            _enableInBlocklyEditorToggle.StateChanged += ToggleEnableInLogicEditor;
            _lockedToggle.StateChanged += ToggleLockChildren;
            _selectableToggle.StateChanged += SelectableToggle;
            // With rich text off, tags typed into a name appear as literal text.
            _nameInputField.richText = false;
        }

        private void ToggleObjectActivity(object value)
        {
            // Each toggle handler ignores a null value. Otherwise the value must be a boxed bool,
            // and the command receives Redraw as its callback.
            if (SelectedObjects == null || value == null)
            {
                return;
            }

            new SetObjectActivityCommand(SelectedObjects, (bool)value, Redraw).Execute();
        }

        private void ToggleLockChildren(object value)
        {
            if (SelectedObjects == null || value == null)
            {
                return;
            }

            new LockHierarchyCommand(SelectedObjects, (bool)value, Redraw).Execute();
        }

        private void ToggleEnableInLogicEditor(object value)
        {
            if (SelectedObjects == null || value == null)
            {
                return;
            }

            // Only objects that GameStateData doesn't report as locked are passed on, so locked
            // objects keep their logic-editor setting.
            new EnableInLogicEditorCommand(SelectedObjects.Where(x => GameStateData.ObjectIsLocked(x.IdServer) == false).ToList(), (bool)value, Redraw).Execute();
        }

        private void SelectableToggle(object value)
        {
            if (SelectedObjects == null || value == null)
            {
                return;
            }
            
            new ChangeSelectabilityCommand(SelectedObjects, (bool)value, Redraw).Execute();
        }

        private void OnSelectedObjectParentChanged()
        {
            Redraw(SelectedObjects);
        }

        private void OnEnable()
        {
            // Starts from a blank, non-interactive header and fills it only if something is
            // already selected.
            ResetHeader();

            _nameInputField.onValueChanged.AddListener(OnInputFieldValueChanged);
            if (_editorController)
            {
                _editorController.SelectedObjectsChanged += OnEditorControllerSelectedObjectChanged;

                if (_editorController.SelectedObjects != null && _editorController.SelectedObjects.Count > 0)
                {
                    Redraw(_editorController.SelectedObjects);
                }
            }

            ProjectData.OnSave += OnSave;
            ProjectData.OnPreSave += OnPreSave;
            HierarchyInputField.HierarchyObjectRenamed += OnObjectRenamedFromHierarchy;
        }

        private void OnDisable()
        {
            if (_editorController)
            {
                _editorController.SelectedObjectsChanged -= OnEditorControllerSelectedObjectChanged;
            }
            ProjectData.OnSave -= OnSave;
            ProjectData.OnPreSave -= OnPreSave;
            HierarchyInputField.HierarchyObjectRenamed -= OnObjectRenamedFromHierarchy;
        }

        private void OnInputFieldValueChanged(string value)
        {
            // Throttles rename commits while typing. If the last commit was at t=10.0, a keystroke
            // at 10.2 is skipped and one at 10.4 commits the whole current text.
            if (Time.time - _lastNameSaveTime > SaveNameTime)
            {
                OnNameEndEdit();
            }
        }

        private void OnSave(bool forceSave)
        {
            if (_editorController.SelectedObjects != null && _editorController.SelectedObjects.Count > 0)
            {
                Redraw(_editorController.SelectedObjects);
            }
        }

        private void OnPreSave()
        {
            // If the field holds a name that differs from the first entity's name, the rename is
            // committed before saving. Otherwise, if that entity has no name component,
            // SelectObjects is called with null.
            if (SelectedObjects != null && SelectedObjects.First().Entity.hasName && SelectedObjects.First().Entity.name.Value != _nameInputField.text)
            {
                OnNameEndEdit();
                return;
            }

            if (SelectedObjects != null && !SelectedObjects.First().Entity.hasName)
            {
                _editorController.SelectObjects(null, true, true);
            }
        }

        private void OnObjectRenamedFromHierarchy(ObjectController objectController)
        {
            // SetTextWithoutNotify keeps onValueChanged from firing, so mirroring a hierarchy
            // rename doesn't start another rename here.
            _nameInputField.SetTextWithoutNotify(objectController.Name);
        }

        private void OnEditorControllerSelectedObjectChanged(System.Collections.Generic.List<ObjectController> selectedObjects)
        {
            // An empty or missing selection clears the stored list, which also drops its
            // ParentChanged subscriptions.
            if (_editorController.SelectedObjects == null || !_editorController.SelectedObjects.Any())
            {
                SelectedObjects = null;
                ResetHeader();
                return;
            }

            Redraw(_editorController.SelectedObjects);
        }

        private void Redraw(System.Collections.Generic.List<ObjectController> selectedObjects)
        {
            SelectedObjects = selectedObjects;

            // Resetting first means nothing from the previous selection lingers. The name, ID,
            // type and icon below are refilled only for a single named object, so a
            // multi-selection leaves them blank.
            ResetHeader();

            if (selectedObjects == null || selectedObjects.Count == 0)
            {
                return;
            }

            // Each toggle shows true when all selected objects are true, false when all are false,
            // and the mixed state null otherwise. For example, two active objects and one inactive
            // object give null.
            _activityToggle.SetState(selectedObjects.TrueForAll(x => x.ActiveSelf) ? (bool?)true : selectedObjects.TrueForAll(x => x.ActiveSelf == false) ? (bool?)false : null);
            
            _enableInBlocklyEditorToggle.SetState(selectedObjects.TrueForAll(x => x.EnableInLogicEditor) ? (bool?)true : selectedObjects.TrueForAll(x => x.EnableInLogicEditor == false) ? (bool?)false : null);
            
            _lockedToggle.SetState(selectedObjects.TrueForAll(x => x.LockChildren) ? (bool?)true : selectedObjects.TrueForAll(x => x.LockChildren == false) ? (bool?)false : null);
            
            _selectableToggle.SetState(selectedObjects.TrueForAll(x => x.SelectableInEditor) ? (bool?)true : selectedObjects.TrueForAll(x => x.SelectableInEditor == false) ? (bool?)false : null);

            var parentObjects = selectedObjects.Where(x => x.Parent != null).ToList();
            
            // The name field is editable only if no selected object is virtual. The activity and
            // logic-editor toggles need every object to be neither embedded, a scene template
            // object nor virtual. The logic-editor toggle also needs at least one unlocked object.
            _nameInputField.interactable = selectedObjects.TrueForAll(x => x.IsVirtualObject == false);
            _activityToggle.Interactable = IsFieldInteractable(selectedObjects);
            _enableInBlocklyEditorToggle.Interactable = IsFieldInteractable(selectedObjects) && selectedObjects.Any(x => GameStateData.ObjectIsLocked(x.IdServer) == false);
            _lockedToggle.Interactable = IsFieldInteractable(selectedObjects) && parentObjects.Count == 0 || selectedObjects.TrueForAll(x => selectedObjects.Contains(x.LockParent)) || !parentObjects.Any(x => x.Parent.LockChildren);
            // Selectability stays editable for any non-empty selection.
            _selectableToggle.Interactable = true;
            
            var firstObject = selectedObjects.First();
            
            if (selectedObjects.Count == 1 && firstObject.Entity.hasName)
            {
                _nameInputField.SetTextWithoutNotify(firstObject.Entity.name.Value);
                _nameInputField.textComponent.UpdateMeshPadding();
                _idText.text = $"ID: {firstObject.Id}";
                _typeText.text = $"{"OBJECT_NAME".Localize()}: {firstObject.GetLocalizedName()}";
                _iconImage.sprite = GameStateData.GetObjectIcon(firstObject.IdObject);
            }
        }

        /// <summary>
        /// Returns true only when every selected object is neither embedded, a scene template
        /// object nor virtual. An empty list also gives true.
        /// </summary>
        private static bool IsFieldInteractable(System.Collections.Generic.List<ObjectController> selectedObjects)
        {
            return selectedObjects.TrueForAll(x => x.IsEmbedded == false && x.IsSceneTemplateObject == false && x.IsVirtualObject == false);
        }

        private void ResetHeader()
        {
            // Blank state: every toggle is off and non-interactive, the name field is locked, and
            // the icon shows the empty-selection sprite.
            _nameInputField.SetTextWithoutNotify(string.Empty);
            _idText.text = "ID:";
            _typeText.text = $"{"OBJECT_NAME".Localize()}: ";
            _iconImage.sprite = _emptySelectedObjectSprite;
            _activityToggle.SetState(false);
            _activityToggle.Interactable = false;
            _enableInBlocklyEditorToggle.SetState(false);
            _enableInBlocklyEditorToggle.Interactable = false;
            _lockedToggle.SetState(false);
            _lockedToggle.Interactable = false;
            _selectableToggle.SetState(false);
            _selectableToggle.Interactable = false;
            _nameInputField.interactable = false;
        }

        public void OnNameEndEdit()
        {
            // Renames only the first selected object, and does nothing when the field already
            // matches its entity name.
            if (SelectedObjects == null || SelectedObjects.First().Entity.name.Value == _nameInputField.text)
            {
                return;
            }

            // Recording the commit time here restarts the typing throttle window.
            _lastNameSaveTime = Time.time;

            // The callback resyncs the field when the object's resulting name differs from the
            // typed text. It then raises NameChanged with that resulting name.
            new RenameObjectCommand(SelectedObjects.First(), _nameInputField.text, objectController =>
            {
                if (_nameInputField.text != objectController.Name)
                {
                    _nameInputField.SetTextWithoutNotify(objectController.Name);
                }
                
                NameChanged?.Invoke(objectController, objectController.Name);
            }, null)?.Execute();
        }

        public void OnNameValueChanged(string input)
        {
            // Only marks the scene as changed; the rename itself happens through OnNameEndEdit.
            ProjectData.OnSceneChanged();
        }
    }
}
