namespace Evvavo.DesktopEditor
{
    /// <summary>
    /// Спасе редактора
    /// </summary>
    public enum SpaceMode
    {
        /// <summary>
        /// Axes of the world or of the object itself.
        /// </summary>
        World,
        Locale
    }
}
