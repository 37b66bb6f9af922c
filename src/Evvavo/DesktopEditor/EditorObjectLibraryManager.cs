/*
 * Fills a scrollable editor panel with one icon per library object, fetched from the API in pages
 * of 50 and filtered by the text field. Setup waits for the project structure, then a forced
 * reload clears the panel and requests the first page. The unfiltered first page is kept and
 * reused until the next forced reload. Update runs deferred filter reloads and next-page loads
 * once half a second has passed since the last immediate filter reload and the request manager
 * reports no work. Scrolling near the bottom asks for the next page until a short page shows the
 * end was reached. Listener events rename, dim or flag icons without reloading, and downloaded
 * icon textures are cached by URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Evvavo.Data;
using Evvavo.WWW;
using Random = UnityEngine.Random;

namespace Evvavo.DesktopEditor
{
	// ReSharper disable once InconsistentNaming
	public class EditorObjectLibraryManager : MonoBehaviour
	{
		/// <summary>
		/// The cache is trimmed only during a reload, and then every cached texture is destroyed at
		/// once.
		/// </summary>
		private const int MaxCachedIcons = 500;
		/// <summary>
		/// Seconds that must pass after an immediate filter reload before Update runs a deferred
		/// reload or page load.
		/// </summary>
		private const float DebounceTime = 0.5f;

		/// <summary>
		/// Keyed by object Id and sharing its keys with _prefabObjectIcons; both are cleared
		/// together on every reload.
		/// </summary>
		private readonly Dictionary<int, PrefabObject> _prefabObjects = new Dictionary<int, PrefabObject>();
		private readonly Dictionary<int, GameObject> _prefabObjectIcons = new Dictionary<int, GameObject>();
		private readonly Color _markedAsRemovedColor = new Color(1f, 1f, 1f, 0.4f);
		/// <summary>
		/// Page size; a response shorter than this means no further pages exist.
		/// </summary>
		private const int ObjectRequestLimit = 50;
		private readonly Dictionary<string, Texture2D> _cachedIcons = new Dictionary<string, Texture2D>();

		public EditorController EditorController;
		public LibraryRefreshNotification LibraryRefreshNotification;

		public ScrollRect Scroll;
		public GameObject ViewportContent;
		public GameObject IconPrefab;
		public TMP_InputField ObjectFilter;

		/// <summary>
		/// Copy of the unfiltered first page; null means the next unfiltered load must fetch it
		/// again.
		/// </summary>
		private List<PrefabObject> _defaultLibraryRequest;
		private EditorLibraryManager _editorLibraryManager;
		/// <summary>
		/// Starts above DebounceTime so the first filter change reloads at once instead of being
		/// deferred.
		/// </summary>
		private float _debounceElapsed = 1f;

		private bool _wantReloadObjects;
		private bool _wantLoadObjects;
		/// <summary>
		/// Set once a page came back short; it stops scroll-triggered loading until the next
		/// reload.
		/// </summary>
		private bool _lastResourcesLoaded;
		/// <summary>
		/// Update does nothing until this is set, and OnEnable skips setup once it is.
		/// </summary>
		private bool _isReady;

		private void Awake()
		{
			if (!EditorController)
			{
				EditorController = FindObjectOfType<EditorController>();
			}

			// May be null; Start and OnDestroy check it before touching its event.
			_editorLibraryManager = EditorController.GetComponent<EditorLibraryManager>();

			Scroll.onValueChanged.AddListener(OnScrollViewChange);
			ObjectFilter.onValueChanged.AddListener(FilterLibrary);
		}

		private void Start()
		{
			if (ProjectDataListener.Instance)
			{
				ProjectDataListener.Instance.LibraryItemCreated += CreateLibraryObjects;
				ProjectDataListener.Instance.LibraryObjectsUpdated += UpdateLibraryObjects;
				ProjectDataListener.Instance.LibraryObjectsRemoved += MarkObjectsAsRemoved;
				ProjectDataListener.Instance.LibraryPackagesRemoved += RemovePackageObjects;
			}

			if (_editorLibraryManager)
			{
				_editorLibraryManager.LibraryRefresh += ForceReloadLibraryObjects;
			}

			// Every scene load reruns setup, which restarts the wait and reloads the panel.
			ProjectData.SceneLoaded += Setup;
		}

		private void OnDestroy()
		{
			if (ProjectDataListener.Instance)
			{
				ProjectDataListener.Instance.LibraryItemCreated -= CreateLibraryObjects;
				ProjectDataListener.Instance.LibraryObjectsUpdated -= UpdateLibraryObjects;
				ProjectDataListener.Instance.LibraryObjectsRemoved -= MarkObjectsAsRemoved;
				ProjectDataListener.Instance.LibraryPackagesRemoved -= RemovePackageObjects;
			}

			if (_editorLibraryManager)
			{
				_editorLibraryManager.LibraryRefresh -= ForceReloadLibraryObjects;
			}

			ProjectData.SceneLoaded -= Setup;
		}

		private void OnEnable()
		{
			if (_isReady)
			{
				return;
			}
			Setup();
		}

		public bool TryGetCachedIcon(in string uri, out Texture2D icon)
		{
			return _cachedIcons.TryGetValue(uri, out icon);
		}

		private void Setup()
		{
			// Coroutines cannot start on an inactive object; OnEnable calls Setup again later
			// unless an earlier setup already finished.
			if (!gameObject.activeInHierarchy)
			{
				return;
			}
			_isReady = false;
			// Cancels a setup still waiting from an earlier call so only one reload follows.
			StopAllCoroutines();
			StartCoroutine(SetupCoroutine());
		}

		private IEnumerator SetupCoroutine()
		{
			yield return new WaitUntil(() => ProjectData.ProjectStructure != null);
			yield return new WaitForEndOfFrame();
			_isReady = true;
			ForceReloadLibraryObjects();
		}

		private void Update()
		{
			if (!_isReady)
			{
				return;
			}
			
			_debounceElapsed += Time.deltaTime;
			// Frame times accumulate until 0.5 s have passed; pending work also waits while
			// requests are in progress.
			if (_debounceElapsed < DebounceTime || RequestManager.Instance.WorkingWithRequests)
			{
				return;
			}

			// At most one pending action runs per frame, and a reload takes precedence over a page
			// load.
			if (_wantReloadObjects)
			{
				ReloadLibrary();
				_wantReloadObjects = false;
			}

			else if (_wantLoadObjects)
			{
				// PrefabObject.EndCursor is passed as the cursor so the request continues after
				// the last loaded page.
				LoadLibrary(ObjectFilter.text, PrefabObject.EndCursor);
				_wantLoadObjects = false;
			}
		}

		private void CreateLibraryObjects()
		{
			if (!enabled)
			{
				return;
			}

			// Only shows the refresh notice; the panel is not reloaded here.
			LibraryRefreshNotification.gameObject.SetActive(true);
		}

		private void UpdateLibraryObjects(List<ProjectDataListener.UpdatedLibraryObject> updatedLibraryObjects)
		{
			foreach (ProjectDataListener.UpdatedLibraryObject updatedLibraryObject in updatedLibraryObjects)
			{
				// Objects not in the panel are skipped, as are icons already destroyed.
				if (!_prefabObjectIcons.ContainsKey(updatedLibraryObject.Id))
				{
					continue;
				}
				GameObject icon = _prefabObjectIcons[updatedLibraryObject.Id];
				if (!icon)
				{
					continue;
				}
				icon.GetComponent<LibraryObjectPreview>().Text.text = updatedLibraryObject.Name;
			}

			// The notice appears whenever any update arrived, even if none of the objects is
			// shown.
			if (updatedLibraryObjects.Count > 0)
			{
				LibraryRefreshNotification.gameObject.SetActive(true);
			}
		}

		private void RemovePackageObjects(int[] packageIds)
		{
			// Ids of loaded objects belonging to any removed package; with packageIds {7}, an
			// object in packages 3 and 7 is included.
			int[] objectIds = _prefabObjects.Where(objectIdPair =>
				objectIdPair.Value.Packages.Any(package => packageIds.Contains(package.Id)))
				.Select(objectIdPair => objectIdPair.Value.Id).ToArray();

			MarkObjectsAsRemoved(objectIds);
		}

		private void ForceReloadLibraryObjects()
		{
			// Dropping the stored first page makes the following unfiltered load fetch it from the
			// API.
			_defaultLibraryRequest = null;
			LibraryObjectPreview.ResetCache();
			ReloadLibrary();
		}

		private void ReloadLibrary()
		{
			// Reset so scrolling can request pages again for the new list.
			_lastResourcesLoaded = false;

			// With 501 cached textures all are destroyed and the cache emptied; with 500 nothing
			// is removed.
			if (_cachedIcons.Count > MaxCachedIcons)
			{
				foreach ((string _, Texture2D icon) in _cachedIcons)
				{
					Destroy(icon);
				}
				_cachedIcons.Clear();
			}
			
			_prefabObjects.Clear();
			_prefabObjectIcons.Clear();

			// Destroy takes effect at the end of the frame, so old children remain until then.
			foreach (Transform child in ViewportContent.transform)
			{
				Destroy(child.gameObject);
			}

			// The total count is stored asynchronously and does not affect the listing.
			API.GetLibraryObjectsCount(objectCount => { ProjectData.ObjectsCount = objectCount; });
			LoadLibrary(ObjectFilter.text);
		}

		private void FilterLibrary(string newVal)
		{
			// A one-character filter is ignored; "ab" or an empty filter (which restores the full
			// list) goes through.
			if (newVal.Length < 2 && newVal.Length != 0)
			{
				return;
			}

			// Inside the debounce window or while requests are busy, the reload is deferred to
			// Update through the flag.
			if (_debounceElapsed >= DebounceTime && !RequestManager.Instance.WorkingWithRequests)
			{
				ReloadLibrary();
				_debounceElapsed = 0;
				return;
			}

			_wantReloadObjects = true;
		}

		private void LoadLibrary(string filter, string after = "")
		{
			// Only the unfiltered first page is served from memory; filtered queries and later
			// pages always call the API.
			if (string.IsNullOrEmpty(after) && string.IsNullOrEmpty(filter))
			{
				if (_defaultLibraryRequest == null)
				{
					API.GetLibraryObjects(filter, EditorController.IsMobileReadyProject, objects =>
					{
						_defaultLibraryRequest = new List<PrefabObject>(objects);
						AddObjects(objects);
					}, ObjectRequestLimit, after);
				}
				else
				{
					AddObjects(_defaultLibraryRequest);
				}
			}
			else
			{
				API.GetLibraryObjects(filter, EditorController.IsMobileReadyProject, AddObjects, ObjectRequestLimit, after);
			}
		}

		private void MarkObjectsAsRemoved(IEnumerable<int> ids)
		{
			foreach (int id in ids)
			{
				if (!_prefabObjectIcons.TryGetValue(id, out GameObject icon) || !icon)
				{
					continue;
				}

				LibraryObjectPreview libraryObjectPreview = icon.GetComponent<LibraryObjectPreview>();
				// The icon stays in the panel, dimmed to 40% alpha, with its preview component
				// disabled.
				libraryObjectPreview.Icon.color = _markedAsRemovedColor;
				libraryObjectPreview.enabled = false;
			}
		}

		private void AddObjects(List<PrefabObject> objects)
		{
			// New icons are collected first and parented in one pass afterwards.
			List<GameObject> newContent = new List<GameObject>();
			foreach (PrefabObject o in objects)
			{
				CheckCreatePrefabIcon(newContent, o);
			}

			// Counted before skipping embedded or duplicate objects: 50 returned means more may
			// follow, 37 means the end was reached.
			_lastResourcesLoaded = objects.Count < ObjectRequestLimit;
			if (newContent.Count > 0)
			{
				UpdateLibraryScrollView(newContent);
			}
		}

		private void CheckCreatePrefabIcon(List<GameObject> content, PrefabObject prefabObject)
		{
			// Embedded objects never get an icon in the panel.
			if (prefabObject.Embedded)
			{
				return;
			}

			// Duplicates are detected by Guid with a linear scan over every loaded object.
			if (_prefabObjects.Any(t => t.Value.Guid == prefabObject.Guid))
			{
				return;
			}

			_prefabObjects.Add(prefabObject.Id, prefabObject);
			GameObject libObj = CreateNewIconPrefab(prefabObject);
			_prefabObjectIcons.Add(prefabObject.Id, libObj);
			content.Add(libObj);
		}

		private GameObject CreateNewIconPrefab(PrefabObject prefabObject)
		{
			// Created without a parent; UpdateLibraryScrollView attaches it to the panel later.
			GameObject libObj = Instantiate(IconPrefab);
			LibraryObjectPreview libraryObjectPreview = libObj.GetComponent<LibraryObjectPreview>();
			libraryObjectPreview.Init(prefabObject, EditorController);

			// Kept transparent until a texture is assigned, so no empty frame shows.
			libraryObjectPreview.Icon.color = Color.clear;
			// The full URL is the cache key, also read by TryGetCachedIcon.
			string uri = Settings.Instance.ApiHost + prefabObject.IconResource;

			if (_cachedIcons.TryGetValue(uri, out Texture2D texture))
			{
				libraryObjectPreview.Icon.texture = texture;
				libraryObjectPreview.Icon.color = Color.white;
			}
			else
			{
				new RequestTexture(Settings.Instance.ApiHost + prefabObject.IconResource, false).OnFinish += (response) =>
				{
					Texture2D newTexture = ((ResponseTexture) response).Texture;

					// The icon may have been destroyed by a reload before the download finished;
					// its texture is then destroyed, not cached.
					if (libraryObjectPreview && libraryObjectPreview.Icon)
					{
						libraryObjectPreview.Icon.texture = newTexture;
						libraryObjectPreview.Icon.color = Color.white;
						// Only textures that were actually displayed enter the cache.
						_cachedIcons[uri] = newTexture;
					}
					else
					{
						Destroy(newTexture);
					}
				};
			}

			libraryObjectPreview.Text.text = prefabObject.Name.LocalizedString();

			return libObj;
		}

		private void UpdateLibraryScrollView(List<GameObject> additionContent)
		{
			foreach (GameObject o in additionContent)
			{
				// Passing false keeps the prefab's local layout values instead of preserving its
				// world position.
				o.transform.SetParent(ViewportContent.transform, false);
			}
		}

		private void OnScrollViewChange(Vector2 change)
		{
			// Normalized y of 0 is the bottom, so this fires within the lowest tenth, and only
			// after something has loaded.
			if (!_lastResourcesLoaded && change.y <= 0.1f && _prefabObjects.Count > 0)
			{
				_wantLoadObjects = true;
			}
		}
	}
}
