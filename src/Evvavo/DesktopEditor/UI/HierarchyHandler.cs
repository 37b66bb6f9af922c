/*
 * Keeps a tree view of the current scene in step with the editor's project data and sends tree
 * actions back to it. Project events either change rows directly or set a flag that LateUpdate
 * turns into one RedrawContent per frame. Selection goes to EditorController, drops become a
 * SetParentCommand, and expand or collapse state is stored per object id. _updateTreeItems and
 * _updateEditorSelectedObject are cleared around each hand-off so the echo from the other side is
 * ignored. A non-empty filter replaces the tree with a flat list, and arrow keys move the
 * selection with key-repeat timing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Battlehub.UIControls;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Evvavo.Data.ServerData;

using Evvavo.DesktopEditor.Commands;
using SetParentCommand = Evvavo.Commands.SetParentCommand;


namespace Evvavo.DesktopEditor.UI
{
    public class HierarchyHandler : MonoBehaviour
    {
        /// <summary>
        /// Typed filter text; when it is not empty, the tree shows a flat list of matching objects
        /// instead of the scene tree.
        /// </summary>
        [SerializeField]
        private TMP_InputField _filterInputField;

        [SerializeField]
        private TreeView _treeView;

        private enum SelectionDirection
        {
            Up,
            Down
        }

        private enum SelectionState
        {
            NoPress,
            ShortPress,
            LongPress
        }

        private const     char  NonBreakingSpace    = '\u00A0';
        /// <summary>
        /// Held arrow key: the first move is immediate, the second comes after 0.8 s, then one
        /// every 0.15 s.
        /// </summary>
        private const     float LongPressSelectionDebounce  = 0.8f;
        private const     float ShortPressSelectionDebounce = 0.15f;

        private InspectorHeaderHandler _headerHandler;
        /// <summary>
        /// Scene row object, fetched again on each redraw or filter; used as the parent row when a
        /// root object is removed.
        /// </summary>
        private Scene                  _sceneItem;
        private EditorController       _editorController;
        /// <summary>
        /// Cleared while this class itself changes the editor selection or parents, so ProjectData
        /// events raised meanwhile are ignored.
        /// </summary>
        private bool                   _updateTreeItems         = true;
        /// <summary>
        /// Cleared while the tree's selection is set from ProjectData, so OnSelectionChanged does
        /// not send it straight back to the editor.
        /// </summary>
        private bool                   _updateEditorSelectedObject = true;
        /// <summary>
        /// True while Left Shift is held, read each Update; arrow moves then extend a range instead
        /// of replacing the selection.
        /// </summary>
        private bool                   _expandSelection;
        /// <summary>
        /// Moving end of a Shift range; arrow moves start from it instead of from the tree's
        /// SelectedItem.
        /// </summary>
        private object                 _lastSelectedItem;
        /// <summary>
        /// Scene found once in Start; its Data holds the expand states that OnItemDataBinding
        /// restores after a redraw.
        /// </summary>
        private Scene                  _scene;
        /// <summary>
        /// Set by any code wanting a redraw; LateUpdate clears it and redraws once, however many
        /// requests came that frame.
        /// </summary>
        private bool                   _redrawRequired;

        /// <summary>
        /// Spawned object to scroll to after the next Redrawn, with the scroll position saved
        /// before that redraw; _subscribedForFocusOnSpawned stops a second spawn from replacing
        /// them until then.
        /// </summary>
        private ObjectController _spawnedObjectControllerToFocus;
        private Vector2          _lastContentPositionBeforeRedraw;
        private bool             _subscribedForFocusOnSpawned;

        /// <summary>
        /// Key-repeat state: time held since the last move, the wait before the next move, and
        /// which phase of the hold it is in.
        /// </summary>
        private float          _selectionTime;
        private float          _selectionDebounce;
        private SelectionState _selectionState;

        /// <summary>
        /// Raised at the end of every RedrawContent, the filtered path included.
        /// </summary>
        public event Action Redrawn;


        /// <summary>
        /// Initialization
        /// </summary>
        private void Awake()
        {
            // Looked up among the parents, so the handler must sit under an EditorController;
            // selection and camera focus go through it.
            _editorController = GetComponentInParent<EditorController>();

            if (!_headerHandler)
            {
                _headerHandler = FindObjectOfType<InspectorHeaderHandler>();
            }
        }

        /// <summary>
        /// Start
        /// </summary>
        private void Start()
        {
            // Without a tree view or a project scene, no tree or ProjectData events are subscribed
            // and the hierarchy stays empty.
            if (!_treeView)
            {
                return;
            }

            _scene = ProjectData.ProjectStructure.Scenes.GetProjectScene(ProjectData.SceneId);

            if (_scene is null)
            {
                return;
            }

            // InitializationState is true only for the subscriptions and the first RedrawContent
            // below.
            _treeView.InitializationState = true;
            _treeView.ItemDataBinding += OnItemDataBinding;
            _treeView.SelectionChanged += OnSelectionChanged;
            _treeView.ItemExpanding += OnItemExpanding;
            _treeView.ItemCollapsing += OnItemCollapsing;
            _treeView.ItemDrop += OnItemDrop;
            _treeView.ItemDoubleClick += OnDoubleClickOnItem;

            ProjectData.SelectObjects += ProjectDataOnSelectObjects;
            ProjectData.ParentChangedObjects += ProjectDataOnParentChangedObjects;

            // The redraw this schedules raises Redrawn, which can finish a pending spawn focus.
            ProjectData.ObjectSpawnProcessCompleted += ForceRedraw;

            RedrawContent();
            _treeView.InitializationState = false;
        }
        
        private void ProcessScrollKeys()
        {
            // Arrow keys are ignored while any input field has focus, so typing in a field does
            // not move the hierarchy selection.
            if (InputFieldHandler.AnyIsFocused)
            {
                return;
            }

            var upPressed = Input.GetKey(KeyCode.UpArrow);
            var downPressed = Input.GetKey(KeyCode.DownArrow);

            // Releasing both keys resets the timer and the phase, so the next press moves at once
            // again.
            if (!upPressed && !downPressed)
            {
                _selectionTime = 0;

                if (_selectionState == SelectionState.NoPress)
                {
                    return;
                }

                _selectionState = SelectionState.NoPress;

                return;
            }

            // Down wins when both arrows are held.
            var direction = downPressed ? SelectionDirection.Down : SelectionDirection.Up;

            // First frame of a press: move once right away, then wait the long delay before
            // repeating.
            if (_selectionState == SelectionState.NoPress)
            {
                _selectionState = SelectionState.ShortPress;
                _selectionDebounce = LongPressSelectionDebounce;

                MoveSelection(direction);
            }

            // Unscaled time, so the repeat rate does not follow Time.timeScale.
            _selectionTime += Time.unscaledDeltaTime;

            // Example: pressed at t=0 it moves; once more than 0.8 s has built up the phase turns
            // to LongPress and it moves again; after that it moves each time more than 0.15 s has
            // built up, the timer restarting from 0 after each move.
            if (_selectionTime <= _selectionDebounce)
            {
                return;
            }

            if (_selectionState == SelectionState.ShortPress)
            {
                _selectionState = SelectionState.LongPress;
                _selectionDebounce = ShortPressSelectionDebounce;
            }

            MoveSelection(direction);
            _selectionTime = 0;
        }

        private void Update()
        {
            // Read before ProcessScrollKeys, so Shift pressed this frame already extends the
            // range.
            _expandSelection = Input.GetKey(KeyCode.LeftShift);

            ProcessScrollKeys();
        }

        private void LateUpdate()
        {
            // Done in LateUpdate, so several requests in one frame from events and Update cause a
            // single redraw.
            if (_redrawRequired)
            {
                _redrawRequired = false;
                RedrawContent();
            }
        }

        private void ForceRedraw()
        {
            _redrawRequired = true;
        }

        private void OnEnable()
        {
            StartCoroutine(DelayedInitialization());
        }

        /// <summary>
        /// Waits two frames, then subscribes the ProjectData, filter, header and rename handlers;
        /// Start's subscriptions are separate and only removed in OnDestroy.
        /// </summary>
        private IEnumerator DelayedInitialization()
        {
            yield return null;
            yield return null;

            ProjectData.DeletingObject += OnDeletingObject;
            ProjectData.ObjectSpawned += ProjectDataOnObjectSpawned;
            ProjectData.SceneRenamed += ForceRedraw;

            _filterInputField.onValueChanged.AddListener(OnFilterValueChanged);
            // Applies whatever filter text the field already holds; with empty text this only
            // schedules a redraw.
            OnFilterValueChanged(_filterInputField.text);

            if (_headerHandler)
            {
                _headerHandler.NameChanged += HeaderHandlerOnNameChanged;
            }

            HierarchyInputField.HierarchyObjectRenamed += OnInputFieldObjectHierarchyObjectRenamed;
        }

        private void OnInputFieldObjectHierarchyObjectRenamed(ObjectController objectController)
        {
            // An inline rename in the tree is handled like a rename in the inspector header.
            HeaderHandlerOnNameChanged(objectController, objectController.Name);
        }

        private void OnDisable()
        {
            // Undoes each subscription made in DelayedInitialization; removing a handler that was
            // never added does nothing.
            ProjectData.DeletingObject -= OnDeletingObject;
            ProjectData.ObjectSpawned -= ProjectDataOnObjectSpawned;
            ProjectData.SceneRenamed -= ForceRedraw;

            _filterInputField.onValueChanged.RemoveListener(OnFilterValueChanged);

            if (_headerHandler)
            {
                _headerHandler.NameChanged -= HeaderHandlerOnNameChanged;
            }

            HierarchyInputField.HierarchyObjectRenamed -= OnInputFieldObjectHierarchyObjectRenamed;
        }

        private void OnDestroy()
        {
            if (!_treeView)
            {
                return;
            }

            // Removes what Start added; Start runs once per component, while OnEnable and
            // OnDisable pair up on each toggle.
            _treeView.ItemDataBinding -= OnItemDataBinding;
            _treeView.SelectionChanged -= OnSelectionChanged;
            _treeView.ItemExpanding -= OnItemExpanding;
            _treeView.ItemCollapsing -= OnItemCollapsing;
            _treeView.ItemDrop -= OnItemDrop;
            _treeView.ItemDoubleClick -= OnDoubleClickOnItem;

            ProjectData.SelectObjects -= ProjectDataOnSelectObjects;
            ProjectData.ParentChangedObjects -= ProjectDataOnParentChangedObjects;
            ProjectData.ObjectSpawnProcessCompleted -= ForceRedraw;
        }

        private void ProjectDataOnParentChangedObjects(ParentChangedObjectsEventArgs ea)
        {
            // A parent change reported while this class runs its own drop command causes no
            // redraw; others schedule one.
            if (_updateTreeItems == false)
            {
                return;
            }

            _redrawRequired = true;
        }

        private void ProjectDataOnSelectObjects(SelectObjectsEventArgs ea)
        {
            if (ea is null || _updateTreeItems == false)
            {
                return;
            }

            // The tree selection is set with _updateEditorSelectedObject cleared, so
            // OnSelectionChanged ignores it; ancestors are then expanded and the last listed
            // object scrolled into view.
            _updateEditorSelectedObject = false;

            _treeView.SelectedItems = ea.ObjectControllers;
            ExpandSelection(ea.ObjectControllers);

            _updateEditorSelectedObject = true;

            var objectControllers = ea.ObjectControllers;

            // With a null or empty list there is nothing to expand or focus.
            if (objectControllers != null && objectControllers.Count > 0)
            {
                var lastSelectedObjectController = ea.ObjectControllers[^1];

                FocusOn(lastSelectedObjectController);
            }
        }

        /// <summary>
        /// Разворачивает дерево иерархии рекурсивно, для списка контроллеров объектов. Если объекты являются прямыми дочерними объектами сцены, разворачивает сцену.
        /// </summary>
        private void ExpandSelection(List<ObjectController> objectControllers)
        {
            if (objectControllers is null)
            {
                return;
            }
            
            foreach (var objectController in objectControllers)
            {
                ExpandSelectionRecursively(objectController);
            }
        }

        /// <summary>
        /// Recurses to the root first, so ancestors are expanded from the top down. Example: for C
        /// under B under A, the scene row is expanded, then A, then B; C itself is left as it is.
        /// </summary>
        private void ExpandSelectionRecursively(ObjectController item)
        {
            if (item.Parent is null)
            {
                // Index 0 is the scene row, which RedrawContent and OnFilterValueChanged put
                // first.
                _treeView.GetTreeViewItem(0).IsExpanded = true;
                return;
            }

            ExpandSelectionRecursively(item.Parent);

            var treeViewItem = _treeView.GetTreeViewItem(item.Parent);

            // A parent with no row, such as one left out by the filter, is skipped.
            if (treeViewItem)
            {
                treeViewItem.IsExpanded = true;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedArgs e)
        {
            if (_updateEditorSelectedObject == false)
            {
                return;
            }

            if (_treeView.SelectedItems is null)
            {
                return;
            }

            // Rows that are not objects, such as the scene row, are dropped from the list sent to
            // the editor.
            var selectedControllers = _treeView.SelectedItems.OfType<ObjectController>().ToList();

            // Any ProjectData selection event raised during this call is ignored by
            // ProjectDataOnSelectObjects.
            _updateTreeItems = false;
            _editorController.SelectObjects(selectedControllers, true, true);
            _updateTreeItems = true;
        }

        private void OnItemDrop(object sender, ItemDropArgs e)
        {
            // Keeps ProjectDataOnParentChangedObjects and ProjectDataOnSelectObjects from reacting
            // while the command runs.
            _updateTreeItems = false;

            ObjectController parent = null;
            var              action = Evvavo.Commands.HierarchyDropAction.SetLastChild;
            ObjectController dropTarget = null;

            // Dropping on a row that is not an object, such as the scene row, or with an action
            // not listed, keeps a null parent with SetLastChild. Sibling drops use the target's
            // parent, which is null for a root object.
            if (e.DropTarget is ObjectController objectController)
            {
                dropTarget = objectController;

                switch (e.Action)
                {
                    case ItemDropAction.SetLastChild:
                        parent = objectController;
                        break;
                    case ItemDropAction.SetNextSibling:
                        parent = objectController.Parent;
                        action = Evvavo.Commands.HierarchyDropAction.SetNextSibling;
                        break;
                    case ItemDropAction.SetPrevSibling:
                        parent = objectController.Parent;
                        action = Evvavo.Commands.HierarchyDropAction.SetPrevSibling;
                        break;
                }
            }

            // Every dragged item is cast to ObjectController; Cast throws if one is not.
            ICommand command = new SetParentCommand(e.DragItems.Cast<ObjectController>().ToList(), parent, dropTarget, action);
            command.Execute();

            _updateTreeItems = true;
        }

        private void OnItemCollapsing(object sender, ItemExpandingArgs e)
        {
            // AutoExpand follows either Alt key on each collapse or expand; while it is true,
            // OnItemDataBinding expands every expandable row.
            _treeView.AutoExpand = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);

            if (e.Item is ObjectController objectController)
            {
                SetItemExpandedState(objectController, false);
                return;
            }

            // With Alt held, collapsing the scene row also stores a collapsed state for each root
            // object, so they come back closed.
            if (_treeView.AutoExpand && e.Item is Scene)
            {
                var objectControllers = GetItemChildren(e.Item);
                
                foreach (var controller in objectControllers)
                {
                    SetItemExpandedState(controller, false);
                }
            }
        }

        private void OnItemExpanding(object sender, ItemExpandingArgs e)
        {
            _treeView.AutoExpand = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
            // Children are supplied here, only when a row is expanded.
            e.Children = GetItemChildren(e.Item);

            if (e.Item is ObjectController objectController)
            {
                SetItemExpandedState(objectController, true);
            }
        }

        private void SetItemExpandedState(ObjectController objectController, bool state)
        {
            // Stored in three places: the controller, the tree's ExpandStates read during binding,
            // and the scene data that OnItemDataBinding copies back into ExpandStates.
            objectController.HierarchyExpandedState = state;
            _treeView.ExpandStates[objectController.Id] = state;

            if (_scene.Data?.HierarchyExpandStates is { })
            {
                _scene.Data.HierarchyExpandStates[objectController.Id] = state;
            }
        }

        /// <summary>
        /// Scene and template rows share the scene's root objects, split by IsSceneTemplateObject;
        /// any other item is cast to ObjectController and throws if it is not one.
        /// </summary>
        private static IEnumerable<ObjectController> GetItemChildren(object item)
        {
            return item switch
            {
                Scene => GameStateData.GetRootObjectsScene().Where(x => !x.IsSceneTemplateObject),
                SceneTemplatePrefab => GameStateData.GetRootObjectsScene().Where(x => x.IsSceneTemplateObject),
                _ => ((ObjectController)item).Children
            };
        }

        private void OnItemDataBinding(object sender, TreeViewItemDataBindingArgs e)
        {
            var iconLayoutElement = e.TreeViewItem.IconLayoutElement;
            // Each row's icon is held at 24 by 24.
            iconLayoutElement.preferredHeight = 24;
            iconLayoutElement.preferredWidth = 24;

            if (e.Item is ObjectController objectController)
            {
                e.TreeViewItem.Name.text = objectController.Name;
                e.TreeViewItem.Type.text = objectController.IsVirtualObject ? "" : " (" + objectController.GetLocalizedName() + ")";
              
                var icon = Resources.Load<Sprite>("cube");

                e.TreeViewItem.Icon.sprite = icon;

                e.ObjectController = objectController;
                e.HasChildren = objectController.Children.Count > 0;
                e.IsEmbedded = objectController.IsEmbedded || objectController.IsSceneTemplateObject;
                e.IsActive = objectController.ActiveInHierarchy;
                e.IsVirtualObject = objectController.IsVirtualObject;

                // Virtual rows can neither be dragged nor renamed; embedded or template rows can
                // be renamed but not dragged; both still take drops. Other rows keep the flags the
                // tree gave them.
                if (e.IsVirtualObject)
                {
                    e.CanDrag = false;
                    e.CanEdit = false;
                    e.CanDrop = true;
                }
                else if (e.IsEmbedded)
                {
                    e.CanDrag = false;
                    e.CanEdit = true;
                    e.CanDrop = true;
                }

                // Stored scene state overrides the tree's own ExpandStates entry, so what
                // SetItemExpandedState saved is restored when rows are rebuilt.
                if (_scene.Data?.HierarchyExpandStates is { } && _scene.Data.HierarchyExpandStates.ContainsKey(objectController.Id))
                {
                    _treeView.ExpandStates[objectController.Id] = _scene.Data.HierarchyExpandStates[objectController.Id];
                }

                var isExpanded = _treeView.ExpandStates.ContainsKey(objectController.Id) && _treeView.ExpandStates[objectController.Id];

                // A row is expanded only if it can expand and either auto-expand is on or its
                // stored state is expanded. Example: CanExpand true, AutoExpand false, stored
                // false leaves the row as bound.
                if (e.TreeViewItem.CanExpand == false || _treeView.AutoExpand == false && !isExpanded)
                {
                    return;
                }

                e.TreeViewItem.IsExpanded = true;
                return;
            }

            // Rows that are not objects get the scene icon and can be neither dragged nor renamed;
            // the scene and template rows are always bound expanded.
            var iconSprite = Resources.Load<Sprite>("scene-icon");

            e.TreeViewItem.Icon.sprite = iconSprite;

            e.CanDrag = false;
            e.CanEdit = false;

            if (e.Item is Scene scene)
            {
                e.TreeViewItem.Name.text = scene.Name;
                e.TreeViewItem.Type.text = " (" + "HIERARCHY_SCENE".Localize() + ")";

                e.HasChildren = scene.SceneObjects.Count > 0;
                e.IsActive = true;
                e.CanDrop = true;
                e.TreeViewItem.CanExpand = true;
                e.TreeViewItem.IsExpanded = true;
                return;
            }

            if (e.Item is SceneTemplatePrefab sceneTemplatePrefab)
            {
                e.TreeViewItem.Name.text = sceneTemplatePrefab.GetLocalizedName();
                e.TreeViewItem.Type.text = " (" + "HIERARCHY_SCENE_TEMPLATE".Localize() + ")";

                // The template row takes no drops and always reports children.
                e.IsEmbedded = true;
                e.HasChildren = true;
                e.CanDrop = false;
                e.TreeViewItem.CanExpand = true;
                e.TreeViewItem.IsExpanded = true;
                return;
            }
        }

        private void ProjectDataOnObjectSpawned(ObjectSpawnedEventArgs ea)
        {
            // Only one spawn is tracked at a time: while a focus is pending, later spawns are
            // ignored.
            if (ea is null || _subscribedForFocusOnSpawned)
            {
                return;
            }

            // The scroll position is saved so it can be put back after the redraw, before focusing
            // scrolls only as far as needed.
            _lastContentPositionBeforeRedraw = _treeView.Content.anchoredPosition;
            _spawnedObjectControllerToFocus = ea.ObjectController;

            // Internal spawns add no redraw request, so their focus waits for whatever redraw
            // comes next; the |= keeps an earlier request.
            _redrawRequired |= ea.InternalSpawn is false;
            _subscribedForFocusOnSpawned = true;

            Redrawn += FocusOnAfterRedrawContent;
        }

        /// <summary>
        /// Runs once: it unsubscribes itself, restores the saved scroll position, then focuses one
        /// frame later.
        /// </summary>
        private void FocusOnAfterRedrawContent()
        {
            _subscribedForFocusOnSpawned = false;
            Redrawn -= FocusOnAfterRedrawContent;

            _treeView.Content.anchoredPosition = _lastContentPositionBeforeRedraw;

            StartCoroutine(FocusOnDelayed(_spawnedObjectControllerToFocus));
        }

        private IEnumerator FocusOnDelayed(ObjectController objectController)
        {
            yield return null;
            FocusOn(objectController);
        }

        private void FocusOn(object itemToFocusOn)
        {
            if (itemToFocusOn is null)
            {
                return;
            }

            var treeViewItem = _treeView.GetTreeViewItem(itemToFocusOn);

            if (!treeViewItem)
            {
                return;
            }

            // When the horizontal scrollbar is shown, its spacing is added so the row is not left
            // under it.
            var spacing = _treeView.ScrollRect.horizontalScrollbar.gameObject.activeInHierarchy
                ? _treeView.ScrollRect.horizontalScrollbarSpacing
                : 0f;

            // Rows sit at negative y inside the content, so negating gives the row's distance from
            // the top; the content's y is how far it is scrolled.
            var targetItemPosition = -treeViewItem.RectTransform.anchoredPosition.y;
            var targetItemHeight = treeViewItem.RectTransform.sizeDelta.y;
            var contentPosition = _treeView.Content.anchoredPosition.y;
            var contentHeight = _treeView.RectTransform.rect.height;

            // Row above the visible area: scroll so its top meets the top. Row below: scroll so
            // its bottom meets the bottom. Example: height 300, row at 400 with height 24,
            // scrolled to 0, no scrollbar: 0 + 300 < 424, so scroll to 400 + 24 - 300 = 124. A row
            // already in view changes nothing.
            if (contentPosition > targetItemPosition)
            {
                _treeView.Content.anchoredPosition = new Vector2(0, targetItemPosition);
            }
            else if (contentPosition + contentHeight < targetItemPosition + targetItemHeight + spacing)
            {
                _treeView.Content.anchoredPosition = new Vector2(0, targetItemPosition + targetItemHeight - contentHeight + spacing);
            }
        }

        
        private void OnDeletingObject(DeleteObjectEventArgs ea)
        {
            if (ea is null) { return; }
            // Root objects are removed from the scene row held in _sceneItem.
            _treeView.RemoveChild(GetParent(ea.ObjectController), ea.ObjectController);
        }

        private object GetParent(ObjectController objectController)
        {
            return objectController.Parent is null ? (object)_sceneItem : objectController.Parent;
        }

        private void OnFilterValueChanged(string value)
        {
            // Clearing the filter only schedules a redraw; LateUpdate then rebuilds the normal
            // tree.
            if (string.IsNullOrEmpty(value) == true)
            {
                _redrawRequired = true;
                return;
            }

            var objectInScene = GameStateData.GetObjectsInScene();
            // Splits at the first "t:": text before it filters by name, text after it by localized
            // type name. Example: "lamp t:Light" keeps objects whose lowercased name contains
            // "lamp" and whose localized names partially contain "Light"; "t:Light" has an empty
            // name part, which every name contains.
            var splitted = value.Split(new[] { "t:" }, 2, StringSplitOptions.None);

            var filteredObjectsByName = objectInScene.Where(controller => splitted.Length == 0 || controller.Name.ToLowerInvariant().Contains(splitted[0].Trim().ToLowerInvariant())).ToList();

            if (splitted.Length == 2 && string.IsNullOrEmpty(splitted[1]) == false)
            {
                filteredObjectsByName = filteredObjectsByName.Where(controller => controller.GetLocalizedNames().PartiallyContainsName(splitted[1])).ToList();
            }

            // The filtered view is flat: the scene row first, then every match, none of them
            // expandable.
            var source = new List<object>();
            _sceneItem = ProjectData.ProjectStructure.Scenes.GetProjectScene(ProjectData.SceneId);
            source.Add(_sceneItem);
            source.AddRange(filteredObjectsByName);

            _treeView.AutoExpand = false;
            _treeView.Items = source;

            for (var i = 0; i < _treeView.ItemsCount; i++)
            {
                _treeView.GetTreeViewItem(i).CanExpand = false;
            }

            var selectedObjects = _editorController.SelectedObjects;
            // Only selected objects that passed the filter are reselected; with no editor
            // selection the list is null and the tree selection is set to null.
            var intersect = selectedObjects != null ? filteredObjectsByName.Intersect(selectedObjects).ToList() : null;
            ProjectDataOnSelectObjects(new SelectObjectsEventArgs { ObjectControllers = intersect });

            _treeView.UpdateAllItemsTextPadding();
        }

        /// <summary>
        /// Обработка переименования объекта в инспекторе
        /// </summary>
        private void HeaderHandlerOnNameChanged(ObjectController objectController, string newName)
        {
            ObjectController controller = null;
            // Looks the object up by Id among the tree's items; with duplicates the last one wins.
            foreach (var item in _treeView.Items)
            {
                if (item is ObjectController itemController && itemController.Id == objectController.Id)
                {
                    controller = itemController;
                }
            }
            if (controller is null) { return; }

            var treeViewItem = _treeView.GetTreeViewItem(controller);
            // A row not shown now takes the name when it is bound.
            if (!treeViewItem) { return; }
            treeViewItem.Name.text = newName;

            // Line breaks and spaces become non-breaking spaces in the shown text, so TextMeshPro
            // keeps the name on one line.
            newName = newName.Replace('\n', NonBreakingSpace);
            newName = newName.Replace('\r', NonBreakingSpace);
            newName = newName.Replace(' ', NonBreakingSpace);

            treeViewItem.Name.SetTextWithoutNotify(newName);

            // The delayed value-changed call is started only on an active field.
            if (treeViewItem.Name.gameObject.activeInHierarchy)
            {
                treeViewItem.Name.StartDelayedOnValueChanged(newName);
            }

            // The type suffix is refreshed as well; virtual objects show none.
            treeViewItem.Type.text = controller.IsVirtualObject ? "" : " (" + controller.GetLocalizedName() + ")";
        }

        private void MoveSelection(SelectionDirection direction)
        {
            // With nothing selected the arrow keys do nothing.
            if (_treeView.SelectedItem is null)
            {
                return;
            }

            _updateTreeItems = false;

            var currentSelection = _treeView.SelectedItem;

            // With Shift held and a range already started, movement continues from the range's
            // moving end; without Shift that end is forgotten.
            if (_expandSelection && _lastSelectedItem is not null)
            {
                currentSelection = _lastSelectedItem;
            }
            else
            {
                _lastSelectedItem = null;
            }

            if (direction == SelectionDirection.Down)
            {
                SelectDown(currentSelection);
            }
            else if (direction == SelectionDirection.Up)
            {
                SelectUp(currentSelection);
            }

            _updateTreeItems = true;
        }

        /// <summary>
        /// Picks the item right after the current one in _treeView.Items order; nothing changes
        /// when the current one is last or absent.
        /// </summary>
        private void SelectDown(object currentSelection)
        {
            var select = false;
            object result = null;

            foreach (var item in _treeView.Items)
            {
                if (select)
                {
                    result = item;
                    break;
                }

                if (item == currentSelection)
                {
                    select = true;
                }
            }

            ChangeSelection(result);
        }

        /// <summary>
        /// Picks the item right before the current one. Example: items S, A, B with B current gives
        /// A; with S current nothing is picked. If the current item is not found, the last item is
        /// picked.
        /// </summary>
        private void SelectUp(object currentSelection)
        {
            var select = false;
            object result = null;

            foreach (var item in _treeView.Items)
            {
                if (item == currentSelection)
                {
                    select = true;
                }

                if (select)
                {
                    break;
                }

                result = item;
            }

            ChangeSelection(result);
        }

        private void ChangeSelection(object result)
        {
            if (result is null)
            {
                return;
            }

            // SelectRange extends the selection to the new item, which becomes the range's moving
            // end for the next move.
            if (_expandSelection)
            {
                _lastSelectedItem = result;
                _treeView.SelectRange(result);
            }
            else
            {
                _treeView.SelectedItem = result;
            }

            // The new item is scrolled into view either way.
            FocusOn(result);
        }

        private void OnDoubleClickOnItem(object sender, ItemArgs args)
        {
            // The clicked item is not passed on; the camera's FocusOnObjects call takes no
            // arguments.
            if (_editorController != null && EditorCameraController.Instance != null)
            {
                EditorCameraController.Instance.FocusOnObjects();
            }
        }

        /// <summary>
        /// Если перерисовка необходима - вызывать RedrawContent напрямую, либо вызывать ForceRedraw, если необходимо заранее запланировать перерисовку.
        /// </summary>
        private void RedrawContent()
        {
            if (!_treeView)
            {
                return;
            }

            // While a filter is typed, the redraw shows its rows again.
            if (!string.IsNullOrEmpty(_filterInputField.text))
            {
                OnFilterValueChanged(_filterInputField.text);
                Redrawn?.Invoke();
                return;
            }

            // Unfiltered, the items list holds just the scene row; its children are added through
            // OnItemExpanding.
            var source = new List<object>();
            _sceneItem = ProjectData.ProjectStructure.Scenes.GetProjectScene(ProjectData.SceneId);
            source.Add(_sceneItem);

            _treeView.Items = source.Count > 0 ? source : null;

            // Re-applying the editor's selection expands the ancestors of selected objects and
            // scrolls to the last one.
            ProjectDataOnSelectObjects(new SelectObjectsEventArgs { ObjectControllers = _editorController.SelectedObjects });
            // Raised last, so a pending spawn focus runs on the rebuilt rows.
            Redrawn?.Invoke();
        }
    }
}
