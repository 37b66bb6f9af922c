/*
 * Selects a vector component X, Y, Z or W; X is the zero default.
 */
namespace Evvavo.DesktopEditor.UI
{
    public enum VectorAxis
    {
        X,
        Y,
        Z,
        W
    }
}
