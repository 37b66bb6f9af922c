namespace Evvavo
{
    /// <summary>Raisers of the changes the server reports (see ProjectDataListener).</summary>
    public static partial class ProjectData
    {
        internal static void OnProjectRemoved() => ProjectRemoved?.Invoke();
        internal static void OnCurrentSceneRemoved() => CurrentSceneRemoved?.Invoke();
        internal static void OnCurrentSceneTemplateChanged() => CurrentSceneTemplateChanged?.Invoke();
    }
}
