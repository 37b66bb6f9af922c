using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evvavo.Data;
using Evvavo.Data.ServerData;
using Evvavo.DesktopPlayer;
using Evvavo.UI;

namespace Evvavo.UI
{
    /// <summary>
    /// Error popup that notice the User of using windows bundle on Linux at projects or workspaces
    /// </summary>
    public class UsedWindowsBundlesOnLinuxHandler : ErrorPopupBase
    {
        /// <summary>
        /// List of windows bundle to show in error popup
        /// </summary>
        private readonly List<string> _listOfWindowsBundlesLoadedList = new List<string>();

        /// <summary>
        /// Newline-separated names for the log message; it is cleared only on scene clear, not
        /// after a popup.
        /// </summary>
        private string _listOfWindowsBundleLoadedString;
        /// <summary>
        /// Width of the collapsed error icon 
        /// </summary>
        protected override float CollapsedWidth => 30f;

        /// <summary>
        /// Always need the script in any scene
        /// </summary>
        protected override void Awake()
        {
            // The object persists across scene loads so that it keeps its subscriptions and list.
            DontDestroyOnLoad(gameObject);

            StartCoroutine(AwaitLoader());

            ProjectData.SceneCleared += OnSceneCleared;
            ProjectData.SceneLoaded += OnSceneLoaded;

            ProjectData.ObjectSpawned += OnObjectSpawned;

            base.Awake();
        }

        private void OnObjectSpawned(ObjectSpawnedEventArgs args)
        {
            if (args.InternalSpawn)
            {
                return;
            }

            // Objects are matched by localized name, so two bundles with the same name cannot be
            // told apart.
            if (_listOfWindowsBundlesLoadedList.Contains(args.ObjectController.GetLocalizedName()))
            {
                InvokeShowPopup(args.ObjectController.GetLocalizedName());
            }
        }
        
        /// <summary>
        /// With this event we clear old list of windows bundle
        /// </summary>
        private void OnSceneCleared()
        {
            _listOfWindowsBundlesLoadedList.Clear();
            _listOfWindowsBundleLoadedString = string.Empty;
        }

        /// <summary>
        /// Method to wait LoaderAdapter
        /// </summary>
        /// <returns></returns>
        private IEnumerator AwaitLoader()
        {
            // Subscription waits until a loader exists; bundles loaded before that are not seen.
            yield return new WaitWhile(() => LoaderAdapter.Loader == null);

            LoaderAdapter.Loader.WindowsOnLinuxBundleLoaded += OnWindowsBundleLoaded;
        }

        /// <summary>
        /// Method to add windows bundle in list 
        /// </summary>
        /// <param name="bundle">Bundle of object or workspace</param>
        private void OnWindowsBundleLoaded(object bundle)
        {
            switch (bundle)
            {
                case SceneTemplatePrefab workspaceBundle:
                {
                    // Workspace and object bundles are recorded only on Linux and only when they
                    // are not Linux ready.
                    if (workspaceBundle.LinuxReady || !ProjectData.IsLinux())
                    {
                        return;
                    }

                    _listOfWindowsBundleLoadedString += workspaceBundle.GetLocalizedName() + "\n";
                    _listOfWindowsBundlesLoadedList.Add(workspaceBundle.GetLocalizedName());

                    break;
                }
                case PrefabObject prefabObject:
                {
                    if (!prefabObject.LinuxReady && ProjectData.IsLinux())
                    {
                        _listOfWindowsBundleLoadedString += prefabObject.GetLocalizedName() + "\n";
                        _listOfWindowsBundlesLoadedList.Add(prefabObject.GetLocalizedName());
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Additional method to show popup on load scene if we try load windows bundle after load object in scene
        /// </summary>
        private void InvokeShowPopup()
        {
            if (_listOfWindowsBundlesLoadedList.Count == 0)
            {
                return;
            }

            InvokeShowPopup(_listOfWindowsBundleLoadedString);
            // The list is cleared after the scene-load popup, so OnObjectSpawned stops matching
            // those names until they are loaded again.
            _listOfWindowsBundlesLoadedList.Clear();
        }

        /// <summary>
        /// Main method to invoke the popup
        /// </summary>
        /// <param name="listOfWindowsBundle">List of windows bundles</param>
        private void InvokeShowPopup(string listOfWindowsBundle)
        {
            Debug.LogWarning("LIST_OF_NOT_LINUX_READY_OBJECTS".Localize() + "\n" + listOfWindowsBundle, this);
            ShowPopup();
        }
        
        /// <summary>
        /// event handler
        /// </summary>
        private void OnSceneLoaded()
        {
            InvokeShowPopup();
        }

        /// <summary>
        /// Method to show popup
        /// </summary>
        private void ShowPopup()
        {
            // While the popup is already expanded, further requests are ignored.
            if (IsExpanded)
            {
                return;
            }

            IsExpanded = true;
            _errorMessageText.gameObject.SetActive(true);
            _errorPopupObject.SetActive(true);

            StopAnimationCoroutine();

            PopupCoroutine = StartCoroutine(ErrorPopupCoroutine());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            ProjectData.SceneCleared -= OnSceneCleared;
            ProjectData.SceneLoaded -= OnSceneLoaded;
            ProjectData.ObjectSpawned -= OnObjectSpawned;

            // The loader may never have appeared, in which case there is nothing to unsubscribe.
            if (LoaderAdapter.Loader != null)
            {
                LoaderAdapter.Loader.WindowsOnLinuxBundleLoaded -= OnWindowsBundleLoaded;
            }
        }
    }
}
