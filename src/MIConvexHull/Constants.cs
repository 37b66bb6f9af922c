namespace MIConvexHull
{
    /// <summary>
    /// Numeric tolerances and table sizes shared by the convex hull code.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// For determining whether a point is contained within a face.
        /// </summary>
        internal const double DefaultPlaneDistanceTolerance = 1e-10;
        /// <summary>
        /// For initializing the dot product in simplex containment checks.
        /// </summary>
        internal const double StartingDeltaDotProductInSimplex = 0.5;
        /// <summary>
        /// Used for the bucket list of connectors
        /// </summary>
        internal const int ConnectorTableSize = 2017;
    }
}
