using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Consulting.C3D.Aquaplaning.Utils;

namespace Autodesk.Consulting.C3D.Aquaplaning.Data
{
  /// <summary>
  /// The path a drop of water takes from a point down a TIN surface: it runs the steepest way down
  /// each triangle, from triangle to triangle, or along an edge where the triangles on both sides
  /// drain into it, until it leaves the surface or reaches a low point.
  /// </summary>
  public class Waterdrop
  {
    // How far from a point the triangles around it are looked for, and how near counts as on a line
    const double Probe = 1e-4;
    const double Tolerance = 1e-7;

    readonly TinSurface surface;
    readonly Point2d start;
    readonly List<Polyline3d> transients = new List<Polyline3d>();

    public List<Point3d> Point3dListDrip { get; } = new List<Point3d>();

    /// <summary>False when the point is off the surface or already at a low point.</summary>
    public bool IsValid => Point3dListDrip.Count > 1;

    public Waterdrop(Database db, Transaction tr, TinSurface tinSurface, Point2d point)
    {
      start = point;
      if (tinSurface == null)
        return;
      surface = (TinSurface)tr.GetObject(tinSurface.ObjectId, OpenMode.ForRead);
      Trace(new Point3d(point.X, point.Y, 0));
    }

    private void Trace(Point3d p)
    {
      Point3d[] triangle = TriangleAt(p.X, p.Y);
      if (triangle == null)
        return;
      p = On(triangle, p);
      Point3dListDrip.Add(p);
      // Every step goes down, so the path cannot come back on itself; the count only stops a
      // runaway on a surface with very many triangles.
      for (int step = 0; step < 100000; step++)
      {
        double bestSlope = Tolerance;
        Point3d? next = null;
        bool leaves = false;
        foreach (Point3d[] t in TrianglesAround(p).Where(t => IsOn(t, p)))
        {
          // Down the triangle: its steepest way down, if that way leads into it
          Vector3d n = t[0].GetVectorTo(t[1]).CrossProduct(t[0].GetVectorTo(t[2]));
          if (Math.Abs(n.Z) > Tolerance)
          {
            Vector3d down = new Vector3d(n.X / n.Z, n.Y / n.Z, 0);
            double slope = down.Length;
            Point3d ahead = p + down.GetNormal() * Probe;
            bool into = Weights(t, ahead).All(w => w >= 0);
            if (slope > bestSlope && (into || TriangleAt(ahead.X, ahead.Y) == null))
            {
              bestSlope = slope;
              leaves = !into;
              next = into ? Exit(t, p, down) : (Point3d?)null;
            }
          }
          // Along an edge that p lies on, to its lower end
          for (int i = 0; i < 3; i++)
          {
            Point3d a = t[i], b = t[(i + 1) % 3];
            if (PlanDistance(p, a, b) > Tolerance)
              continue;
            foreach (Point3d end in new[] { a, b })
            {
              double run = Plan(p, end);
              if (run > Tolerance && (p.Z - end.Z) / run > bestSlope)
              {
                bestSlope = (p.Z - end.Z) / run;
                leaves = false;
                next = end;
              }
            }
          }
        }
        // A low point, or the water runs off the surface
        if (next == null || leaves || Plan(p, next.Value) < Tolerance)
          break;
        p = next.Value;
        Point3dListDrip.Add(p);
      }
    }

    /// <summary>Where a line from p, inside the triangle, going the way of down, leaves it.</summary>
    private static Point3d Exit(Point3d[] t, Point3d p, Vector3d down)
    {
      double[] w0 = Weights(t, p), w1 = Weights(t, p + down);
      double reach = double.MaxValue;
      for (int i = 0; i < 3; i++)
      {
        if (w1[i] < w0[i])
          reach = Math.Min(reach, Math.Max(0, w0[i]) / (w0[i] - w1[i]));
      }
      return On(t, p + down * reach);
    }

    /// <summary>The triangles that touch the point, found just around it.</summary>
    private List<Point3d[]> TrianglesAround(Point3d p)
    {
      List<Point3d[]> found = new List<Point3d[]>();
      for (int i = 0; i < 36; i++)
      {
        Point3d[] t = TriangleAt(p.X + Probe * Math.Cos(i * Math.PI / 18), p.Y + Probe * Math.Sin(i * Math.PI / 18));
        if (t != null && !found.Any(f => f.SequenceEqual(t)))
          found.Add(t);
      }
      return found;
    }

    private Point3d[] TriangleAt(double x, double y)
    {
      try
      {
        TinSurfaceTriangle t = surface.FindTriangleAtXY(x, y);
        return new[] { t.Vertex1.Location, t.Vertex2.Location, t.Vertex3.Location };
      }
      catch (System.Exception)
      {
        return null;
      }
    }

    /// <summary>The point in plan at the triangle's height there.</summary>
    private static Point3d On(Point3d[] t, Point3d p)
    {
      double[] w = Weights(t, p);
      return new Point3d(p.X, p.Y, w[0] * t[0].Z + w[1] * t[1].Z + w[2] * t[2].Z);
    }

    /// <summary>
    /// Whether p is in the triangle or on its edge, to within Tolerance in plan, so that rounding
    /// at real-world coordinates does not leave a point on an edge outside both triangles.
    /// </summary>
    private static bool IsOn(Point3d[] t, Point3d p)
    {
      return Weights(t, p).All(w => w >= 0) || Enumerable.Range(0, 3).Any(i => PlanDistance(p, t[i], t[(i + 1) % 3]) <= Tolerance);
    }

    /// <summary>The barycentric weights of the point's plan position in the triangle.</summary>
    private static double[] Weights(Point3d[] t, Point3d p)
    {
      double d = (t[1].Y - t[2].Y) * (t[0].X - t[2].X) + (t[2].X - t[1].X) * (t[0].Y - t[2].Y);
      double a = ((t[1].Y - t[2].Y) * (p.X - t[2].X) + (t[2].X - t[1].X) * (p.Y - t[2].Y)) / d;
      double b = ((t[2].Y - t[0].Y) * (p.X - t[2].X) + (t[0].X - t[2].X) * (p.Y - t[2].Y)) / d;
      return new[] { a, b, 1 - a - b };
    }

    private static double Plan(Point3d a, Point3d b)
    {
      return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
    }

    /// <summary>The plan distance from p to the segment ab.</summary>
    private static double PlanDistance(Point3d p, Point3d a, Point3d b)
    {
      double length = Plan(a, b);
      double along = length == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * (b.X - a.X) + (p.Y - a.Y) * (b.Y - a.Y)) / (length * length)));
      return Plan(p, new Point3d(a.X + (b.X - a.X) * along, a.Y + (b.Y - a.Y) * along, 0));
    }

    public void AddTransientGraphicsPolyline()
    {
      Polyline3d path = PolylineUtils.Create3DPolylineFromPointList(Point3dListDrip);
      path.ColorIndex = 5;
      Add(path);
    }

    /// <summary>A red cross on the start point, where the path could not be traced.</summary>
    public void AddTransientGraphicsRedCross()
    {
      const double size = 1.0;
      foreach (int side in new[] { 1, -1 })
      {
        Polyline3d arm = PolylineUtils.Create3DPolylineFromPointList(new List<Point3d>
        {
          new Point3d(start.X - size, start.Y - side * size, 0),
          new Point3d(start.X + size, start.Y + side * size, 0)
        });
        arm.ColorIndex = 1;
        Add(arm);
      }
    }

    private void Add(Polyline3d entity)
    {
      TransientManager.CurrentTransientManager.AddTransient(entity, TransientDrawingMode.DirectShortTerm, 128, new IntegerCollection());
      transients.Add(entity);
    }

    public void ClearTransientGraphics()
    {
      foreach (Polyline3d entity in transients)
        TransientManager.CurrentTransientManager.EraseTransient(entity, new IntegerCollection());
      transients.Clear();
    }
  }
}
