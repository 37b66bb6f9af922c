namespace Evvavo.DesktopEditor
{
    /// <summary>
    /// How colliders are drawn in the scene view.
    /// </summary>
    public enum ColliderVisualizationType
    {
        None,
        /// <summary>
        /// Только линии коллайдера
        /// </summary>
        Edges,
        /// <summary>
        /// Материал коллайдера тела
        /// </summary>
        Solid
    }
}
