/*
 * Nine pivot positions on a three by three grid, listed row by row from the upper left.
 */
namespace Platinio.UI
{
    public enum PivotPreset
    {
        UpperLeft,
        UpperCenter,
        UpperRight,

        MiddleLeft,
        MiddleCenter,
        MiddleRight,

        LowerLeft,
        LowerCenter,
        LowerRight
    }
}
