// Stand-in for the host's curves: every curve here is a chain of straight legs through its points,
// with the parameter running 0, 1, 2 ... at the points.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using StandIn;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class Curve : Entity
    {
        internal List<Point3d> Points = new List<Point3d>();

        /// <summary>The points the curve runs through, in order; a closed curve returns to its first.</summary>
        protected internal virtual IList<Point3d> Path => Closed && Points.Count > 1 ? Points.Concat(new[] { Points[0] }).ToList() : Points;

        public double EndParam => Path.Count - 1;
        public virtual bool Closed { get; set; }

        public Point3d GetPointAtParameter(double value)
        {
            var i = Math.Max(0, Math.Min(Path.Count - 2, (int)Math.Floor(value)));
            return Path[i] + Path[i].GetVectorTo(Path[i + 1]) * (value - i);
        }

        public double GetParameterAtPoint(Point3d point)
        {
            double best = 0, bestDistance = double.MaxValue;
            for (var i = 0; i + 1 < Path.Count; i++)
            {
                var leg = Path[i].GetVectorTo(Path[i + 1]);
                var t = leg.Length == 0 ? 0 : Math.Max(0, Math.Min(1, Path[i].GetVectorTo(point).DotProduct(leg) / (leg.Length * leg.Length)));
                var distance = (Path[i] + leg * t).DistanceTo(point);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = i + t;
                }
            }
            return best;
        }

        public double GetDistanceAtParameter(double value)
        {
            double distance = 0;
            for (var i = 0; i + 1 < Path.Count && i < value; i++)
                distance += Path[i].DistanceTo(Path[i + 1]) * Math.Min(1, value - i);
            return distance;
        }

        public double GetParameterAtDistance(double dist)
        {
            for (var i = 0; i + 1 < Path.Count; i++)
            {
                var length = Path[i].DistanceTo(Path[i + 1]);
                if (dist <= length || i + 2 == Path.Count)
                    return i + (length == 0 ? 0 : Math.Min(1, dist / length));
                dist -= length;
            }
            return 0;
        }

        /// <summary>The direction of the leg the parameter lies on.</summary>
        public Vector3d GetFirstDerivative(double value)
        {
            var i = Math.Max(0, Math.Min(Path.Count - 2, (int)Math.Floor(value)));
            return Path[i].GetVectorTo(Path[i + 1]);
        }

        public Vector3d GetFirstDerivative(Point3d point) => GetFirstDerivative(GetParameterAtPoint(point));
        /// <summary>
        /// The extend argument is ignored; in AutoCAD, true lets the closest point lie on the
        /// curve's extension.
        /// </summary>
        public Point3d GetClosestPointTo(Point3d point, bool extend) => GetPointAtParameter(GetParameterAtPoint(point));
        public double Length => GetDistanceAtParameter(EndParam);

        public override void TransformBy(Matrix3d transform) => Points = Points.Select(p => p.TransformBy(transform)).ToList();

        protected internal override void Write(Record record)
        {
            if (Points.Count > 0)
                record.Set("points", Points);
            if (Closed)
                record.Set("closed", Closed);
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            Points = record.GetPoints("points");
            Closed = record.GetBool("closed");
            base.Read(record);
        }
    }

    public class PolylineVertex3d : Entity
    {
        public PolylineVertex3d(Point3d position) { Position = position; }
        public Point3d Position { get; set; }
    }

    /// <summary>A 3D polyline; its vertices are objects of their own, appended in order.</summary>
    public partial class Polyline3d : Curve
    {
        public Polyline3d() { }
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            Points.AddRange(vertices);
            Closed = closed;
        }

        public ObjectId AppendVertex(PolylineVertex3d vertex)
        {
            Points.Add(vertex.Position);
            return Database?.Add(vertex) ?? ObjectId.Null;
        }
    }

    public enum Poly3dType { SimplePoly = 0 }

    /// <summary>A lightweight polyline: 2D vertices in the XY plane.</summary>
    public partial class Polyline : Curve
    {
        /// <summary>
        /// Bulge and widths are dropped, so every segment is straight; in AutoCAD a nonzero bulge
        /// makes the segment an arc.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            Points.Insert(index, new Point3d(pt.X, pt.Y, 0));
    }

    public partial class Circle : Curve
    {
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;

        /// <summary>The circle as 36 legs in its plane.</summary>
        protected internal override IList<Point3d> Path
        {
            get
            {
                var x = Normal.GetPerpendicularVector();
                var y = Normal.GetNormal().CrossProduct(x);
                // With 37 points the circle's parameter runs from 0 to 36, one unit per 10-degree
                // straight leg; in AutoCAD a circle is exact and its parameter is the angle in
                // radians, from 0 to 2π.
                return Enumerable.Range(0, 37).Select(i => Center + (x * Math.Cos(i * Math.PI / 18) + y * Math.Sin(i * Math.PI / 18)) * Radius).ToList();
            }
        }

        protected internal override void Write(Record record)
        {
            record.Set("center", Center);
            record.Set("radius", Radius);
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            Center = record.GetPoint("center");
            Radius = record.GetDouble("radius");
            base.Read(record);
        }
    }
}
