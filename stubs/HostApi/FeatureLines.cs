// Stand-in for the civil host's feature lines made from a polyline and draped on a TIN surface,
// and for an alignment's plan polyline.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Civil.DatabaseServices
{
    public partial class Alignment
    {
        /// <summary>A new polyline through the alignment's plan points, in the alignment's block.</summary>
        public ObjectId GetPolyline()
        {
            var polyline = new Polyline { Layer = Layer };
            for (var i = 0; i < Points.Count; i++)
                polyline.AddVertexAt(i, new Point2d(Points[i].X, Points[i].Y), 0, 0, 0);
            return ((BlockTableRecord)OwnerId.GetObject(OpenMode.ForWrite)).AppendEntity(polyline);
        }
    }

    public partial class FeatureLine
    {
        /// <summary>A new feature line in the site through the points of a curve, in the curve's block.</summary>
        public static ObjectId Create(string featureLineName, ObjectId entityId, ObjectId siteId)
        {
            var curve = (Curve)entityId.GetObject(OpenMode.ForRead);
            var line = new FeatureLine { Name = featureLineName, SiteId = siteId, Points = curve.Path.ToList(), Layer = curve.Layer };
            return ((BlockTableRecord)curve.OwnerId.GetObject(OpenMode.ForWrite)).AppendEntity(line);
        }

        /// <summary>The length in plan.</summary>
        public double Length2D => Enumerable.Range(0, Math.Max(0, Points.Count - 1)).Sum(i => Plan(Points[i], Points[i + 1]));

        private static double Plan(Point3d a, Point3d b) => Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));

        /// <summary>The point a plan distance along the line from its start, as its stations run.</summary>
        public new Point3d GetPointAtDist(double value)
        {
            for (var i = 0; i + 1 < Points.Count; i++)
            {
                var length = Plan(Points[i], Points[i + 1]);
                if (value <= length || i + 2 == Points.Count)
                    return GetPointAtParameter(i + (length == 0 ? 0 : Math.Min(1, value / length)));
                value -= length;
            }
            return Points[0];
        }

        public void SetPointElevation(int index, double elevation) =>
            Points[index] = new Point3d(Points[index].X, Points[index].Y, elevation);

        /// <summary>
        /// Sets every point to the surface's elevation under it; points off the surface keep theirs.
        /// With intermediate grade breaks, a point is first added wherever a leg crosses a triangle edge.
        /// </summary>
        public void AssignElevationsFromSurface(ObjectId surfaceId, bool addIntermediateGradeBreaks)
        {
            var surface = (TinSurface)surfaceId.GetObject(OpenMode.ForRead);
            var points = new List<Point3d>();
            for (var i = 0; i < Points.Count; i++)
            {
                points.Add(Points[i]);
                if (!addIntermediateGradeBreaks || i + 1 == Points.Count)
                    continue;
                var a = Points[i];
                var leg = a.GetVectorTo(Points[i + 1]);
                var crossings = new List<double>();
                foreach (var t in surface.Triangles)
                    for (var k = 0; k < 3; k++)
                    {
                        var p = t[k];
                        var edge = p.GetVectorTo(t[(k + 1) % 3]);
                        var d = leg.X * edge.Y - leg.Y * edge.X;
                        if (Math.Abs(d) < 1e-12)
                            continue;
                        var s = ((p.X - a.X) * edge.Y - (p.Y - a.Y) * edge.X) / d;
                        var u = ((p.X - a.X) * leg.Y - (p.Y - a.Y) * leg.X) / d;
                        if (s > 1e-9 && s < 1 - 1e-9 && u >= -1e-9 && u <= 1 + 1e-9)
                            crossings.Add(s);
                    }
                crossings.Sort();
                for (var j = 0; j < crossings.Count; j++)
                    if (j == 0 || crossings[j] - crossings[j - 1] > 1e-9)
                        points.Add(a + leg * crossings[j]);
            }
            Points = points.Select(p => surface.TriangleAt(p.X, p.Y) == null ? p : new Point3d(p.X, p.Y, surface.FindElevationAtXY(p.X, p.Y))).ToList();
        }
    }
}
