using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Consulting.C3D.Aquaplaning.Data
{
  /// <summary>
  /// Cuts the drip path where it crosses the terminator in plan for the n-th time, counting from
  /// the start of the path.
  /// </summary>
  public class WaterdropCalc
  {
    /// <summary>The drip path from its start to the n-th crossing, which ends it.</summary>
    public List<Point3d> Point3dListPath { get; } = new List<Point3d>();
    public bool IsValid { get; private set; }

    public WaterdropCalc(Polyline3d drip, Polyline3d terminator, int n)
    {
      List<Point3d> path = Points(drip), edge = Points(terminator);
      int found = 0;
      for (int i = 0; i + 1 < path.Count; i++)
      {
        Point3dListPath.Add(path[i]);
        // The crossings on this leg, nearest its start first. A crossing at the leg's start
        // belongs to the leg before, so one through a vertex counts once.
        List<double> along = new List<double>();
        for (int j = 0; j + 1 < edge.Count; j++)
        {
          double? s = Crossing(path[i], path[i + 1], edge[j], edge[j + 1]);
          if (s.HasValue && s > 1e-9 && !along.Exists(a => System.Math.Abs(a - s.Value) < 1e-9))
            along.Add(s.Value);
        }
        along.Sort();
        foreach (double s in along)
        {
          if (++found == n)
          {
            Point3dListPath.Add(path[i] + path[i].GetVectorTo(path[i + 1]) * s);
            IsValid = true;
            return;
          }
        }
      }
      Point3dListPath.Clear();
      Process.lblWarnings.Text = path.Count < 2
        ? "No flow path. Please pick a start point on the surface."
        : "The flow path crosses the terminator " + found + " time(s): there is no intersection " + n + ".";
    }

    private static List<Point3d> Points(Polyline3d polyline)
    {
      List<Point3d> points = new List<Point3d>();
      for (int i = 0; i <= (int)polyline.EndParam && polyline.EndParam >= 1; i++)
        points.Add(polyline.GetPointAtParameter(i));
      return points;
    }

    /// <summary>
    /// Where the leg ab crosses the leg cd in plan, as the fraction of the way from a to b, or null
    /// when they do not meet.
    /// </summary>
    private static double? Crossing(Point3d a, Point3d b, Point3d c, Point3d d)
    {
      double rx = b.X - a.X, ry = b.Y - a.Y, sx = d.X - c.X, sy = d.Y - c.Y;
      double denominator = rx * sy - ry * sx;
      if (System.Math.Abs(denominator) < 1e-12)
        return null;
      double t = ((c.X - a.X) * sy - (c.Y - a.Y) * sx) / denominator;
      double u = ((c.X - a.X) * ry - (c.Y - a.Y) * rx) / denominator;
      if (t < 0 || t > 1 || u < 0 || u > 1)
        return null;
      return t;
    }
  }
}
