/*
 * Keeps the inspector's position, rotation and scale fields in step with the selected objects, and
 * turns edits in those fields into transform-change commands. Selection, modification, undo/redo
 * and parent-change events all lead to Redraw. Redraw shows one object's local values, or a
 * per-axis group value with a dash where the objects differ, or empty locked fields when nothing
 * is selected. An edit runs in three steps: StartEdit takes a snapshot of every affected
 * transform, Changed applies each keystroke live and may register a temporary command, and EndEdit
 * registers the final command against the snapshot and removes the temporary ones. Update applies
 * the pending change once more after its countdown runs out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using Evvavo.DesktopEditor.Commands;
using Evvavo.Models.Data;
using Evvavo.Public;
using Vector3 = UnityEngine.Vector3;

namespace Evvavo.DesktopEditor.UI
{
    public class InspectorTransformHandler : MonoBehaviour
    {
        /// <summary>
        /// Largest per-axis difference at which two selected objects still count as equal in the
        /// group display. For example, X values 1.00005 and 1 show as the first object's value,
        /// "1".
        /// </summary>
        private const float FloatTolerance = 0.0001f;
        /// <summary>
        /// Stored in _zeroScaleAdditionalTime when an edited scale has a zero component. Update
        /// applies a pending change only when the countdown plus that stored value reaches zero.
        /// </summary>
        private const float ZeroScaleTimeout = 1f;
        /// <summary>
        /// Text put in a group axis when the selected objects differ on it. SetGroupField stops
        /// comparing an axis once it holds this sign, and VectorComponentInputField skips start and
        /// end edit when a field's text is this sign.
        /// </summary>
        private const string MultiDifferentValueSign = "-";

        [SerializeField]
        private Vector3InputHandler _positionHandler;
        [SerializeField]
        private Vector3InputHandler _rotationHandler;
        [SerializeField]
        private Vector3InputHandler _scaleHandler;

        /// <summary>
        /// Collected in Awake only to attach decimal-number validation to every TMP field under
        /// this object.
        /// </summary>
        private TMP_InputField[] _inputFields;
        
        /// <summary>
        /// Found on a parent in Awake. It supplies the selection, the gizmo events and command
        /// creation.
        /// </summary>
        private EditorController _editorController;

        /// <summary>
        /// True between the gizmo's ModifyStart and ModifyFinish, so FixedUpdate redraws on every
        /// fixed step while the gizmo moves objects.
        /// </summary>
        private bool _redrawOn;

        /// <summary>
        /// Local transforms of the affected objects, taken in OnStartEdit. They serve as the old
        /// state of the final command, but only when their count still matches the current
        /// selection.
        /// </summary>
        private List<TransformDT> _startedTransformState = new List<TransformDT>();
        /// <summary>
        /// Temporary commands registered while typing. OnEndEdit removes them from CommandsManager,
        /// so the history keeps only the final command.
        /// </summary>
        private readonly List<Commands.Command> _tempCommands = new List<Commands.Command>();

        /// <summary>
        /// True while a typed change is pending. ApplyTransformChanges does nothing while this is
        /// false.
        /// </summary>
        private bool _changed;
        /// <summary>
        /// Seconds left before Update applies the last change again. OnChanged resets it to
        /// EditorSettings.LastEditTimeOut on every keystroke.
        /// </summary>
        private float _changeCountdown;

        private float _zeroScaleAdditionalTime;

        /// <summary>
        /// Unscaled time of the last temporary command. It limits typing to at most one temporary
        /// command per LastEditTimeOut.
        /// </summary>
        private float _lastTempCommandSaveTime = 0f;

        /// <summary>
        /// The last field and transform part seen by OnChanged, which Update uses when it applies
        /// the change again.
        /// </summary>
        private VectorComponentInputField _lastModifiedVectorInputField;
        private TransformPart _lastModifiedTransformPart;

        /// <summary>
        /// Tags each handler with its transform part so their events report which vector was
        /// edited.
        /// </summary>
        private void Awake()
        {
            _positionHandler.TransformPart = TransformPart.Position;
            _rotationHandler.TransformPart = TransformPart.Rotation;
            _scaleHandler.TransformPart = TransformPart.Scale;

            _editorController = GetComponentInParent<EditorController>();
            
            //Input field validation
            _inputFields = GetComponentsInChildren<TMP_InputField>();
            foreach (TMP_InputField inputField in _inputFields)
            {
                // The foreach variable is fresh on each pass, so each lambda validates against its
                // own field.
                inputField.onValidateInput += (text, index, addedChar) => PropertyFieldUtils.ValidateInput(text, index, addedChar, TMP_InputField.ContentType.DecimalNumber, inputField);
            }
            
            // Undo and redo are subscribed here rather than in OnEnable, so they refresh the
            // fields even while this component is disabled. They are removed only in OnDestroy.
            CommandsManager.OnRedo += Redraw;
            CommandsManager.OnUndo += Redraw;
        }

        private void OnDestroy()
        {
            CommandsManager.OnRedo -= Redraw;
            CommandsManager.OnUndo -= Redraw;
        }

        /// <summary>
        /// Performs initialization during each activation of the game object.
        /// </summary>
        private void OnEnable()
        {
            //Подписка на смену параметров
            if (_editorController && _editorController.GizmoManager)
            {
                // These subscriptions are made only when both the controller and its gizmo manager
                // exist.
                _editorController.SelectedObjectsChanged += OnEditorControllerSelectedObjectChanged;
                _editorController.SelectedObjectModified += EditorControllerOnSelectedObjectModified;
                _editorController.GizmoManager.ModifyStart += GizmoManagerOnModifyStart;
                _editorController.GizmoManager.ModifyFinish += GizmoManagerOnModifyFinish;
            }

            //Подписка на смену параметров
            _positionHandler.StartEdit += OnStartEdit;
            _rotationHandler.StartEdit += OnStartEdit;
            _scaleHandler.StartEdit += OnStartEdit;

            _positionHandler.Changed += OnChanged;
            _rotationHandler.Changed += OnChanged;
            _scaleHandler.Changed += OnChanged;

            _positionHandler.EndEdit += OnEndEdit;
            _rotationHandler.EndEdit += OnEndEdit;
            _scaleHandler.EndEdit += OnEndEdit;
            
            ProjectData.ParentChangedObjects += OnParentChanged;

            // Fills the fields from the current selection as soon as the inspector becomes active.
            Redraw();
        }

        private void OnDisable()
        {
            if (_editorController)
            {
                _editorController.SelectedObjectsChanged -= OnEditorControllerSelectedObjectChanged;
                _editorController.SelectedObjectModified -= EditorControllerOnSelectedObjectModified;
                _editorController.GizmoManager.ModifyStart -= GizmoManagerOnModifyStart;
                _editorController.GizmoManager.ModifyFinish -= GizmoManagerOnModifyFinish;
            }

            _positionHandler.StartEdit -= OnStartEdit;
            _rotationHandler.StartEdit -= OnStartEdit;
            _scaleHandler.StartEdit -= OnStartEdit;

            _positionHandler.Changed -= OnChanged;
            _rotationHandler.Changed -= OnChanged;
            _scaleHandler.Changed -= OnChanged;

            _positionHandler.EndEdit -= OnEndEdit;
            _rotationHandler.EndEdit -= OnEndEdit;
            _scaleHandler.EndEdit -= OnEndEdit;
            
            ProjectData.ParentChangedObjects -= OnParentChanged;
        }

        private void Update()
        {
            if (_changed)
            {
                // Counts down in unscaled time and is clamped at zero, so it never goes negative.
                _changeCountdown = Math.Max(_changeCountdown - Time.unscaledDeltaTime, 0);

                if (_changeCountdown + _zeroScaleAdditionalTime <= Mathf.Epsilon)
                {
                    // True when more than LastEditTimeOut has passed since the last temporary
                    // command. In that case this deferred apply also registers a temporary
                    // command.
                    bool needToAdd = Time.unscaledTime - _lastTempCommandSaveTime > EditorSettings.LastEditTimeOut;
                    _zeroScaleAdditionalTime = 0f;
                    // Passes needToAdd as both flags. This registers only a temporary command,
                    // never the final one.
                    ApplyTransformChanges(_lastModifiedTransformPart, _lastModifiedVectorInputField, needToAdd, needToAdd);
                    _changed = false;
                }
            }
        }

        private void GizmoManagerOnModifyStart()
        {
            _redrawOn = true;
        }

        private void GizmoManagerOnModifyFinish()
        {
            _redrawOn = false;
        }

        private void EditorControllerOnSelectedObjectModified(ObjectController objectController)
        {
            Redraw();
        }

        private void FixedUpdate()
        {
            if (_redrawOn)
            {
                // Runs each fixed step while a gizmo drag is active, so the fields follow the
                // moving objects.
                Redraw();
            }
        }

        /// <summary>
        /// With one selected object, it writes that controller's affected local transform using
        /// overrideValue true, which replaces even a focused field that is being edited. With
        /// several objects, it shows group text. With none, it locks and clears all three handlers.
        /// </summary>
        private void Redraw()
        {
            if (_editorController.SelectedObjectsTransform != null && _editorController.SelectedObjectsTransform.Count > 0)
            {
                //Включается доступность изменения трансформа
                SetInteractable();
                // A null first transform takes the group path instead.
                if (_editorController.SelectedObjectsTransform.Count == 1 && _editorController.SelectedObjectsTransform[0])
                {
                    var selectedObjectController = _editorController.SelectedObjects[0];
                    var objectTransform = selectedObjectController.GetAffectedTransform();

                    _positionHandler.SetValue(objectTransform.localPosition, true);
                    _rotationHandler.SetValue(objectTransform.localEulerAngles, true);
                    _scaleHandler.SetValue(objectTransform.localScale, true);
                }
                else
                {
                    SetGroupValue();
                }
            }
            else
            {
                //выключается доступность изменения трансформа
                SetInteractable(false);

                _positionHandler.ResetValue();
                _rotationHandler.ResetValue();
                _scaleHandler.ResetValue();
            }
        }

        /// <summary>
        /// Установить доступность изменения трансформа.
        /// </summary>
        private void SetInteractable()
        {
            // Player and scene-template objects lock every field.
            bool isInteractable = _editorController.SelectedObjects.All(x => x.IsPlayerObject == false && x.IsSceneTemplateObject == false);
            if (isInteractable)
            {
                // If any selected object has a SpawnPoint, position stays editable, only the Y
                // rotation is editable and scale is locked.
                if (_editorController.SelectedObjectsTransform.Any(x => x && x.GetComponent<SpawnPoint>()))
                {
                    _positionHandler.SetInteractable(true);
                    _rotationHandler.SetInteractableXYZ(false, true, false);
                    _scaleHandler.SetInteractable(false);
                    return;
                }
                // Otherwise, embedded and virtual objects also lock every field.
                isInteractable = _editorController.SelectedObjects.All(x => x.IsPlayerObject == false && x.IsSceneTemplateObject == false && x.IsEmbedded == false && x.IsVirtualObject == false);
            }

            SetInteractable(isInteractable);
        }

        private void SetInteractable(bool isInteractable)
        {
            _positionHandler.SetInteractable(isInteractable);
            _rotationHandler.SetInteractable(isInteractable);
            _scaleHandler.SetInteractable(isInteractable);
        }

        /// <summary>
        /// Compares each affected transform with the first one, axis by axis. For example,
        /// positions (1,2,3) and (1,5,3) show as "1", "-", "3".
        /// </summary>
        private void SetGroupValue()
        {
            List<UnityEngine.Transform> listSelectedObjectsTransform = GetSelectedGhosts().ToList();

            // If nothing is selected or the first transform is null, it returns and leaves the
            // fields unchanged.
            if (!listSelectedObjectsTransform.Any()) { return; }

            UnityEngine.Transform startTransform = listSelectedObjectsTransform.First();

            if (!startTransform) { return; }

            var positionString = new Vector3String();
            var rotationString = new Vector3String();
            var scaleString = new Vector3String();

            // Null transforms are skipped. The first transform is compared with itself too, which
            // fills each axis with its own value.
            foreach (var objectTransform in listSelectedObjectsTransform.Where(objectTransform => objectTransform))
            {
                SetGroupField(startTransform.localPosition, objectTransform.localPosition, positionString);
                SetGroupField(startTransform.localRotation.eulerAngles, objectTransform.localRotation.eulerAngles, rotationString);
                SetGroupField(startTransform.localScale, objectTransform.localScale, scaleString);
            }

            _positionHandler.ShowGroupValue(positionString.x, positionString.y, positionString.z);
            _rotationHandler.ShowGroupValue(rotationString.x, rotationString.y, rotationString.z);
            _scaleHandler.ShowGroupValue(scaleString.x, scaleString.y, scaleString.z);
        }

        /// <summary>
        /// Holds the text for each axis. Each axis starts empty and becomes either a number or the
        /// dash.
        /// </summary>
        private class Vector3String
        {
            public string x = "";
            public string y = "";
            public string z = "";
        }

        /// <summary>
        /// Once an axis holds the dash it keeps it. Otherwise it takes the first vector's value in
        /// invariant format, so the number shown always comes from the first object.
        /// </summary>
        private static void SetGroupField(Vector3 firstVector, Vector3 nextVector, Vector3String stringVector)
        {
            if (stringVector.x != MultiDifferentValueSign)
            {
                stringVector.x = Math.Abs(firstVector.x - nextVector.x) > FloatTolerance ? MultiDifferentValueSign : firstVector.x.ToString(CultureInfo.InvariantCulture);
            }

            if (stringVector.y != MultiDifferentValueSign)
            {
                stringVector.y = Math.Abs(firstVector.y - nextVector.y) > FloatTolerance ? MultiDifferentValueSign : firstVector.y.ToString(CultureInfo.InvariantCulture);
            }

            if (stringVector.z != MultiDifferentValueSign)
            {
                stringVector.z = Math.Abs(firstVector.z - nextVector.z) > FloatTolerance ? MultiDifferentValueSign : firstVector.z.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void OnEditorControllerSelectedObjectChanged(List<ObjectController> selectedObjects)
        {
            Redraw();
        }

        /// <summary>
        /// Replaces only the edited field's axis with that field's Value and keeps the other axes.
        /// For example, (1,2,3) with Y edited to 7 becomes (1,7,3), so every selected object gets
        /// the same Y but keeps its own X and Z.
        /// </summary>
        private static Vector3DT ChangeFocusedField(Vector3DT newVector, VectorComponentInputField handler)
        {
            var updatedVector = newVector;
            switch (handler.Axis)
            {
                case VectorAxis.X:
                    updatedVector.x = handler.Value;
                    break;
                case VectorAxis.Y:
                    updatedVector.y = handler.Value;
                    break;
                case VectorAxis.Z:
                    updatedVector.z = handler.Value;
                    break;
            }

            return updatedVector;
        }

        /// <summary>
        /// Runs lazily and is evaluated again on every enumeration. Entries are null where no
        /// controller was found.
        /// </summary>
        private IEnumerable<UnityEngine.Transform> GetSelectedGhosts()
        {
            return _editorController.SelectedObjectsTransform.Select(GetAffectedTransform);
        }

        private UnityEngine.Transform GetAffectedTransform(UnityEngine.Transform source)
        {
            // Returns null when the transform or its object is gone, or when no object controller
            // is found.
            if (!source || !source.gameObject){ return null; }

            var targetGameObject = source.gameObject;
            var targetWrapper = targetGameObject.GetWrapper(); 
            var foundController = targetWrapper.GetObjectController();

            return foundController?.GetAffectedTransform();
        }

        /// <summary>
        /// Applies each keystroke immediately and starts the countdown for Update to apply it
        /// again.
        /// </summary>
        private void OnChanged(TransformPart transformPart, VectorComponentInputField handler)
        {
            _changed = true;
            _lastModifiedTransformPart = transformPart;
            _lastModifiedVectorInputField = handler;
            _changeCountdown = EditorSettings.LastEditTimeOut;
            bool needToAdd = Time.unscaledTime - _lastTempCommandSaveTime > EditorSettings.LastEditTimeOut;
            // Passes needToAdd as both flags, so typing registers only temporary commands, at most
            // one per LastEditTimeOut.
            ApplyTransformChanges(transformPart, handler, needToAdd, needToAdd);
        }

        private void OnEndEdit(TransformPart transformPart, VectorComponentInputField handler)
        {
            // Forces _changed so the final apply runs even if Update has already cleared it.
            _changed = true;
            // Sets addCommand true and leaves addTempCommand false. This is the only path that
            // registers the final command.
            ApplyTransformChanges(transformPart, handler, true);
            _changed = false;
            // Removes the intermediate commands so one undo returns to the state before the edit
            // began.
            _tempCommands.ForEach(CommandsManager.RemoveCommand);
            _tempCommands.Clear();
        }

        /// <summary>
        /// Builds old and new local transforms for each affected object, changing only the edited
        /// axis of the edited part. It then applies them through a command created by the editor
        /// controller and redraws.
        /// </summary>
        private void ApplyTransformChanges(TransformPart transformPart, VectorComponentInputField handler, bool addCommand, bool addTempCommand = false)
        {
            if (!_changed)
            {
                return;
            }

            if (_editorController.SelectedObjectsTransform == null)
            {
                return;
            }

            var oldTransforms = new List<TransformDT>();
            var newTransforms = new List<TransformDT>();

            IEnumerable<UnityEngine.Transform> ghosts = GetSelectedGhosts();

            foreach (UnityEngine.Transform ghost in ghosts)
            {
                oldTransforms.Add(ghost.ToLocalTransformDT());
                newTransforms.Add(ghost.ToLocalTransformDT());

                switch (transformPart)
                {
                    case TransformPart.Position:
                        newTransforms[newTransforms.Count - 1].PositionDT = ChangeFocusedField((Vector3DT) ghost.localPosition, handler);
                        break;
                    case TransformPart.Rotation:
                        // The edited Euler angles are turned back into a quaternion. The other
                        // axes come from the object's current localEulerAngles.
                        newTransforms[newTransforms.Count - 1].RotationDT = (QuaternionDT) Quaternion.Euler((Vector3) ChangeFocusedField((Vector3DT) ghost.localEulerAngles, handler));
                        break;
                    case TransformPart.Scale:
                        var newScale = ChangeFocusedField((Vector3DT) ghost.localScale, handler);
                        // Any zero scale axis sets the zero-scale hold that Update checks.
                        if (newScale.x == 0f || newScale.y == 0f || newScale.z == 0f)
                        {
                            _zeroScaleAdditionalTime = ZeroScaleTimeout; //Обработка случая 0 в скейле
                        }
                        newTransforms[newTransforms.Count - 1].ScaleDT = newScale;

                        break;
                }
            }

            // The final command uses the OnStartEdit snapshot as its old state only when the
            // object count still matches. Otherwise the old state is the state just before this
            // change.
            bool isAddCommand = addCommand && !addTempCommand && _startedTransformState.Count == ghosts.Count();
            ModifyCommand modifyCommand = _editorController.CreateChangeTransformCommand(isAddCommand ? _startedTransformState : oldTransforms, newTransforms, addCommand);
            
            _editorController.ApplyModifyCommand(modifyCommand);

            Redraw();

            if (isAddCommand)
            {
                // After a final command, the snapshot is replaced with the state just before this
                // change.
                _startedTransformState = oldTransforms;
            }

            // Only temporary commands are tracked for removal and reset the throttle time.
            if (addCommand && addTempCommand)
            {
                _lastTempCommandSaveTime = Time.unscaledTime;
                _tempCommands.Add(modifyCommand);
            }
        }

        /// <summary>
        /// Clears any pending change and takes the snapshot that the final command will use as its
        /// old state.
        /// </summary>
        private void OnStartEdit(TransformPart transformPart, VectorComponentInputField handler)
        {
            _changed = false;
            _startedTransformState.Clear();

            foreach (UnityEngine.Transform ghost in GetSelectedGhosts())
            {
                _startedTransformState.Add(ghost.ToLocalTransformDT());
            }
        }

        private void OnParentChanged(ParentChangedObjectsEventArgs ea)
        {
            Redraw();
        }
    }
}
