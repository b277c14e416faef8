// Stand-in for the civil host's application, document and its core objects: alignments, TIN
// surfaces, sites and feature lines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using StandIn;
using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Civil
{
    public class CivilException : System.Exception
    {
        public CivilException(string message) : base(message) { }
    }
}

namespace Autodesk.Civil.ApplicationServices
{
    public static class CivilApplication
    {
        private static readonly ConditionalWeakTable<Database, CivilDocument> Documents = new ConditionalWeakTable<Database, CivilDocument>();

        public static CivilDocument ActiveDocument => GetCivilDocument(Acad.DocumentManager.MdiActiveDocument?.Database);

        public static CivilDocument GetCivilDocument(Database database) =>
            database == null ? null : Documents.GetValue(database, db => new CivilDocument(db));
    }

    public partial class CivilDocument
    {
        internal CivilDocument(Database database) { Database = database; }
        internal Database Database { get; }

        internal ObjectIdCollection Ids<T>() where T : DBObject =>
            new ObjectIdCollection(Database.Objects.OfType<T>().Select(o => o.ObjectId));

        public ObjectIdCollection GetAlignmentIds() => Ids<Alignment>();
        public ObjectIdCollection GetSurfaceIds() => Ids<Surface>();
        public ObjectIdCollection GetSiteIds() => Ids<Site>();
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>The civil objects' base: an entity with a name.</summary>
    public abstract class Entity : Autodesk.AutoCAD.DatabaseServices.Curve
    {
        public string Name { get; set; }
    }

    /// <summary>A horizontal alignment made of straight legs through its plan points.</summary>
    public partial class Alignment : Entity
    {
        public double StartingStation { get; set; }

        public ObjectIdCollection GetProfileIds() => new ObjectIdCollection(
            Database.Objects.OfType<Profile>().Where(p => p.AlignmentId == ObjectId).Select(p => p.ObjectId));

        /// <summary>The plan point at a station and offset (right of the direction of travel is positive), and the bearing there, measured from the X axis.</summary>
        public void PointLocation(double station, double offset, double tolerance, ref double easting, ref double northing, ref double bearing)
        {
            var param = GetParameterAtDistance(station - StartingStation);
            var point = GetPointAtParameter(param);
            var direction = GetFirstDerivative(param);
            bearing = Math.Atan2(direction.Y, direction.X);
            if (bearing < 0)
                bearing += 2 * Math.PI;
            easting = point.X + Math.Sin(bearing) * offset;
            northing = point.Y - Math.Cos(bearing) * offset;
        }

        protected internal override void Write(Record record)
        {
            record.Set("start", StartingStation);
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            StartingStation = record.GetDouble("start");
            base.Read(record);
        }
    }

    public abstract class Surface : Entity { }

    /// <summary>A TIN surface: a set of triangles, each given by its three 3D corners.</summary>
    public partial class TinSurface : Surface
    {
        internal List<Point3d[]> Triangles = new List<Point3d[]>();

        /// <summary>The triangle whose plan shape holds the point, or null.</summary>
        internal Point3d[] TriangleAt(double x, double y)
        {
            foreach (var t in Triangles)
            {
                var w = Weights(t, x, y);
                if (w != null && w.All(v => v >= -1e-9))
                    return t;
            }
            return null;
        }

        /// <summary>The barycentric weights of (x, y) in the triangle's plan shape.</summary>
        internal static double[] Weights(Point3d[] t, double x, double y)
        {
            var d = (t[1].Y - t[2].Y) * (t[0].X - t[2].X) + (t[2].X - t[1].X) * (t[0].Y - t[2].Y);
            if (Math.Abs(d) < 1e-12)
                return null;
            var a = ((t[1].Y - t[2].Y) * (x - t[2].X) + (t[2].X - t[1].X) * (y - t[2].Y)) / d;
            var b = ((t[2].Y - t[0].Y) * (x - t[2].X) + (t[0].X - t[2].X) * (y - t[2].Y)) / d;
            return new[] { a, b, 1 - a - b };
        }

        /// <summary>The surface elevation at a plan point; outside the surface it throws, as the host does.</summary>
        public double FindElevationAtXY(double x, double y)
        {
            var t = TriangleAt(x, y) ?? throw new System.ArgumentException("The point is outside the surface.");
            var w = Weights(t, x, y);
            return w[0] * t[0].Z + w[1] * t[1].Z + w[2] * t[2].Z;
        }

        protected internal override void Write(Record record)
        {
            record.Set("triangles", Triangles.SelectMany(t => t));
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            var corners = record.GetPoints("triangles");
            Triangles = Enumerable.Range(0, corners.Count / 3).Select(i => new[] { corners[3 * i], corners[3 * i + 1], corners[3 * i + 2] }).ToList();
            base.Read(record);
        }
    }

    public partial class Site : DBObject
    {
        public string Name { get; set; }

        public static ObjectId Create(ApplicationServices.CivilDocument civilDocument, string name)
        {
            var site = new Site { Name = name };
            return civilDocument.Database.Add(site);
        }
    }

    /// <summary>A feature line: 3D points, in a site.</summary>
    public partial class FeatureLine : Entity
    {
        public ObjectId SiteId { get; internal set; }
        public int PointsCount => Points.Count;

        public Point3dCollection GetPoints(Autodesk.Civil.FeatureLinePointType type) => new Point3dCollection(Points);

        protected internal override void Write(Record record)
        {
            record.Set("site", SiteId);
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            SiteId = record.GetId("site");
            base.Read(record);
        }
    }
}

namespace Autodesk.Civil
{
    public enum FeatureLinePointType { AllPoints = 3 }
}
