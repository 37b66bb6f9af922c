namespace Evvavo.DesktopEditor.UI
{
    /// <summary>
    /// Playground item mode enum
    /// </summary>
    public enum ResourceButtonMode
    {
        /// <summary>
        /// Action performed when a resource button is clicked.
        /// </summary>
        Select,
        Delete
    }
}
