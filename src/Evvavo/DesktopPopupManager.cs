/*
 * Queues desktop popups and shows them one at a time. Static Show* helpers build a
 * DesktopPopupModel, choosing the prefab by PopupType, and hand it to the singleton, which appends
 * it to _popupsQueue. A popup is instantiated only when none is current, and the next one is
 * pulled when the shown popup calls back. While enabled, the manager links project and application
 * events to the DesktopPopups handlers, and each frame it reports changes in popup visibility
 * through ProjectData.OnUIOverlapStatusChanged. Start must run before any Show call, since it sets
 * Instance and the prefab map.
 */
using System;
using System.Collections.Generic;
using Desktop.Scripts.DesktopPopup;
using UnityEngine;
using Evvavo.Desktop;
using Object = UnityEngine.Object;

namespace Evvavo
{
    /// <summary>
    /// Popup manager
    /// </summary>
    public class DesktopPopupManager : MonoBehaviour
    {
        /// <summary>
        /// Desktop prefab
        /// </summary>
        public GameObject DesktopPopupThreeButtonsPrefab;
        public GameObject DesktopPopupTwoButtonsPrefab;

        /// <summary>
        /// Models waiting to be shown, oldest first; the head is removed right after it is
        /// instantiated, so the current popup is no longer in this list.
        /// </summary>
        private List<DesktopPopupModel> _popupsQueue;
        private Desktop.DesktopPopup CurrentPopup { get; set; }

        /// <summary>
        /// Static, and filled in Start from the two serialized prefabs; the static ShowPopup reads
        /// it, so it needs Start to have run.
        /// </summary>
        private static Dictionary<PopupType, GameObject> _prefabMap;

        /// <summary>
        /// Singleton
        /// </summary>
        public static DesktopPopupManager Instance { get; private set; }
        
        public enum PopupType
        {
            TwoButtons,
            ThreeButtons
        }

        /// <summary>
        /// Uses Unity's object-to-bool conversion, so this is false when no popup is current or
        /// when the current one has been destroyed.
        /// </summary>
        public static bool IsPopupShown => Instance.CurrentPopup;
        
        private void Start()
        {
            // A second manager destroys its own GameObject and leaves the first one in place.
            if (Instance && Instance != this)
            {
                Destroy(gameObject);

                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
            _prefabMap = new Dictionary<PopupType, GameObject>()
            {
                {PopupType.TwoButtons, DesktopPopupTwoButtonsPrefab}, 
                {PopupType.ThreeButtons, DesktopPopupThreeButtonsPrefab}
            };
            _popupsQueue = new List<DesktopPopupModel>();
            
            // HideAll runs whenever ProjectData reports the scene cleared.
            ProjectData.SceneCleared += HideAll;
        }

        /// <summary>
        /// OnEnable runs before Start, so a duplicate also subscribes here, and its destruction
        /// calls OnDisable, which removes those copies again. The handlers are static methods, so
        /// each enable adds one copy and each disable removes one.
        /// </summary>
        private void OnEnable()
        {
            ObjectControllerUtils.ObjectsCantBeDeleted += DesktopPopups.ShowObjectUsedInLogicPopup;
            ProjectData.ProjectRemoved += DesktopPopups.ShowProjectRemovedPopup;
            ProjectData.CurrentSceneRemoved += DesktopPopups.ShowSceneRemovedPopup;
            ProjectData.CurrentSceneTemplateChanged += DesktopPopups.ShowSceneTemplateChangedPopup;
            ProjectData.CurrentSceneObjectsChanged += DesktopPopups.ShowSceneObjectsChangedPopup;
            ProjectData.MobileReadyChanged += DesktopPopups.ShowMobileReadyChangedPopup;
            // Unity cancels quitting if any wantsToQuit handler returns false, so the result of
            // ShowTerminatePopup decides whether the app closes.
            Application.wantsToQuit += DesktopPopups.ShowTerminatePopup;
            ProjectData.ProjectReloaded += DesktopPopups.ShowProjectReloadPopup;
            ProjectData.SceneIsBackedUp += DesktopPopups.ShowSceneBackedUpPopup;
        }

        private void OnDisable()
        {
            ObjectControllerUtils.ObjectsCantBeDeleted -= DesktopPopups.ShowObjectUsedInLogicPopup;
            ProjectData.ProjectRemoved -= DesktopPopups.ShowProjectRemovedPopup;
            ProjectData.CurrentSceneRemoved -= DesktopPopups.ShowSceneRemovedPopup;
            ProjectData.CurrentSceneTemplateChanged -= DesktopPopups.ShowSceneTemplateChangedPopup;
            ProjectData.CurrentSceneObjectsChanged -= DesktopPopups.ShowSceneObjectsChangedPopup;
            ProjectData.MobileReadyChanged -= DesktopPopups.ShowMobileReadyChangedPopup;
            Application.wantsToQuit -= DesktopPopups.ShowTerminatePopup;
            ProjectData.ProjectReloaded -= DesktopPopups.ShowProjectReloadPopup;
            ProjectData.SceneIsBackedUp -= DesktopPopups.ShowSceneBackedUpPopup;
        }

        public static void ShowSingleButtonPopup(string message, string buttonText, Action buttonAction)
        {
            // Only the cancel slot carries the caller's text and action; the ok title is null and
            // no second button title is set.
            ShowPopup(PopupType.TwoButtons, title: null, message: message, okButtonTitle: null, cancelButtonTitle: buttonText, cancelButtonAction: buttonAction);
        }
        
        public static void ShowSingleButtonCancelablePopup(string message, string buttonText, Action buttonAction)
        {
            // Puts the caller's button in the second slot and leaves the cancel title at its
            // default "CANCEL", unlike ShowSingleButtonPopup.
            ShowPopup(PopupType.TwoButtons, title: null, message: message, okButtonTitle: null, secondButtonTitle: buttonText, secondAction: buttonAction);
        }

        public static void ShowDoubleButtonPopup(string message, string firstButtonText, Action firstButtonAction, string secondButtonText, Action secondButtonAction)
        {
            // On the two-button prefab, the first button fills the second slot and the second
            // button fills the cancel slot.
            ShowPopup(PopupType.TwoButtons, title: null, message: message, okButtonTitle: null, secondButtonTitle: firstButtonText, secondAction: firstButtonAction, cancelButtonTitle: secondButtonText, cancelButtonAction: secondButtonAction);
        }

        public static void ShowDoubleButtonCancellablePopup(string message, string firstButtonText, Action firstButtonAction, string secondButtonText, Action secondButtonAction)
        {
            // The only helper that uses the three-button prefab: the first button goes to the ok
            // slot, the second to the second slot, and cancel keeps "CANCEL".
            ShowPopup(PopupType.ThreeButtons, title: null, message: message, okButtonTitle: firstButtonText, okAction: firstButtonAction, secondButtonTitle:secondButtonText, secondAction: secondButtonAction);
        }
        
        public static void ShowPopup(PopupType type, string title, string message, string okButtonTitle = "OK", Action okAction = null, string secondButtonTitle = null,  
        Action secondAction = null,  string cancelButtonTitle = "CANCEL", Action cancelButtonAction = null)
        {
            var popupModel = new DesktopPopupModel(_prefabMap[type], title, message, okButtonTitle, okAction, cancelButtonTitle, cancelButtonAction, secondButtonTitle, secondAction);
            
            Instance.ShowPopup(popupModel);
        }

        private static bool _previousPopupState;
        
        /// <summary>
        /// Raises OnUIOverlapStatusChanged only on a change. _previousPopupState starts false, so
        /// nothing fires until the first popup appears.
        /// </summary>
        public static void CheckUIOverlapStatus()
        {
            if (_previousPopupState != IsPopupShown)
            {
                ProjectData.OnUIOverlapStatusChanged(IsPopupShown);
                _previousPopupState = IsPopupShown;
            }
        }
        
        private void Update()
        {
            CheckUIOverlapStatus();
        }
        
        private void ShowPopup(DesktopPopupModel popup)
        {
            // Always queues first; if a popup is already current, this one waits until that popup
            // calls back.
            _popupsQueue.Add(popup);

            if (!CurrentPopup)
            {
                ShowNextPopupIfPossible();
            }
        }

        /// <summary>
        /// Passed to each popup as its completion callback, so showing and closing chain through
        /// the queue until it is empty, at which point CurrentPopup is cleared.
        /// </summary>
        private void ShowNextPopupIfPossible()
        {
            if (_popupsQueue.Count == 0)
            {
                CurrentPopup = null;

                return;
            }

            DesktopPopupModel popup = _popupsQueue[0];

            // The popup is parented under the manager, which DontDestroyOnLoad keeps across scene
            // loads.
            CurrentPopup = Instantiate(popup.Prefab, transform).GetComponent<Desktop.DesktopPopup>();
            CurrentPopup.ShowPopup(popup, ShowNextPopupIfPossible);

            _popupsQueue.RemoveAt(0);
        }
        
        public void HideAll()
        {
            // The null check covers a call made before Start has created the list. Queued popups
            // are dropped, and only the current one is asked to hide.
            _popupsQueue?.Clear();

            if (CurrentPopup)
            {
                CurrentPopup.HidePopup();
            }
        }
    }   
}
