/*
 * Fills the editor's resource library scroll view with icons for images, models, audio and video.
 * On awake it asks the API for each type's embedded library object by root guid. Each object found
 * registers that type's paged request with a ResourceRequestManager and clears the type's missing
 * flag. Update drives the manager with the filter text, and each loaded page becomes preview icons
 * inserted into its type's block of the content. Scrolling asks for another page, while a filter
 * change or library refresh reloads from scratch and destroys the icons; removal events dim the
 * matching icons.
 */
using System.Collections.Generic;
using System.Linq;
using Evvavo.Data;
using Evvavo.Data.ServerData;
using Evvavo.WWW;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor
{
    public class EditorResourceLibraryManager : MonoBehaviour
    {
        public EditorController EditorController;

        public ScrollRect Scroll;
        public GameObject ViewportContent;

        public GameObject IconPrefab;

        public TMP_InputField Filter;

        public LibraryRefreshNotification LibraryRefreshNotification;

        public EditorUIResourcesMissing ResourcesMissing;

        /// <summary>
        /// Root guids sent with each embedded-object request and matched again on the reply to pick
        /// that type's object.
        /// </summary>
        private const string EvvavoImageRootGuid = "a04929dc-a29d-4bab-bbd1-fb979d93af47";
        private const string EvvavoModelRootGuid = "cc40f198-fdd2-4b7c-94ca-c1455df48feb";
        private const string EvvavoAudioRootGuid = "5224d1b1-4af2-4efa-86f0-1b8fcc1065c3";
        private const string EvvavoVideoRootGuid = "d5793fbc-f140-4f45-bdcd-1c7b228be325";

        /// <summary>
        /// The offsets order the types' blocks in the child order: a loaded batch goes after the
        /// icons shown of its type and of the types with lower offsets.
        /// </summary>
        private const int ImageSiblingIndexOffset = 0;
        /// <summary>
        /// Only the order of these values is used: UpdateLibraryScrollView treats them as keys and
        /// sums the counts of keys up to its own, never as sibling indices directly.
        /// </summary>
        private const int ModelSiblingIndexOffset = 10000;
        private const int AudioSiblingIndexOffset = 20000;
        private const int VideoSiblingIndexOffset = 30000;
        
        /// <summary>
        /// Created with the component, so it exists before Awake registers requests with it.
        /// </summary>
        private readonly ResourceRequestManager _resourceRequestManager = new ResourceRequestManager();
        /// <summary>
        /// Filled by the API callbacks. A type's request is registered only after its entry is set,
        /// so its loaded callback always finds the key.
        /// </summary>
        private readonly Dictionary<ResourceRequestType, PrefabObject> _embeddedObjects = new Dictionary<ResourceRequestType, PrefabObject>();
        private readonly Dictionary<ResourceDto, LibraryResourcePreview> _resourceObjects = new Dictionary<ResourceDto, LibraryResourcePreview>();
        /// <summary>
        /// Icons shown per offset key since the last reload; the sums say where the next batch
        /// goes.
        /// </summary>
        private readonly Dictionary<int, int> _iconsShownPerOffset = new Dictionary<int, int>();

        /// <summary>
        /// White at 40% alpha, leaving removed resources' icons semi-transparent.
        /// </summary>
        private readonly Color _markedAsRemovedColor = new Color(1, 1, 1, 0.4f);

        private EditorLibraryManager _editorLibraryManager;
        /// <summary>
        /// One request per type; each loaded callback passes its type's embedded object and offset
        /// on.
        /// </summary>
        private Dictionary<ResourceRequestType, ResourceRequestManager.ResourceRequest> _resourceRequestsTypes;

        private void InitResourceRequests()
        {
            _resourceRequestsTypes = new Dictionary<ResourceRequestType, ResourceRequestManager.ResourceRequest>
            {
                {
                    ResourceRequestType.Image, new ResourceRequestManager.ResourceRequest
                    {
                        ResourceType = ResourceRequestType.Image,
                        OnResourcesLoaded = (resources) => OnResourcesLoaded(resources, _embeddedObjects[ResourceRequestType.Image], ImageSiblingIndexOffset)
                    }
                },
                {
                    ResourceRequestType.Model, new ResourceRequestManager.ResourceRequest
                    {
                        ResourceType = ResourceRequestType.Model,
                        OnResourcesLoaded = (resources) => OnResourcesLoaded(resources, _embeddedObjects[ResourceRequestType.Model], ModelSiblingIndexOffset)
                    }
                },
                {
                    ResourceRequestType.Audio, new ResourceRequestManager.ResourceRequest
                    {
                        ResourceType = ResourceRequestType.Audio,
                        OnResourcesLoaded = (resources) => OnResourcesLoaded(resources, _embeddedObjects[ResourceRequestType.Audio], AudioSiblingIndexOffset)
                    }
                },
                {
                    ResourceRequestType.Video, new ResourceRequestManager.ResourceRequest
                    {
                        ResourceType = ResourceRequestType.Video,
                        OnResourcesLoaded = (resources) => OnResourcesLoaded(resources, _embeddedObjects[ResourceRequestType.Video], VideoSiblingIndexOffset)
                    }
                }
            };
        }

        private void Awake()
        {
            // Falls back to the first EditorController in the scene; the GetComponent below needs
            // one.
            if (!EditorController)
            {
                EditorController = FindObjectOfType<EditorController>();
            }

            _editorLibraryManager = EditorController.GetComponent<EditorLibraryManager>();

            // Requests must exist before LoadEmbeddedObjects, whose callbacks add them to the
            // manager.
            InitResourceRequests();

            Scroll.onValueChanged.AddListener(OnScrollViewChange);
            Filter.SetTextWithoutNotify("");
            // Any typed filter text starts a full reload, which restarts paging with the new text.
            Filter.onValueChanged.AddListener((_) => ReloadLibrary());

            LoadEmbeddedObjects();
        }

        private void Start()
        {
            // Each subscription is skipped when its source is absent and removed again in
            // OnDestroy.
            if (ProjectDataListener.Instance)
            {
                ProjectDataListener.Instance.LibraryItemCreated += ShowRefreshNotification;
                ProjectDataListener.Instance.LibraryResourcesRemoved += MarkResourcesAsRemoved;
            }

            if (_editorLibraryManager)
            {
                _editorLibraryManager.LibraryRefresh += ReloadLibrary;
            }
        }

        private void OnDestroy()
        {
            if (ProjectDataListener.Instance)
            {
                ProjectDataListener.Instance.LibraryItemCreated -= ShowRefreshNotification;
                ProjectDataListener.Instance.LibraryResourcesRemoved -= MarkResourcesAsRemoved;
            }

            if (_editorLibraryManager)
            {
                _editorLibraryManager.LibraryRefresh -= ReloadLibrary;
            }
        }

        /// <summary>
        /// False with a null texture when the resource has no icon, such as before its page loaded
        /// or after a reload.
        /// </summary>
        public bool TryGetTexturePreview(ResourceDto resourceDto, out Texture2D resourceIcon)
        {
            resourceIcon = null;

            if (!_resourceObjects.TryGetValue(resourceDto, out var preview))
            {
                return false;
            }

            resourceIcon = preview.Texture;
            return true;
        }

        private void ShowRefreshNotification()
        {
            LibraryRefreshNotification.gameObject.SetActive(true);
        }

        private void Update()
        {
            // Runs every frame; the manager decides whether a page request actually goes out.
            _resourceRequestManager.UpdateLibrary(Filter.text);
        }

        /// <summary>
        /// Builds one icon per resource and inserts them as one batch; an empty page leaves the
        /// view unchanged.
        /// </summary>
        private void OnResourcesLoaded(IEnumerable<ResourceDto> resources, PrefabObject embedded, int offset)
        {
            List<GameObject> content = new List<GameObject>();

            foreach (ResourceDto resourceDto in resources)
            {
                CreatePrefabIcon(content, resourceDto, embedded);
            }

            if (content.Count > 0)
            {
                UpdateLibraryScrollView(content, offset);
            }
        }

        /// <summary>
        /// Looks resources up among those loaded, so an id with no loaded resource is ignored.
        /// </summary>
        private void MarkResourcesAsRemoved(int[] ids)
        {
            List<ResourceDto> resources = new List<ResourceDto>();

            foreach (int id in ids)
            {
                resources.AddRange(_resourceRequestManager.Resources.Where(x => x.Id == id));
            }

            foreach (ResourceDto resource in resources)
            {
                LibraryResourcePreview preview = _resourceObjects[resource].GetComponent<LibraryResourcePreview>();
                preview.Image.color = _markedAsRemovedColor;
                // The icon stays visible, but disabling the preview component stops its Unity
                // callbacks such as Update.
                preview.enabled = false;
            }
        }

        /// <summary>
        /// The clear callback runs inside the manager's reload, right after its resource list is
        /// emptied, so counts, icons and list reset together.
        /// </summary>
        private void ReloadLibrary()
        {
            _resourceRequestManager.ReloadLibrary(() =>
            {
                _iconsShownPerOffset.Clear();
                _resourceObjects.Clear();
                foreach (Transform child in ViewportContent.transform)
                {
                    Destroy(child.gameObject);
                }
            });
        }

        private void LoadEmbeddedObjects()
        {
            // Four independent requests whose replies can come in any order; a type whose object
            // never arrives never loads resources.
            API.GetLibraryObjects(null, EditorController.IsMobileReadyProject, prefabObjects =>
            {
                SetupEmbeddedObject(prefabObjects, ResourceRequestType.Image, EvvavoImageRootGuid);
            }, rootGuids: new[] { EvvavoImageRootGuid });

            API.GetLibraryObjects(null, EditorController.IsMobileReadyProject, prefabObjects =>
            {
                SetupEmbeddedObject(prefabObjects, ResourceRequestType.Model, EvvavoModelRootGuid);
            }, rootGuids: new[] { EvvavoModelRootGuid });

            API.GetLibraryObjects(null, EditorController.IsMobileReadyProject, prefabObjects =>
            {
                SetupEmbeddedObject(prefabObjects, ResourceRequestType.Audio, EvvavoAudioRootGuid);
            }, rootGuids: new[] { EvvavoAudioRootGuid });

            API.GetLibraryObjects(null, EditorController.IsMobileReadyProject, prefabObjects =>
            {
                SetupEmbeddedObject(prefabObjects, ResourceRequestType.Video, EvvavoVideoRootGuid);
            }, rootGuids: new[] { EvvavoVideoRootGuid });
        }

        private void SetupEmbeddedObject(IEnumerable<PrefabObject> prefabObjects, ResourceRequestType requestType, string rootGuid)
        {
            // Null when no object in the reply has this type's root guid.
            _embeddedObjects[requestType] = prefabObjects.FirstOrDefault(prefabObject => prefabObject.RootGuid == rootGuid);

            if (_embeddedObjects[requestType] != null)
            {
                // A type starts paging only once its embedded object is known, which
                // OnResourcesLoaded needs.
                _resourceRequestManager.AddResourceRequest(_resourceRequestsTypes[requestType]);
                ResourcesMissing.SetMissing(requestType, false);
            }
            else
            {
                ResourcesMissing.SetMissing(requestType, true);
            }
        }

        private LibraryResourcePreview CreateNewIconPrefab(ResourceDto resourceDto, PrefabObject prefabObject)
        {
            // Created without a parent; UpdateLibraryScrollView parents and orders it later.
            LibraryResourcePreview preview = Instantiate(IconPrefab).GetComponent<LibraryResourcePreview>();
            preview.Init(EditorController, prefabObject, resourceDto);

            return preview;
        }

        private void CreatePrefabIcon(ICollection<GameObject> content, ResourceDto resourceDto, PrefabObject embedded)
        {
            _resourceObjects[resourceDto] = CreateNewIconPrefab(resourceDto, embedded);
            content.Add(_resourceObjects[resourceDto].gameObject);
        }

        /// <summary>
        /// The batch follows the icons already shown of its type and of the types with lower
        /// offsets, so a later page follows the earlier ones.
        /// </summary>
        private void UpdateLibraryScrollView(List<GameObject> additionContent, int siblingIndexOffset)
        {
            // Example: with 50 images and 30 models shown, a new image batch starts at 50 (key 0
            // only) and pushes the models down, while a new model batch starts at 80 (keys 0 and
            // 10000).
            int index = _iconsShownPerOffset.Where(x => x.Key <= siblingIndexOffset).Sum(x => x.Value);
            // The count grows after the start index is taken, so the batch does not count itself.
            _iconsShownPerOffset[siblingIndexOffset] = _iconsShownPerOffset.TryGetValue(siblingIndexOffset, out int shown) ? shown + additionContent.Count : additionContent.Count;

            foreach (GameObject content in additionContent)
            {
                content.transform.SetParent(ViewportContent.transform);
                // Consecutive indices keep the batch in load order and push later types' icons
                // along.
                content.transform.SetSiblingIndex(index);

                index++;
            }
        }

        private void OnScrollViewChange(Vector2 change)
        {
            // Before any resource has arrived, scrolling asks for nothing more; the first page is
            // wanted from the start anyway.
            if (_resourceRequestManager == null || _resourceRequestManager.Resources.Count == 0) return;
            
            // Any scroll movement, not only reaching the end, marks another page as wanted.
            _resourceRequestManager.SetWantToLoad();
        }
    }
}
