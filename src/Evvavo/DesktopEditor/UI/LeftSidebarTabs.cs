/*
 * Switches the left sidebar between three panels (prefabs, hierarchy and resources). Through its
 * handlers it keeps one content root active and tints that tab's button with the selected colour.
 * Each tab click activates its own root, deactivates the other two and recolours all three tabs.
 * Awake caches the tab images and opens the prefabs tab before any click, and loading a scene
 * returns to that tab. The tab panel layout is rebuilt immediately in Awake, and again one frame
 * after each enable or tab change through a coroutine.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class LeftSidebarTabs : MonoBehaviour
    {
        [Header("Colors")]
        [SerializeField] private Color _selectedTabColor = new Color(64f / 255f, 64f / 255f, 64f / 255f, 1f);
        /// <summary>
        /// This is the same grey as the selected colour but with alpha 0, so an unselected tab
        /// shows no background.
        /// </summary>
        [SerializeField] private Color _normalTabColor = new Color(64f / 255f, 64f / 255f, 64f / 255f, 0f);
        [Header("General")]
        [SerializeField] private Transform _tabPanel = null;

        [Header("Buttons")] 
        [SerializeField] private Button _prefabsTabButton = null;
        [SerializeField] private Button _hierarchyTabButton = null;
        [SerializeField] private Button _resourcesTabButton = null;

        [Header("Contents")] 
        [SerializeField] private GameObject _prefabsRoot = null;
        [SerializeField] private GameObject _hierarchyRoot = null;
        [SerializeField] private GameObject _resourcesRoot = null;

        private Image _prefabsTabImage;
        private Image _hierarchyTabImage;
        private Image _resourcesTabImage;

        private void Awake()
        {
            _prefabsTabImage = _prefabsTabButton.GetComponent<Image>();
            _hierarchyTabImage = _hierarchyTabButton.GetComponent<Image>();
            _resourcesTabImage = _resourcesTabButton.GetComponent<Image>();
            // This has to come after the three images are cached, because UpdateTabColor writes
            // their colours.
            OnPrefabsTabButtonClicked();
            
            UiUtils.RebuildLayouts(_tabPanel, true);
        }

        private void OnEnable()
        {
            _prefabsTabButton.onClick.AddListener(OnPrefabsTabButtonClicked);
            _hierarchyTabButton.onClick.AddListener(OnHierarchyTabButtonClicked);
            _resourcesTabButton.onClick.AddListener(OnResourcesTabButtonClicked);
            StartCoroutine(RebuildTabPanel());
            ProjectData.SceneLoaded += OnSceneLoaded;
        }

        private void OnSceneLoaded()
        {
            OnPrefabsTabButtonClicked();
        }

        private void OnDisable()
        {
            _prefabsTabButton.onClick.RemoveListener(OnPrefabsTabButtonClicked);
            _hierarchyTabButton.onClick.RemoveListener(OnHierarchyTabButtonClicked);
            _resourcesTabButton.onClick.RemoveListener(OnResourcesTabButtonClicked);
            ProjectData.SceneLoaded -= OnSceneLoaded;
        }

        private void OnPrefabsTabButtonClicked()
        {
            _prefabsRoot.SetActive(true);
            _hierarchyRoot.SetActive(false);
            _resourcesRoot.SetActive(false);

            UpdateTabColor();
        }
        private void OnHierarchyTabButtonClicked()
        {
            _prefabsRoot.SetActive(false);
            _hierarchyRoot.SetActive(true);
            _resourcesRoot.SetActive(false);

            UpdateTabColor();
        }

        private void OnResourcesTabButtonClicked()
        {
            _prefabsRoot.SetActive(false);
            _hierarchyRoot.SetActive(false);
            _resourcesRoot.SetActive(true);

            UpdateTabColor();
        }

        private void UpdateTabColor()
        {
            // Colours come from each root's activeSelf rather than from which button was clicked,
            // so every handler leaves the tabs consistent with what is actually shown.
            _prefabsTabImage.color = _prefabsRoot.activeSelf ? _selectedTabColor : _normalTabColor;
            _hierarchyTabImage.color = _hierarchyRoot.activeSelf ? _selectedTabColor : _normalTabColor;
            _resourcesTabImage.color = _resourcesRoot.activeSelf ? _selectedTabColor : _normalTabColor;

            StartCoroutine(RebuildTabPanel());
        }
        
        private System.Collections.IEnumerator RebuildTabPanel()
        {
            // Yields one frame before rebuilding, so the rebuild runs after the current frame's
            // activation and colour changes.
            yield return null;
            UiUtils.RebuildLayouts(_tabPanel, true);
        }
    }
}
