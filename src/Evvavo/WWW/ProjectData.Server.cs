/*
 * Raises ProjectData's events for changes the server reports, each reached from
 * ProjectDataListener by event type. Most only forward to their event. Two also update the loaded
 * state first, so listeners read the new values.
 */
using Evvavo.Data.ServerData;

namespace Evvavo
{
    /// <summary>Raisers of the changes the server reports (see ProjectDataListener).</summary>
    public static partial class ProjectData
    {
        internal static void OnProjectRemoved() => ProjectRemoved?.Invoke();
        internal static void OnCurrentSceneRemoved() => CurrentSceneRemoved?.Invoke();
        internal static void OnCurrentSceneTemplateChanged() => CurrentSceneTemplateChanged?.Invoke();
        internal static void OnCurrentSceneObjectsChanged() => CurrentSceneObjectsChanged?.Invoke();
        internal static void OnSceneIsBackedUp() => SceneIsBackedUp?.Invoke();
        internal static void OnProjectReloaded() => ProjectReloaded?.Invoke();
        internal static void OnLibraryItemsReplaced() => LibraryItemsReplaced?.Invoke();

        /// <summary>
        /// The editor's flag is set even without a loaded project structure, and the event is
        /// raised after both writes.
        /// </summary>
        internal static void OnMobileReadyChanged(bool mobileReady)
        {
            if (ProjectStructure != null)
            {
                ProjectStructure.MobileReady = mobileReady;
            }
            DesktopEditor.EditorController.IsMobileReadyProject = mobileReady;
            MobileReadyChanged?.Invoke();
        }

        /// <summary>
        /// An unknown scene id or no loaded project leaves all names as they are, but SceneRenamed
        /// is still raised.
        /// </summary>
        internal static void OnSceneRenamed(int sceneId, string name)
        {
            Scene scene = ProjectStructure?.Scenes.GetProjectScene(sceneId);
            if (scene != null)
            {
                scene.Name = name;
            }
            SceneRenamed?.Invoke();
        }
    }
}
