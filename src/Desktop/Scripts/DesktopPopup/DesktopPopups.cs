/*
 * Static helpers that show desktop editor popups when the project, scene or settings change, or
 * when the app is closing. In play mode most of them quit the application, or apply the config
 * directly, instead of showing a popup. Work that must happen after saving is chained by
 * subscribing a handler to ProjectData.OnSave before calling Save. Each such handler unsubscribes
 * itself first, so it runs once. Two static flags control whether a terminate request may go
 * ahead, and they are reset whenever the runtime initializes subsystems.
 */
using System.Collections.Generic;
using Evvavo.DesktopEditor;
using UnityEngine;

namespace Desktop.Scripts.DesktopPopup
{
    public static class DesktopPopups
    {
        /// <summary>
        /// _isQuitting blocks a second terminate request while one is being handled; _isForceQuit
        /// lets the next request through after the user chooses to quit without saving.
        /// </summary>
        private static bool _isQuitting = false;
        private static bool _isForceQuit = false;

        public static void ShowObjectUsedInLogicPopup(List<Evvavo.ObjectController> objectsToRemove)
        {
            // Confirming deletes the objects and their children even though they are used in
            // logic; cancelling does nothing.
            Evvavo.DesktopPopupManager.ShowSingleButtonCancelablePopup("OBJECT_USE_IN_LOGIC", "YES", () => { Evvavo.ObjectControllerUtils.ForceDeleteObjectsWithChildren(objectsToRemove); });
        }

        public static void ShowProjectRemovedPopup()
        {
            if (Evvavo.ProjectData.IsPlayMode)
            {
                Application.Quit();

                return;
            }

            Evvavo.DesktopPopupManager.ShowSingleButtonPopup("PROJECT_WAS_REMOVED", "CLOSE_BUTTON", Application.Quit);
        }
        
        public static void ShowSceneRemovedPopup()
        {
            if (Evvavo.ProjectData.IsPlayMode)
            {
                Application.Quit();

                return;
            }

            Evvavo.DesktopPopupManager.ShowSingleButtonPopup("SCENE_WAS_REMOVED", "CLOSE_BUTTON", Application.Quit);
        }

        public static void ShowSceneTemplateChangedPopup()
        {
            if (Evvavo.ProjectData.IsPlayMode)
            {
                Application.Quit();

                return;
            }

            // On confirm with unsaved changes, the editor saves and then applies the config
            // through ApplyConfigAfterSave; with no changes, the project restarts.
            Evvavo.DesktopPopupManager.ShowSingleButtonCancelablePopup(
                "SCENE_TEMPLATE_CHANGED",
                "YES",
                () =>
                {
                    if (Evvavo.ProjectData.ObjectsAreChanged)
                    {
                        Evvavo.ProjectData.OnSave += ApplyConfigAfterSave;
                        EditorController.Instance.Save();
                    }
                    else
                    {
                        Evvavo.Helper.RestartProject();
                    }
                });
        }

        public static void ShowSceneObjectsChangedPopup()
        {
            if (Evvavo.ProjectData.IsPlayMode)
            {
                Application.Quit();

                return;
            }

            // The user must either save or reload; this popup has no cancel path.
            Evvavo.DesktopPopupManager.ShowDoubleButtonPopup(
                "SCENE_OBJECTS_CHANGED",
                "SAVE",
                () => { EditorController.Instance.Save(); },
                "RELOAD",
                Evvavo.Helper.ReloadScene
            );
        }

        public static void ShowSceneObjectsSavedPopup(System.Action onOkButtonClicked)
        {
            if (Evvavo.ProjectData.IsPlayMode)
            {
                Application.Quit();

                return;
            }

            Evvavo.DesktopPopupManager.ShowSingleButtonPopup("SCENE_OBJECTS_SAVED_AFTER_UPDATE", "OK", onOkButtonClicked);
        }

        public static void ShowMobileReadyChangedPopup()
        {
            if (Evvavo.ProjectData.IsPlayMode)
            {
                Application.Quit();

                return;
            }

            Evvavo.DesktopPopupManager.ShowSingleButtonPopup("MOBILE_READY_CHANGED", "OK", Evvavo.Helper.ForceReloadScene);
        }

        /// <summary>
        /// Returns whether quitting may go ahead now. It returns true at once after a forced quit,
        /// in play mode, or when there are no unsaved changes. Otherwise it shows the confirm popup
        /// and returns false.
        /// </summary>
        public static bool ShowTerminatePopup()
        {
            if (_isForceQuit)
                return true;

            if (_isQuitting)
                return false;

            // On the play-mode or no-changes path, true is returned with this flag still set, so
            // later calls return false unless _isForceQuit is set.
            _isQuitting = true;

            if (Evvavo.ProjectData.IsPlayMode || !Evvavo.ProjectData.ObjectsAreChanged)
            {
                return true;
            }

            Evvavo.DesktopPopupManager.ShowDoubleButtonCancellablePopup("CLIENT_TERMINATE", "YES",
                () =>
                {
                    if (Evvavo.GameStateData.IsSceneContainsMissingResourcesOrObjects)
                    {
                        // If the scene has missing resources or objects, only OnPreSave is raised;
                        // no quit handler is subscribed.
                        Evvavo.ProjectData.OnPreSave?.Invoke();
                    }
                    else
                    {
                        Evvavo.ProjectData.OnSave += QuitAfterSave;
                        EditorController.Instance.Save();
                    }
                }, "NO",
                () =>
                {
                    // Set before Application.Quit, so a terminate request made while quitting
                    // returns true.
                    _isForceQuit = true;
                    Application.Quit();
                });

            _isQuitting = false;

            return false;
        }

        public static void ShowProjectReloadPopup()
        {
            if (Evvavo.ProjectData.IsPlayMode)
            {
                // Play mode applies the config directly without asking.
                Evvavo.ProjectDataListener.Instance.ApplyConfig();
            }
            else
            {
                Evvavo.DesktopPopupManager.ShowDoubleButtonPopup(
                    "GROUP_NOT_SAVED",
                    "YES",
                    () =>
                    {
                        if (Evvavo.ProjectData.ObjectsAreChanged)
                        {
                            if (Evvavo.GameStateData.IsSceneContainsMissingResourcesOrObjects)
                            {
                                Evvavo.ProjectData.OnPreSave?.Invoke();
                            }
                            else
                            {
                                Evvavo.ProjectData.OnSave += ApplyConfigAfterSave;
                                EditorController.Instance.Save();
                            }
                        }
                        else
                        {
                            Evvavo.Helper.RestartProject();
                        }
                    },
                    "NO",
                    Evvavo.ProjectDataListener.Instance.ApplyConfig);
            }
        }

        public static void ShowSceneBackedUpPopup()
        {
            Evvavo.DesktopPopupManager.ShowSingleButtonPopup("BACKUP_LOCALIZATION_STRING", "OK", Evvavo.Helper.RestartProject);
        }

        private static void RestartProjectAfterSave(bool forceSave)
        {
            Evvavo.ProjectData.OnSave -= RestartProjectAfterSave;
            Evvavo.Helper.RestartProject();
        }

        private static void ReloadSceneAfterSave(bool forceSave)
        {
            Evvavo.ProjectData.OnSave -= ReloadSceneAfterSave;
            Evvavo.Helper.ReloadScene();
        }
        
        /// <summary>
        /// Like the other *AfterSave handlers, it unsubscribes before acting, so one save triggers
        /// it only once; forceSave is not read.
        /// </summary>
        private static void QuitAfterSave(bool forceSave)
        {
            Evvavo.ProjectData.OnSave -= QuitAfterSave;
            Application.Quit();
        }

        private static void ApplyConfigAfterSave(bool forceSave)
        {
            Evvavo.ProjectData.OnSave -= ApplyConfigAfterSave;
            Evvavo.ProjectDataListener.Instance.ApplyConfig();
        }
        
        /// <summary>
        /// SubsystemRegistration runs at the start of each play session, so the quit flags start
        /// false even when the domain is not reloaded.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticFields()
        {
            _isQuitting = false;
            _isForceQuit = false;
        }
    }
}
