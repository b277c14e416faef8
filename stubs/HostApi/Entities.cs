// Stand-in for the host's block references, 3D solids and sweep options.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using StandIn;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An insert of a block definition: a position, the normal of its plane and a rotation in that plane.</summary>
    public class BlockReference : Entity
    {
        internal BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; BlockTableRecord = blockTableRecord; }
        internal Point3d Position;
        internal Vector3d Normal = Vector3d.ZAxis;
        internal ObjectId BlockTableRecord;
        public double Rotation { get; set; }
        internal string Name => ((BlockTableRecord)BlockTableRecord.GetObject(OpenMode.ForRead)).Name;

        /// <summary>The plane's own X axis: the usual rule for a plane given by its normal.</summary>
        private static Vector3d PlaneX(Vector3d n) => n.GetPerpendicularVector();

        /// <summary>The insert's X direction: the plane's X axis turned by Rotation.</summary>
        internal Vector3d Direction => PlaneX(Normal).TransformBy(Matrix3d.Rotation(Rotation, Normal, Point3d.Origin));

        public override void TransformBy(Matrix3d transform)
        {
            var x = Direction.TransformBy(transform);
            Position = Position.TransformBy(transform);
            Normal = Normal.TransformBy(transform).GetNormal();
            Rotation = PlaneX(Normal).GetAngleTo(x, Normal) % (2 * Math.PI);
        }

        protected internal override void Write(Record record)
        {
            record.Set("block", BlockTableRecord);
            record.Set("position", Position);
            record.Set("rotation", Rotation);
            if (Normal.GetAngleTo(Vector3d.ZAxis) > 1e-12)
                record.Set("normal", (Point3d.Origin + Normal));
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            BlockTableRecord = record.GetId("block");
            Position = record.GetPoint("position");
            Rotation = record.GetDouble("rotation");
            Normal = record.Get("normal") == null ? Vector3d.ZAxis : Point3d.Origin.GetVectorTo(record.GetPoint("normal"));
            base.Read(record);
        }
    }

    /// <summary>
    /// A solid kept as what made it: a closed section, in its own plane about the base point,
    /// swept along a path. A box is its base rectangle swept up its height. Moving or turning the
    /// solid moves the path; the section rides on it.
    /// </summary>
    public class Solid3d : Entity
    {
        internal List<Point3d> Profile = new List<Point3d>();
        internal List<Point3d> SweepPath = new List<Point3d>();

        /// <summary>A box of the given sizes along X, Y and Z, centred on the origin.</summary>
        public void CreateBox(double xLen, double yLen, double zLen)
        {
            Profile = new List<Point3d> { new Point3d(-xLen / 2, -yLen / 2, 0), new Point3d(xLen / 2, -yLen / 2, 0), new Point3d(xLen / 2, yLen / 2, 0), new Point3d(-xLen / 2, yLen / 2, 0) };
            SweepPath = new List<Point3d> { new Point3d(0, 0, -zLen / 2), new Point3d(0, 0, zLen / 2) };
        }

        /// <summary>Sweeps a closed curve along a path that has length; anything else cannot make a solid.</summary>
        public void CreateSweptSolid(Entity sweepEntity, Curve pathEntity, SweepOptions sweepOptions)
        {
            if (!(sweepEntity is Curve section && (section is Circle || section.Closed)))
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "The sweep profile is not a closed curve.");
            if (pathEntity.Length == 0)
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "The sweep path has no length.");
            var toBase = sweepOptions.BasePoint.GetVectorTo(Point3d.Origin);
            Profile = section.Path.Select(p => p + toBase).ToList();
            SweepPath = pathEntity.Path.ToList();
        }

        public override void TransformBy(Matrix3d transform) => SweepPath = SweepPath.Select(p => p.TransformBy(transform)).ToList();

        protected internal override void Write(Record record)
        {
            record.Set("profile", Profile);
            record.Set("path", SweepPath);
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            Profile = record.GetPoints("profile");
            SweepPath = record.GetPoints("path");
            base.Read(record);
        }
    }

    public enum SweepOptionsAlignOption { AlignSweepEntityToPath = 1 }

    public class SweepOptions
    {
        internal SweepOptions(Point3d basePoint) { BasePoint = basePoint; }
        internal Point3d BasePoint { get; }
    }

    public class SweepOptionsBuilder
    {
        public SweepOptionsAlignOption Align { get; set; }
        public Point3d BasePoint { get; set; }
        public SweepOptions ToSweepOptions() => new SweepOptions(BasePoint);
    }
}
