/*
 * Small enums for gizmo settings: space, transform kind, pivot, centering, scale mode and axis,
 * where Axis has None as its zero default.
 */
namespace RuntimeGizmos
{
    public enum TransformSpace { Global, Local }
    public enum TransformType { Move, Rotate, Scale, All }
    public enum TransformPivot { Pivot, Center }
    public enum CenterType { All, Solo }
    public enum ScaleType { FromPoint, FromPointOffset }
    public enum Axis { None, X, Y, Z, Any }
}
