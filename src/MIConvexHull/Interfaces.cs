using System.Collections.Generic;

namespace MIConvexHull
{
    /// <summary>
    /// Interface for geometric vertices.
    /// </summary>
    public interface IVertex
    {
        /// <summary>
        /// The position of a vertex.
        /// </summary>
        double[] Position { get; }
    }

    /// <summary>
    /// A plain two-coordinate vertex, separate from the array-based IVertex.
    /// </summary>
    public interface IVertex2D
    {
        double X { get; }
        double Y { get; }
    }

    /// <summary>
    /// Abstraction to help represent delaunay triangulations as well as convex hulls.
    /// </summary>
    public interface ITriangulation<TVertex, TCell> 
        where TVertex : IVertex 
        where TCell : TriangulationCell<TVertex, TCell>, new()
    {
        /// <summary>
        /// The cells that form the triangulation or convex hull.
        /// </summary>
        IEnumerable<TCell> Cells { get; }
    }
}
