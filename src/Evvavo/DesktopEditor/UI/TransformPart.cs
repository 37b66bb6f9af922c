/*
 * Names a transform group, Position, Rotation or Scale, plus Custom; Position is the default.
 */
namespace Evvavo.DesktopEditor.UI
{
    public enum TransformPart
    {
        Position,
        Rotation,
        Scale,
        Custom,
    }
}
