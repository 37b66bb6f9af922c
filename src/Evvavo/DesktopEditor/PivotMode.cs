namespace Evvavo.DesktopEditor
{
    /// <summary>
    /// Режим вращения и масштабирования
    /// </summary>
    public enum PivotMode
    {
        /// <summary>
        /// Pivot uses the object's own pivot; Center uses the centre.
        /// </summary>
        Pivot,
        Center
    }
}
