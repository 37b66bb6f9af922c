/*
 * Lists resources of a requested type for a resource property field and writes the chosen one back
 * into that field. Show records the field, clears the request manager's cached resources and, if
 * no request is pending, queues one whose callback clones the template ToggleButton once per
 * loaded resource. Every FixedUpdate passes the filter text to the request manager, and showing
 * the window or scrolling the bar below 0.4 asks the manager for more. Editing the filter or a
 * library refresh reloads through the manager, which receives ClearWindow as its callback. Library
 * events dim removed entries or show a refresh notice, and hiding clears the buttons, the filter
 * and the requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.Data.ServerData;

namespace Evvavo.DesktopEditor.UI
{
    public class ResourceWindow : BaseWindow
    {
        public static ResourceWindow Instance { get; private set; }

        public ResourceToggleButton ToggleButton;
        public Scrollbar Scroll;
        public TMP_InputField filterInputField;
        public GameObject ResourcesNotFoundMessage;
        public LibraryRefreshNotification LibraryRefreshNotification;

        /// <summary>
        /// Scrollbar values at or above this are ignored; a value below it requests more loading.
        /// </summary>
        private const float ScrollThreshold = 0.4f;
        private Vector2 _dragStartDelta;
        private readonly ResourceRequestManager _resourceRequestManager = new ResourceRequestManager();
        private ResourcePropertyField _field;
        /// <summary>
        /// White at 40% alpha, used to dim entries whose resources were removed.
        /// </summary>
        private readonly Color _markedAsRemovedColor = new Color(1f, 1f, 1f, 0.4f);
        /// <summary>
        /// Keyed by resource Id and filled across every page loaded since the last clear, so
        /// removal events can find the matching buttons.
        /// </summary>
        private readonly Dictionary<int, ResourceToggleButton> _resourceIdToggleButtons = new Dictionary<int, ResourceToggleButton>();
        private EditorLibraryManager _editorLibraryManager;

        private void Awake()
        {
            InitWindow();

            if (!Instance)
            {
                Instance = this;
            }

            _editorLibraryManager = EditorController.Instance.GetComponent<EditorLibraryManager>();
            // BaseWindow.InitWindow has already set this to the same transform.
            RectTransform = (RectTransform) transform;
            Scroll.onValueChanged.AddListener(OnScrollViewChange);
            // Any edit to the filter triggers a reload, and FixedUpdate passes the new text to the
            // manager.
            filterInputField.onValueChanged.AddListener(x => ReloadLibrary());
        }

        /// <summary>
        /// Subscriptions exist only while the window is active, so a hidden window ignores
        /// removals, creations and refreshes.
        /// </summary>
        private void OnEnable()
        {
            if (ProjectDataListener.Instance)
            {
                ProjectDataListener.Instance.LibraryResourcesRemoved += MarkResourcesAsRemoved;
                ProjectDataListener.Instance.LibraryItemCreated += CreateLibraryObjects;
            }

            if (_editorLibraryManager)
            {
                _editorLibraryManager.LibraryRefresh += ReloadLibrary;
            }
        }

        private void OnDisable()
        {
            if (ProjectDataListener.Instance)
            {
                ProjectDataListener.Instance.LibraryResourcesRemoved -= MarkResourcesAsRemoved;
                ProjectDataListener.Instance.LibraryItemCreated -= CreateLibraryObjects;
            }

            if (_editorLibraryManager)
            {
                _editorLibraryManager.LibraryRefresh -= ReloadLibrary;
            }
        }

        private void OnDestroy()
        {
            Scroll.onValueChanged.RemoveAllListeners();
            filterInputField.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// FixedUpdate runs only while the window is active, so requests advance only while it is
        /// shown.
        /// </summary>
        private void FixedUpdate()
        {
            _resourceRequestManager.UpdateLibrary(filterInputField.text);
        }

        private void CreateLibraryObjects()
        {
            LibraryRefreshNotification.gameObject.SetActive(enabled);
        }

        private void MarkResourcesAsRemoved(int[] ids)
        {
            // Only buttons whose Id is in the removed list are changed. For example, ids [3, 7]
            // with buttons for 1 to 5 dims and disables only button 3. Disabling the component
            // makes its click and toggle handlers ignore the entry.
            foreach (var resourceToggleButton in _resourceIdToggleButtons.Where(resourceToggleButton => ids.Contains(resourceToggleButton.Key)))
            {
                (_, ResourceToggleButton resourceToggleButtonComponent) = resourceToggleButton;

                resourceToggleButtonComponent.Image.color = _markedAsRemovedColor;
                resourceToggleButtonComponent.enabled = false;
            }
        }

        private void ReloadLibrary()
        {
            _resourceRequestManager.ReloadLibrary(ClearWindow);
        }

        public void Show(ResourcePropertyField field, ResourceRequestType requestType)
        {
            // Reopening for the same field while visible only re-clamps the window and keeps the
            // current list.
            if (_field == field && Instance.gameObject.activeSelf)
            {
                WindowUtils.ConstraintWindowBordersOnScreen(RectTransform);

                return;
            }

            // ShowWindow activates the object first, which subscribes to library events and asks
            // the manager to load.
            ShowWindow();
            _field = field;

            // The null-conditional call allows the manager to have no list yet.
            _resourceRequestManager.Resources?.Clear();

            // Requests are cleared on hide, so a fresh show queues one. Switching fields while the
            // window is open keeps the pending request and its type.
            if (!_resourceRequestManager.HasResourceRequests())
            {
                SetupResourceRequest(requestType);
            }
        }

        protected override void ShowWindow()
        {
            base.ShowWindow();
            _resourceRequestManager.SetWantToLoad();
            filterInputField.ActivateInputField();
        }

        public void OnToggle(ResourceToggleButton button)
        {
            // Matches on Guid within the loaded list; if nothing matches, Find returns null and
            // that null is passed to SetProperty.
            _field.SetProperty(_resourceRequestManager.Resources.Find(dto => dto.Guid.Equals(button.ResourceGuid)));
        }

        public override void HideWindow()
        {
            // The buttons and their Id map are cleared before the requests are dropped and the
            // filter is reset silently, so no reload is triggered by the reset.
            ClearWindow();
            filterInputField.SetTextWithoutNotify("");
            _resourceRequestManager.ClearResourceRequests();
            CursorChanger.ClearAndUpdateCursor();
            base.HideWindow();
        }

        private void SetupResourceRequest(ResourceRequestType requestType)
        {
            ResourceRequestManager.ResourceRequest resourceRequest = new ResourceRequestManager.ResourceRequest
            {
                ResourceType = requestType,
                OnResourcesLoaded = OnResourcesLoaded
            };

            _resourceRequestManager.AddResourceRequest(resourceRequest);
        }

        private void OnResourcesLoaded(List<ResourceDto> resources)
        {
            // Each page's buttons are added to those of the earlier pages, so removal marking
            // reaches every page shown.
            DrawNewResources(resources);
            UiUtils.RebuildLayouts(ToggleButton.transform.parent.gameObject);
            // The message depends on the manager's whole Resources list, not only on this page.
            ResourcesNotFoundMessage.SetActive(_resourceRequestManager.Resources.Count == 0);
        }

        private void DrawNewResources(List<ResourceDto> newRes)
        {
            foreach (var resource in newRes)
            {
                // Each clone is placed beside the template under the same parent, and Init
                // activates it.
                var newButton = Instantiate(ToggleButton, ToggleButton.transform.parent);
                newButton.Init(this, resource);
                // Dictionary.Add throws if the same Id appears twice in the pages shown.
                _resourceIdToggleButtons.Add(resource.Id, newButton);
            }
        }

        private void ClearWindow()
        {
            // The map is cleared first so that later removal events never reach destroyed buttons.
            _resourceIdToggleButtons.Clear();
            foreach (Transform item in ToggleButton.transform.parent)
            {
                // Only active children are destroyed, so any inactive child, such as a template
                // left inactive, survives.
                if (item && item.gameObject && item.gameObject.activeSelf)
                {
                    Destroy(item.gameObject);
                }
            }
        }

        private void OnScrollViewChange(float value)
        {
            // For example, a value of 0.7 does nothing, while 0.2 requests more resources.
            if (value >= ScrollThreshold)
            {
                return;
            }
            
            _resourceRequestManager.SetWantToLoad();
        }
    }
}
