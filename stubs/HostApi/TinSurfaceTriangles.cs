// Stand-in for the civil host's TIN triangles: the triangle of a TIN surface under a plan point.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Civil.DatabaseServices
{
    public partial class TinSurface
    {
        /// <summary>The triangle under the plan point; outside the surface it throws, as the host does.</summary>
        public TinSurfaceTriangle FindTriangleAtXY(double x, double y) =>
            new TinSurfaceTriangle(TriangleAt(x, y) ?? throw new System.ArgumentException("The point is outside the surface."));
    }

    public class TinSurfaceTriangle
    {
        internal TinSurfaceTriangle(Point3d[] corners)
        {
            Vertex1 = new TinSurfaceVertex(corners[0]);
            Vertex2 = new TinSurfaceVertex(corners[1]);
            Vertex3 = new TinSurfaceVertex(corners[2]);
        }

        public TinSurfaceVertex Vertex1 { get; }
        public TinSurfaceVertex Vertex2 { get; }
        public TinSurfaceVertex Vertex3 { get; }
    }

    public class TinSurfaceVertex
    {
        internal TinSurfaceVertex(Point3d location) { Location = location; }
        public Point3d Location { get; }
    }
}
