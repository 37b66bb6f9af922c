/*
 * Shared base for the missing-item windows. It holds the stripe colours, default icon, scroll
 * content and root panel, and shows either a warning or a success description based on
 * MissingObjectCount. Subclasses call DoAwake and DoDestroy from their own Awake and OnDestroy to
 * hook project saving, game-mode changes and the exit button. Before a save the window opens if
 * anything is missing, and switching away from Stand mode closes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class UIMissingWindow : BaseWindow
    {
        [Header("Visual")]
        [SerializeField]
        protected Color _listItemPrimaryColor;

        [SerializeField]
        protected Color _listItemAccentColor;

        [SerializeField]
        protected Texture2D _defaultObjectIcon;

        [SerializeField]
        protected ScrollRect _scrollRect;

        [SerializeField]
        protected GameObject _root;

        [SerializeField]
        private Button _exitButton;

        [SerializeField]
        private GameObject _description;

        [SerializeField]
        private GameObject _successDescription;

        private EditorController _editorController;

        /// <summary>
        /// Without an override this returns 0, so the success description shows and saving never
        /// opens the window.
        /// </summary>
        protected virtual int MissingObjectCount { get; }

        /// <summary>
        /// Found once by a scene search and cached; Unity's null check starts a new search if the
        /// cached controller has been destroyed.
        /// </summary>
        protected EditorController EditorController
        {
            get
            {
                if (!_editorController)
                {
                    _editorController = FindObjectOfType<EditorController>();
                }

                return _editorController;
            }
        }

        protected override void InitWindow()
        {
            RectTransform = (RectTransform)transform;
            _root.SetActive(false);
        }

        protected override void ShowWindow()
        {
            _root.SetActive(true);
            UpdateDescriptions();
            WindowUtils.ConstraintWindowBordersOnScreen(RectTransform);
        }

        public override void HideWindow()
        {
            _root.SetActive(false);
        }

        protected void DoAwake()
        {
            ProjectData.OnPreSave += BeforeSave;
            ProjectData.GameModeChanged += OnGameModeChanged;

            _exitButton.onClick.AddListener(HideWindow);
            InitWindow();
        }

        private void OnGameModeChanged(GameMode newGameMode)
        {
            if (newGameMode != GameMode.Stand && _root.activeInHierarchy)
            {
                HideWindow();
            }
        }

        protected void DoDestroy()
        {
            ProjectData.OnPreSave -= BeforeSave;
            ProjectData.GameModeChanged -= OnGameModeChanged;
            _exitButton.onClick.RemoveListener(HideWindow);
        }

        protected void BeforeSave()
        {
            if (MissingObjectCount == 0)
            {
                return;
            }

            if (!_root.activeInHierarchy)
            {
                ShowWindow();
            }
        }

        protected void UpdateDescriptions()
        {
            _description.SetActive(MissingObjectCount > 0);
            _successDescription.SetActive(MissingObjectCount == 0);
        }

        protected void Clear()
        {
            // Destroy is deferred to the end of the frame, so the removed rows still count as
            // children of the content until then.
            foreach (Transform child in _scrollRect.content)
            {
                Destroy(child.gameObject);
            }
        }
    }
}
