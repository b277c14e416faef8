using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Consulting.C3D.Aquaplaning.Utils
{
  public static class PolylineUtils
  {
    /// <summary>An open 3D polyline through the points in order; it is not added to the drawing.</summary>
    public static Polyline3d Create3DPolylineFromPointList(List<Point3d> points)
    {
      return new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(points.ToArray()), false);
    }
  }
}
