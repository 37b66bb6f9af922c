/*
 * Modal window that hosts an embedded browser page about object versions. Showing sizes the
 * browser, resolves the web host once, and loads a URL that carries the session tokens, workspace,
 * project, scene and language. Browser input and rendering are switched on only after the page
 * loads. A library replacement event sets a flag. On hide, the browser is disabled and, if the
 * flag is set, a popup is shown whose button restarts the project, after which the flag is reset.
 */
using UnityEngine;
using Evvavo.WWW;
using ZenFulcrum.EmbeddedBrowser;

namespace Evvavo.DesktopEditor.UI
{
    public class ObjectVersionWindow : ModalWindow
    {
        private const string WebViewPath = "objects-versions-modal";
        private const int BrowserViewWidth = 768;
        private const int BrowserViewHeight = 660;
        [SerializeField] private Browser _browser;

        private string _baseViewUrl;
        /// <summary>
        /// The event is subscribed from Awake to OnDestroy, so a replacement that happens while the
        /// window is hidden is also remembered until the next hide.
        /// </summary>
        private bool _objectVersionChanged;

        private void Awake()
        {
            // InitWindow hides the window through the overridden HideWindow, so the browser starts
            // with input and rendering off, before the event subscription exists.
            InitWindow();
            ProjectData.LibraryItemsReplaced += ObjectVersionChanged;
        }

        private void OnDestroy()
        {
            ProjectData.LibraryItemsReplaced -= ObjectVersionChanged;
        }

        private void ObjectVersionChanged()
        {
            _objectVersionChanged = true;
        }

        protected override void ShowWindow()
        {
            base.ShowWindow();
            _browser.Resize(BrowserViewWidth, BrowserViewHeight);

            if (string.IsNullOrEmpty(_baseViewUrl))
            {
                _baseViewUrl = Settings.Instance.WebHost;
            }

            // This callback re-enables the browser that HideWindow disabled.
            _browser.WhenLoaded(() =>
            {
                SetBrowserActivity(true);
            });
            
            _browser.LoadURL(GetUrl(), true);
        }

        public override void HideWindow()
        {
            SetBrowserActivity(false);

            if (_objectVersionChanged)
            {
                // The popup's button runs Helper.RestartProject.
                DesktopPopupManager.ShowSingleButtonPopup("OBJECT_VERSION_CHANGED", "OK", Helper.RestartProject);
            }

            _objectVersionChanged = false;
            base.HideWindow();
        }

        private void SetBrowserActivity(bool status)
        {
            _browser.EnableInput = status;
            _browser.EnableRendering = status;
        }
        
        private string GetUrl()
        {
            // The access token is appended only when it is non-empty, while the refresh token is
            // always included. For example, host H yields
            // "H/objects-versions-modal?refresh_token=R&workspace_id=W&project_id=P&scene_id=S&lang=L",
            // followed by "&access_token=A" when a token exists.
            string accessTokenParameter = "";

            if (!string.IsNullOrEmpty(Request.AccessToken))
            {
                accessTokenParameter = "&access_token=" + Request.AccessToken;
            }

            return _baseViewUrl + "/" + WebViewPath
                         + "?refresh_token=" + Request.RefreshToken
                         + "&" + $"workspace_id={Request.WorkspaceId}&"
                         + $"project_id={ProjectData.ProjectId}&"
                         + $"scene_id={ProjectData.SceneId}&"
                         + "lang=" + Settings.Instance.Language
                         + accessTokenParameter;
        }
    }
}
