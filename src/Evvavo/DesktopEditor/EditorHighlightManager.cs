/*
 * Highlights objects in the desktop editor. Each frame it raycasts from the mouse through the
 * editor camera and gives the object under the cursor a hover look; selected objects and their
 * descendants get a selection look. Before applying either look it saves the highlighter's config,
 * so the look can be undone when the hover or selection ends. Hovering is cleared while a gizmo
 * modifies objects, and a selection change clears the hover before the selection is updated.
 */
using System.Collections.Generic;
using UnityEngine;
using Evvavo.Public;

namespace Evvavo.DesktopEditor
{
    public class EditorHighlightManager : MonoBehaviour, IDesktopEditorManager
    {
        private EditorController _editorController;
        /// <summary>
        /// Selected list as received; compared by reference, so the same list instance is not
        /// applied twice.
        /// </summary>
        private List<ObjectController> _selectedObjects = new List<ObjectController>();
        /// <summary>
        /// Config each selected highlighter had before the selection look, restored on deselection.
        /// </summary>
        private Dictionary<Highlighter, IHighlightConfig> _previousSelectedConfigs = new Dictionary<Highlighter, IHighlightConfig>();
        /// <summary>
        /// Config the hovered highlighter had before the hover look; a single slot, since at most
        /// one object is hovered.
        /// </summary>
        private IHighlightConfig _previousHoverConfig;
        private ObjectController _hoverObject;
        /// <summary>
        /// True between a gizmo's modify start and finish.
        /// </summary>
        private bool _isBlockedByModify = false;

        /// <summary>
        /// ~0 sets every bit, so the ray tests every layer, with no distance limit.
        /// </summary>
        private const int RaycastMask = ~0;
        private const float RaycastDistance = Mathf.Infinity;

        private Camera EditorCamera => CameraManager.DesktopEditorCamera;

        private void Awake()
        {
            // Looked up once; if none is found, selection and gizmo events are never subscribed.
            _editorController = GetComponentInParent<EditorController>();
        }

        private void OnEnable()
        {
            if (_editorController != null)
            {
                _editorController.SelectedObjectsChanged += OnSelectedObjectChanged;
                _editorController.GizmoManager.ModifyStart += OnStartObjectModify;
                _editorController.GizmoManager.ModifyFinish += OnEndObjectModify;
            }

            ProjectData.DeletingObject += OnDeletingObject;
        }

        private void OnDisable()
        {
            if (_editorController != null)
            {
                _editorController.SelectedObjectsChanged -= OnSelectedObjectChanged;
                _editorController.GizmoManager.ModifyStart -= OnStartObjectModify;
                _editorController.GizmoManager.ModifyFinish -= OnEndObjectModify;
            }

            ProjectData.DeletingObject -= OnDeletingObject;
        }

        private void Update()
        {
            if (EditorCamera == null)
            {
                return;
            }

            // Over UI or with the mouse off screen, the current hover is kept; during a gizmo
            // modify it is cleared.
            if (EditorCanvasEventSystem.IsPointerOverUI)
            {
                return;
            }

            if (_isBlockedByModify)
            {
                HoverObject(null);
                return;
            }

            if (Input.mousePosition.x < 0 ||
                Input.mousePosition.x > Screen.width ||
                Input.mousePosition.y < 0 ||
                Input.mousePosition.y > Screen.height)
            {
                return;
            }

            Ray ray = EditorCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out RaycastHit hit, RaycastDistance, RaycastMask))
            {
                // The hit goes from its collider through its wrapper to the object controller. An
                // object already selected is never hover-highlighted, so its selection look stays.
                ObjectController obj = hit.collider.gameObject.GetWrapper()?.GetObjectController();
                if (obj && obj.SelectableInEditor)
                {
                    if (_selectedObjects == null || !_selectedObjects.Contains(obj))
                    {
                        HoverObject(obj);
                        return;
                    }
                }

                HoverObject(null);
            }
            else
            {
                HoverObject(null);
            }
        }

        private void OnDeletingObject(DeleteObjectEventArgs ea)
        {
            if (ea == null)
            {
                return;
            }

            // Only the reference is dropped; the highlight of an object being deleted is not
            // restored.
            if (Equals(_hoverObject, ea.ObjectController))
            {
                _hoverObject = null;
            }
        }

        private void OnSelectedObjectChanged(List<ObjectController> objects)
        {
            // The hover is cleared first, so a hovered object that is about to be selected has its
            // original config back before SelectCallback saves it. Otherwise the hover config
            // would be saved as its previous one.
            HoverObject(null);
            SelectObjects(objects);
        }

        public void OnStateChange(bool isEditor)
        {
            // Any state change clears both the hover and the selection looks.
            HoverObject(null);
            SelectObjects(null);
        }
        
        private void HoverObject(ObjectController obj)
        {
            if (Equals(_hoverObject, obj))
            {
                return;
            }

            // Undoes the old hover: restores its config and the enabled state that was kept in
            // IsSelected while it was hovered.
            HighlightObject(_hoverObject, highlight =>
            {
                highlight.SetConfig(_previousHoverConfig);
                highlight.IsEnabled = highlight.IsSelected;
            });

            _hoverObject = obj;

            HighlightObject(_hoverObject, highlight =>
            {
                // IsSelected stores whether the highlight was on before hovering, so the undo
                // above can restore it. Example: a highlight that was off shows while hovered and
                // is off again afterwards.
                highlight.IsSelected = highlight.IsEnabled;
                _previousHoverConfig = highlight.Config;
                highlight.SetConfig(HighlightAdapter.Instance.Configs.EditorHovered);
                highlight.IsEnabled = true;
            });
        }

        private void SelectObjects(List<ObjectController> objects)
        {
            if (Equals(_selectedObjects, objects))
            {
                return;
            }

            // The old selection loses its look before the new one gets it, so objects in both
            // lists end with the selection look.
            HighlightObjects(_selectedObjects, false);

            _selectedObjects = objects;

            HighlightObjects(_selectedObjects, true);
        }

        private void HighlightObjects(List<ObjectController> objects, bool isHighlighted)
        {
            if (objects == null)
            {
                return;
            }

            foreach (ObjectController obj in objects)
            {
                if (!obj.gameObject)
                {
                    continue;
                }
                // The object itself is appended to its descendants so the whole subtree is handled
                // together.
                List<ObjectController> objControllers = obj.Descendants;
                objControllers.Add(obj);
                foreach (var descendant in objControllers)
                {
                    if (isHighlighted)
                    {
                        HighlightObject(descendant, SelectCallback);
                        // While selected, a descendant that becomes active gets the look again,
                        // since inactive objects get no highlighter here.
                        descendant.ActivityChanged += OnObjectActivityChanged;
                    }
                    else
                    {
                        // Unsubscribed before the restore, so a later activation no longer
                        // reselects it.
                        descendant.ActivityChanged -= OnObjectActivityChanged;
                        HighlightObject(descendant, DeselectCallback);
                    }
                }
            }
        }

        private void HighlightObject(ObjectController obj, System.Action<Highlighter> highlightAction)
        {
            if (obj == null)
            {
                return;
            }

            Highlighter highlight = GetHighlightEffect(obj);
            if (highlight != null)
            {
                highlightAction.Invoke(highlight);
            }
        }

        private void OnObjectActivityChanged(ObjectController objectController, bool isActive)
        {
            // Deactivation needs no handling; only activation reapplies the selection look.
            if (!isActive)
            {
                return;
            }

            HighlightObject(objectController, SelectCallback);
        }

        private void SelectCallback(Highlighter highlight)
        {
            // Each highlighter keeps its own previous config, saved once while it stays selected,
            // so a second call for it does not save the selection config.
            if (!_previousSelectedConfigs.ContainsKey(highlight))
            {
                _previousSelectedConfigs[highlight] = highlight.Config;
            }
            highlight.SetConfig(HighlightAdapter.Instance.Configs.EditorSelected);
            highlight.IsEnabled = true;
            
        }

        private void DeselectCallback(Highlighter highlight)
        {
            // Restores the saved config if there is one, then switches the highlight off in every
            // case.
            if (_previousSelectedConfigs.TryGetValue(highlight, out IHighlightConfig previousConfig))
            {
                highlight.SetConfig(previousConfig);
                _previousSelectedConfigs.Remove(highlight);
            }
            highlight.IsEnabled = false;
        }

        private Highlighter GetHighlightEffect(ObjectController obj)
        {
            // Null, destroyed or inactive-in-hierarchy objects give no highlighter, so callers
            // skip them; an object without a Highlighter component also gives null.
            if (obj == null || !obj.gameObject || !obj.ActiveInHierarchy)
            {
                return null;
            }

            return obj.gameObject.GetComponent<Highlighter>();
        }

        private void OnStartObjectModify()
        {
            _isBlockedByModify = true;
        }

        private void OnEndObjectModify()
        {
            _isBlockedByModify = false;
        }
    }
}
