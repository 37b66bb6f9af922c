/*
 * Level editor tools with explicit values 0 to 12, so default(EditorTool) is Hand, not Default
 * (10) or None (12).
 */
namespace Evvavo.DesktopEditor
{
    /// <summary>
    /// Инструменты редактора уровня
    /// </summary>
    public enum EditorTool
    {
        Hand = 0,
        HandMMB = 1,
        Eye = 2,
        EyeAlt = 3,
        Magnify = 4,
        Move = 5,
        Rotate = 6,
        Scale = 7,
        Rect = 8,
        Combo = 9,
        Default = 10,
        ObjectPlacing = 11,
        None = 12,
    }
}
