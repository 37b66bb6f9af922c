namespace MIConvexHull
{
    /// <summary>
    /// Query result for convex hull creation.
    /// </summary>
    public enum ConvexHullCreationResultOutcome
    {
        /// <summary>
        /// When completed successfully.
        /// </summary>
        Success,
        /// <summary>
        /// Called when one attempts to get the convex-hull of vertices of smaller dimension than two.
        /// </summary>
        DimensionSmallerTwo,
        /// <summary>
        /// Has no description of its own.
        /// </summary>
        DimensionTwoWrongMethod,
        /// <summary>
        /// Called when the number of vertices &lt;= dimension (+ 1).
        /// </summary>
        NotEnoughVerticesForDimension,
        /// <summary>
        /// Called when one attempts to get the convex-hull of vertices with different dimensions.
        /// </summary>
        NonUniformDimension,
        /// <summary>
        /// Called when the algorithm fails to generate a triangulation due to the data being degenerate.
        /// </summary>
        DegenerateData,
        /// <summary>
        /// Called for any other unknown error. This usually implies a bug.
        /// </summary>
        UnknownError
    }
}
