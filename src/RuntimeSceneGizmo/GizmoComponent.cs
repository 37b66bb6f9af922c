namespace RuntimeSceneGizmo
{
    /// <summary>
    /// Gizmo parts that can be clicked on
    /// </summary>
    public enum GizmoComponent
    {
        /// <summary>
        /// -1 marks that no gizmo part is hit; Center is 0.
        /// </summary>
        None = -1,
        Center,

        XNegative,
        XPositive,
        YNegative,
        YPositive,
        ZNegative,
        ZPositive
    }
}
