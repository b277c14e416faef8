/*
 * Builds barrier geometry in the active drawing's model space in three steps that share state
 * through this object's properties. CreateSweptObject draws a cross-section profile chosen by the
 * barrier type, and CreateSweptObjectPath draws a 3D polyline through the given points.
 * CreateSweptSolids then sweeps the stored profile along the stored path into solids that carry
 * the barrier's layer and extended data. Profile and path must already be in the database when the
 * sweep runs, because SweepAlongPath opens them by ObjectId in its own transaction and returns
 * null on failure. Erase removes whichever helper profile and path entities were created, leaving
 * the solids.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;

namespace Autodesk.Consulting.C3D.Barriers.Data
{
     /// <summary>
     /// Holds the helper entities between calls. Each profile call sets only the property for its
     /// barrier type's profile, and the other properties keep whatever an earlier call left in
     /// them, null if none.
     /// </summary>
     public class SweptObject
    {
        /// <summary>
        /// Profile for WireRope barriers: a circle of radius 0.0085 centred on the origin.
        /// </summary>
        public Circle SweepObjectCircle { get; set; }
        /// <summary>
        /// Closed profile for both RailLeft and ThrieLeft, so a later call for either type replaces
        /// the reference held here.
        /// </summary>
        public Polyline SweepObjectPolyLHS { get; set; }
        /// <summary>
        /// Closed profile for both RailRight and ThrieRight, shared the same way as the left-hand
        /// property.
        /// </summary>
        public Polyline SweepObjectPolyRHS { get; set; }
        /// <summary>
        /// Path set by CreateSweptObjectPath and read by CreateSweptSolids for every barrier type.
        /// </summary>
        public Polyline3d SweepObjectPoly3DPath { get; set; }
        public double FirstPointRotation { get; set; }

        #region Constructors
        public SweptObject() { }
        #endregion

        #region Methods
        /// <summary>
        /// Draws one profile around the origin for the barrier type and stores it in the matching
        /// property. A type matched by no branch draws nothing and changes no property. The entity
        /// is registered with acTrans, so it stays in the drawing only if the caller commits that
        /// transaction.
        /// </summary>
        public void CreateSweptObject(Transaction acTrans, Barrier barrier)
        {
            // The document, database and editor are taken from whichever drawing is active, so
            // acTrans has to belong to that drawing's database for the GetObject calls to work.
            var acDoc = Application.DocumentManager.MdiActiveDocument;
            var acCurDb = acDoc.Database;
            var ed = acDoc.Editor;


            BlockTable acBlkTbl;
            acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

            // Model space is opened for write because the profile entity is appended to it below.
            BlockTableRecord acBlkTblRec;
            acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                            OpenMode.ForWrite) as BlockTableRecord;

            if (barrier.Type == BarrierType.WireRope)
            {
                // The circle is centred on the origin, the same point SweepAlongPath uses as the
                // sweep base point, so the rope solid follows the path itself.
                SweepObjectCircle = new Circle();
                SweepObjectCircle.Center = new Point3d(0.000, 0.000, 0.000);
                SweepObjectCircle.Radius = 0.0085;
                SweepObjectCircle.Layer = barrier.Layer;
                acBlkTblRec.AppendEntity(SweepObjectCircle);
                acTrans.AddNewlyCreatedDBObject(SweepObjectCircle, true);
            }
            else if (barrier.Type == BarrierType.RailLeft)
            {
                // Each AddVertexAt passes bulge 0 and zero start and end widths, so every segment
                // is straight and unwidened. Vertices 0 to 11 rise from y 0.3689 to 0.6911 along
                // one face and vertices 12 to 23 come back down along the other. RailRight uses
                // the same points with x negated.
                SweepObjectPolyLHS = new Polyline();
                SweepObjectPolyLHS.AddVertexAt(0, new Point2d(0.0810, 0.3689), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(1, new Point2d(0.0522, 0.3740), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(2, new Point2d(0.0055, 0.4127), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(3, new Point2d(-0.0050, 0.4350), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(4, new Point2d(0.0076, 0.4589), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(5, new Point2d(0.0760, 0.5060), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(6, new Point2d(0.0760, 0.5540), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(7, new Point2d(0.0076, 0.6011), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(8, new Point2d(-0.0050, 0.6250), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(9, new Point2d(0.0055, 0.6473), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(10, new Point2d(0.0522, 0.6860), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(11, new Point2d(0.0810, 0.6911), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(12, new Point2d(0.0810, 0.6860), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(13, new Point2d(0.0544, 0.6813), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(14, new Point2d(0.0096, 0.6442), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(15, new Point2d(0.0006, 0.6251), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(16, new Point2d(0.0114, 0.6045), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(17, new Point2d(0.0810, 0.5566), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(18, new Point2d(0.0810, 0.5034), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(19, new Point2d(0.0114, 0.4555), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(20, new Point2d(0.0006, 0.4349), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(21, new Point2d(0.0096, 0.4158), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(22, new Point2d(0.0544, 0.3787), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(23, new Point2d(0.0810, 0.3740), 0, 0, 0);
                SweepObjectPolyLHS.Layer = barrier.Layer;


                // Unless FlipProfile is set, the profile is turned half a turn about the current
                // UCS Z axis through the origin. With the world Z as that axis, vertex 0 at
                // (0.0810, 0.3689) moves to (-0.0810, -0.3689), so both coordinates change sign
                // and the outline lands on the other side of the origin.
                if (!barrier.FlipProfile)
                {
                    Matrix3d matrix = ed.CurrentUserCoordinateSystem;
                    CoordinateSystem3d cs = matrix.CoordinateSystem3d;
                    SweepObjectPolyLHS.TransformBy(Matrix3d.Rotation(Math.PI, cs.Zaxis, new Point3d(0, 0, 0)));
                }

                // Closing adds the last segment from vertex 23 at (0.0810, 0.3740) back to vertex
                // 0 at (0.0810, 0.3689), so the outline is a closed loop for the sweep.
                SweepObjectPolyLHS.Closed = true;
                acBlkTblRec.AppendEntity(SweepObjectPolyLHS);
                acTrans.AddNewlyCreatedDBObject(SweepObjectPolyLHS, true);
            }
            else if (barrier.Type == BarrierType.RailRight)
            {
                // The same 24-point outline as the RailLeft profile, mirrored across the y axis:
                // every x is negated and every y is unchanged.
                SweepObjectPolyRHS = new Polyline();
                SweepObjectPolyRHS.AddVertexAt(0, new Point2d(-0.0810, 0.3689), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(1, new Point2d(-0.0522, 0.3740), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(2, new Point2d(-0.0055, 0.4127), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(3, new Point2d(0.0050, 0.4350), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(4, new Point2d(-0.0076, 0.4589), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(5, new Point2d(-0.0760, 0.5060), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(6, new Point2d(-0.0760, 0.5540), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(7, new Point2d(-0.0076, 0.6011), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(8, new Point2d(0.0050, 0.6250), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(9, new Point2d(-0.0055, 0.6473), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(10, new Point2d(-0.0522, 0.6860), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(11, new Point2d(-0.0810, 0.6911), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(12, new Point2d(-0.0810, 0.6860), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(13, new Point2d(-0.0544, 0.6813), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(14, new Point2d(-0.0096, 0.6442), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(15, new Point2d(-0.0006, 0.6251), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(16, new Point2d(-0.0114, 0.6045), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(17, new Point2d(-0.0810, 0.5566), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(18, new Point2d(-0.0810, 0.5034), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(19, new Point2d(-0.0114, 0.4555), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(20, new Point2d(-0.0006, 0.4349), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(21, new Point2d(-0.0096, 0.4158), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(22, new Point2d(-0.0544, 0.3787), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(23, new Point2d(-0.0810, 0.3740), 0, 0, 0);
                SweepObjectPolyRHS.Layer = barrier.Layer;

                // The same half-turn as for the left profile. With the world Z axis, vertex 0 at
                // (-0.0810, 0.3689) becomes (0.0810, -0.3689).
                if (!barrier.FlipProfile)
                {
                    Matrix3d matrix = ed.CurrentUserCoordinateSystem;
                    CoordinateSystem3d cs = matrix.CoordinateSystem3d;
                    SweepObjectPolyRHS.TransformBy(Matrix3d.Rotation(Math.PI, cs.Zaxis, new Point3d(0, 0, 0)));
                }

                SweepObjectPolyRHS.Closed = true;
                acBlkTblRec.AppendEntity(SweepObjectPolyRHS);
                acTrans.AddNewlyCreatedDBObject(SweepObjectPolyRHS, true);
            }
            else if (barrier.Type == BarrierType.ThrieLeft)
            {
                // Thrie outline of 34 vertices. Vertices 0 to 16 rise from y 0.2990 to 0.8010 with
                // the outer edge at x 0.0810, and vertices 17 to 33 return with the outer edge out
                // to x 0.0818 and 0.0860, which gives the section its thickness.
                SweepObjectPolyLHS = new Polyline();
                SweepObjectPolyLHS.AddVertexAt(0, new Point2d(0.0810, 0.2990), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(1, new Point2d(0.0544, 0.3037), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(2, new Point2d(0.0087, 0.3415), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(3, new Point2d(-0, 0.36), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(4, new Point2d(0.0104, 0.3798), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(5, new Point2d(0.0810, 0.4284), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(6, new Point2d(0.0810, 0.4816), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(7, new Point2d(0.0104, 0.5302), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(8, new Point2d(-0.0050, 0.5449), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(9, new Point2d(0.0076, 0.5688), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(10, new Point2d(0.0810, 0.6184), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(11, new Point2d(0.0810, 0.6716), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(12, new Point2d(0.0104, 0.7202), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(13, new Point2d(-0.0000, 0.7400), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(14, new Point2d(0.0087, 0.7585), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(15, new Point2d(0.0544, 0.7963), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(16, new Point2d(0.0810, 0.8010), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(17, new Point2d(0.0818, 0.7961), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(18, new Point2d(0.0566, 0.7916), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(19, new Point2d(0.0127, 0.7554), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(20, new Point2d(0.0056, 0.7401), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(21, new Point2d(0.0142, 0.7237), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(22, new Point2d(0.0860, 0.6742), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(23, new Point2d(0.0860, 0.6157), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(24, new Point2d(0.0114, 0.5654), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(25, new Point2d(0.0012, 0.5459), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(26, new Point2d(0.0135, 0.5341), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(27, new Point2d(0.0860, 0.4842), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(28, new Point2d(0.0860, 0.4258), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(29, new Point2d(0.0142, 0.3763), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(30, new Point2d(0.0056, 0.3599), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(31, new Point2d(0.0127, 0.3446), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(32, new Point2d(0.0566, 0.3084), 0, 0, 0);
                SweepObjectPolyLHS.AddVertexAt(33, new Point2d(0.0818, 0.3039), 0, 0, 0);
                SweepObjectPolyLHS.Layer = barrier.Layer;

                // Same half-turn about the UCS Z axis as for the rail profiles, applied only when
                // FlipProfile is false.
                if (!barrier.FlipProfile)
                {
                    Matrix3d matrix = ed.CurrentUserCoordinateSystem;
                    CoordinateSystem3d cs = matrix.CoordinateSystem3d;
                    SweepObjectPolyLHS.TransformBy(Matrix3d.Rotation(Math.PI, cs.Zaxis, new Point3d(0, 0, 0)));
                }

                SweepObjectPolyLHS.Closed = true;
                acBlkTblRec.AppendEntity(SweepObjectPolyLHS);
                acTrans.AddNewlyCreatedDBObject(SweepObjectPolyLHS, true);
            }
            else if (barrier.Type == BarrierType.ThrieRight)
            {
                // Mirror of the ThrieLeft outline across the y axis, with the 34 points in the
                // same order and every x negated.
                SweepObjectPolyRHS = new Polyline();
                SweepObjectPolyRHS.AddVertexAt(0, new Point2d(-0.0810, 0.2990), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(1, new Point2d(-0.0544, 0.3037), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(2, new Point2d(-0.0087, 0.3415), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(3, new Point2d(0, 0.3600), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(4, new Point2d(-0.0104, 0.3798), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(5, new Point2d(-0.0810, 0.4284), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(6, new Point2d(-0.0810, 0.4816), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(7, new Point2d(-0.0104, 0.5302), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(8, new Point2d(0.0050, 0.5449), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(9, new Point2d(-0.0076, 0.5688), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(10, new Point2d(-0.0810, 0.6184), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(11, new Point2d(-0.0810, 0.6716), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(12, new Point2d(-0.0104, 0.7202), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(13, new Point2d(0.0000, 0.7400), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(14, new Point2d(-0.0087, 0.7585), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(15, new Point2d(-0.0544, 0.7963), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(16, new Point2d(-0.0810, 0.8010), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(17, new Point2d(-0.0818, 0.7961), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(18, new Point2d(-0.0566, 0.7916), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(19, new Point2d(-0.0127, 0.7554), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(20, new Point2d(-0.0056, 0.7401), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(21, new Point2d(-0.0142, 0.7237), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(22, new Point2d(-0.0860, 0.6742), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(23, new Point2d(-0.0860, 0.6157), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(24, new Point2d(-0.0114, 0.5654), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(25, new Point2d(-0.0012, 0.5459), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(26, new Point2d(-0.0135, 0.5341), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(27, new Point2d(-0.0860, 0.4842), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(28, new Point2d(-0.0860, 0.4258), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(29, new Point2d(-0.0142, 0.3763), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(30, new Point2d(-0.0056, 0.3599), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(31, new Point2d(-0.0127, 0.3446), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(32, new Point2d(-0.0566, 0.3084), 0, 0, 0);
                SweepObjectPolyRHS.AddVertexAt(33, new Point2d(-0.0818, 0.3039), 0, 0, 0);
                SweepObjectPolyRHS.Layer = barrier.Layer;


                if (!barrier.FlipProfile)
                {
                    Matrix3d matrix = ed.CurrentUserCoordinateSystem;
                    CoordinateSystem3d cs = matrix.CoordinateSystem3d;
                    SweepObjectPolyRHS.TransformBy(Matrix3d.Rotation(Math.PI, cs.Zaxis, new Point3d(0, 0, 0)));
                }


                SweepObjectPolyRHS.Closed = true;
                acBlkTblRec.AppendEntity(SweepObjectPolyRHS);
                acTrans.AddNewlyCreatedDBObject(SweepObjectPolyRHS, true);
            }
        }

        /// <summary>
        /// Builds a 3D polyline through the points in the order given and stores it as the sweep
        /// path. An empty collection leaves a polyline with no vertices, which the later sweep then
        /// has to handle.
        /// </summary>
        public void CreateSweptObjectPath(Transaction acTrans, Point3dCollection ptCollection)
        {
            var acDoc = Application.DocumentManager.MdiActiveDocument;
            var acCurDb = acDoc.Database;
            var ed = acDoc.Editor;

            var acPoly3d = new Polyline3d();

            BlockTable acBlkTbl;
            acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

            BlockTableRecord acBlkTblRec;
            acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                            OpenMode.ForWrite) as BlockTableRecord;

            // The polyline is made database-resident before any vertex is appended. A vertex only
            // becomes resident through a resident polyline, and AddNewlyCreatedDBObject below
            // needs that.
            acBlkTblRec.AppendEntity(acPoly3d);
            acTrans.AddNewlyCreatedDBObject(acPoly3d, true);

            //Create a collection of points
            var ptFCollection = new Point3dCollection();

            // The points are copied into a new collection, and the vertices below are built from
            // this copy in the same order.
            foreach (Point3d point in ptCollection)
            {
                ptFCollection.Add(point);
            }

            foreach (var item in ptFCollection)
            {
                // Each vertex is appended to the polyline and then registered with the
                // transaction. The using block only disposes the managed wrapper once that is
                // done.
                using (var acPolVer3d = new PolylineVertex3d((Point3d)item))
                {
                    acPoly3d.AppendVertex(acPolVer3d);
                    acTrans.AddNewlyCreatedDBObject(acPolVer3d, true);
                }
            }

            // CreateSweptSolids reads the path's ObjectId through this reference, and Erase
            // removes the path through it.
            SweepObjectPoly3DPath = acPoly3d;
        }

        /// <summary>
        /// Sweeps the profile made by CreateSweptObject along the path made by
        /// CreateSweptObjectPath. Both must exist for the same barrier type, or the ObjectId access
        /// throws. When SweepAlongPath fails it has already said why and returns null, and no
        /// solid is made.
        /// </summary>
        public void CreateSweptSolids(Transaction acTrans, Barrier barrier)
        {
            var acDoc = Application.DocumentManager.MdiActiveDocument;
            var acCurDb = acDoc.Database;
            var ed = acDoc.Editor;

            BlockTable acBlkTbl;
            acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

            BlockTableRecord acBlkTblRec;
            acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                            OpenMode.ForWrite) as BlockTableRecord;


            // One solid is swept at the path's own height and then cloned four times. Each clone
            // is a new entity outside the database until it is appended below.
            if (barrier.Type == BarrierType.WireRope)
            {
                Solid3d sweepObject = SweepAlongPath(SweepObjectCircle.ObjectId, SweepObjectPoly3DPath.ObjectId);
                // On null nothing is cloned, and the circle and path stay in the drawing.
                if (sweepObject == null)
                    return;

                // Offsets are vectors from the origin, so (0, 0, .48) moves a copy 0.48 up in Z.
                // The four copies sit 0.48, 0.56, 0.64 and 0.72 above the swept solid, 0.08 apart.
                Point3d center = new Point3d(0.00, 0.00, 0.00);

                Entity secondV1 = sweepObject.Clone() as Entity;
                Vector3d vecT = center.GetVectorTo(new Point3d(0, 0, .48));
                secondV1.TransformBy(Matrix3d.Displacement(vecT));

                Entity secondV2 = sweepObject.Clone() as Entity;
                vecT = center.GetVectorTo(new Point3d(0, 0, .56));
                secondV2.TransformBy(Matrix3d.Displacement(vecT));

                Entity secondV3 = sweepObject.Clone() as Entity;
                vecT = center.GetVectorTo(new Point3d(0, 0, .64));
                secondV3.TransformBy(Matrix3d.Displacement(vecT));

                Entity secondV4 = sweepObject.Clone() as Entity;
                vecT = center.GetVectorTo(new Point3d(0, 0, .72));
                secondV4.TransformBy(Matrix3d.Displacement(vecT));

                // The copies are appended to model space and registered with the caller's
                // transaction, so they persist only if that transaction is committed.
                acBlkTblRec.AppendEntity(secondV1);
                acTrans.AddNewlyCreatedDBObject(secondV1, true);
                acBlkTblRec.AppendEntity(secondV2);
                acTrans.AddNewlyCreatedDBObject(secondV2, true);
                acBlkTblRec.AppendEntity(secondV3);
                acTrans.AddNewlyCreatedDBObject(secondV3, true);
                acBlkTblRec.AppendEntity(secondV4);
                acTrans.AddNewlyCreatedDBObject(secondV4, true);

                // Layer and extended data are set on the copies only, because the base solid is
                // erased below.
                secondV1.Layer = barrier.Layer;
                secondV2.Layer = barrier.Layer;
                secondV3.Layer = barrier.Layer;
                secondV4.Layer = barrier.Layer;

                XData.AddXDataToObject(secondV1, XData.XDataAppName, XData.XDataValue);
                XData.AddXDataToObject(secondV2, XData.XDataAppName, XData.XDataValue);
                XData.AddXDataToObject(secondV3, XData.XDataAppName, XData.XDataValue);
                XData.AddXDataToObject(secondV4, XData.XDataAppName, XData.XDataValue);

                // The original solid at the path height is erased, leaving only the four raised
                // copies from this branch.
                sweepObject.Erase();
            }
            else if (barrier.Type == BarrierType.RailLeft)
            {
                // Rail and thrie types each yield one solid. The left types read
                // SweepObjectPolyLHS and the right types read SweepObjectPolyRHS, so the profile
                // must have been made for the same side of barrier.
                Solid3d sweepObject = SweepAlongPath(SweepObjectPolyLHS.ObjectId, SweepObjectPoly3DPath.ObjectId);
                if (sweepObject == null)
                    return;
                XData.AddXDataToObject(sweepObject, XData.XDataAppName, XData.XDataValue);
                sweepObject.Layer = barrier.Layer;
            }
            else if (barrier.Type == BarrierType.RailRight)
            {
                Solid3d sweepObject = SweepAlongPath(SweepObjectPolyRHS.ObjectId, SweepObjectPoly3DPath.ObjectId);
                if (sweepObject == null)
                    return;
                XData.AddXDataToObject(sweepObject, XData.XDataAppName, XData.XDataValue);
                sweepObject.Layer = barrier.Layer;
            }
            else if (barrier.Type == BarrierType.ThrieLeft)
            {
                // ThrieLeft reads the same property as RailLeft. After CreateSweptObject runs for
                // a ThrieLeft barrier, that property holds the 34-vertex thrie outline.
                Solid3d sweepObject = SweepAlongPath(SweepObjectPolyLHS.ObjectId, SweepObjectPoly3DPath.ObjectId);
                if (sweepObject == null)
                    return;
                XData.AddXDataToObject(sweepObject, XData.XDataAppName, XData.XDataValue);
                sweepObject.Layer = barrier.Layer;
            }
            else if (barrier.Type == BarrierType.ThrieRight)
            {
                Solid3d sweepObject = SweepAlongPath(SweepObjectPolyRHS.ObjectId, SweepObjectPoly3DPath.ObjectId);
                if (sweepObject == null)
                    return;
                XData.AddXDataToObject(sweepObject, XData.XDataAppName, XData.XDataValue);
                sweepObject.Layer = barrier.Layer;
            }
        }

        /// <summary>
        /// EraseBarrierSweepComponents
        /// </summary>
        internal void Erase()
        {
            // Each helper is erased only if its property is set, and a property that was never set
            // stays null and is skipped. Solids made by CreateSweptSolids are not referenced here
            // and remain in the drawing.
            if (SweepObjectCircle != null)
                SweepObjectCircle.Erase();

            if (SweepObjectPolyLHS != null)
                SweepObjectPolyLHS.Erase();

            if (SweepObjectPolyRHS != null)
                SweepObjectPolyRHS.Erase();

            if (SweepObjectPoly3DPath != null)
                SweepObjectPoly3DPath.Erase();
        }

        /// <summary>
        /// Sweeps the shape entity along the path curve into a new solid in model space and returns
        /// it, or returns null after writing a message to the command line. The transaction comes
        /// from the database's transaction manager, so while the caller's transaction is open it is
        /// nested in it and can open a profile and path that the caller added but has not
        /// committed.
        /// </summary>
        public Solid3d SweepAlongPath(ObjectId objShape, ObjectId objPath)
        {
            // Get reference to the document, database and editor objects
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                try
                {
                    // Collect our solid and our path
                    Entity ent_border = acTrans.GetObject(objShape, OpenMode.ForRead) as Entity;
                    // The as casts turn a wrong object type into null instead of an exception, and
                    // the check below reports that case.
                    Curve curve_path = acTrans.GetObject(objPath, OpenMode.ForRead) as Curve;

                    // Make sure our curve and profile are valid
                    if (ent_border == null || curve_path == null)
                    {
                        // Let the user know why we failed and get outta here
                        ed.WriteMessage("\nProblem opening the selected entities.");
                        // Returning from inside the using block disposes the transaction without
                        // Commit, so nothing from this call is kept.
                        return null;
                    }

                    // Create our options object
                    Autodesk.AutoCAD.DatabaseServices.SweepOptionsBuilder OptionsBuilder = new Autodesk.AutoCAD.DatabaseServices.SweepOptionsBuilder();

                    // Aligning the sweep entity to the path turns the profile to face along the
                    // path at its start. The base point at the origin is the profile point that
                    // follows the path, so an outline drawn away from the origin, such as the rail
                    // at y 0.3689 to 0.6911, runs that far off the path.
                    OptionsBuilder.Align = Autodesk.AutoCAD.DatabaseServices.SweepOptionsAlignOption.AlignSweepEntityToPath;

                    OptionsBuilder.BasePoint = new Point3d(0.0, 0.0, 0.0);

                    // Create our solid object
                    Solid3d sol_swept = new Solid3d();

                    // Figure out our sweeping method
                    try
                    {
                        // If the sweep throws, the solid is released and the exception is rethrown
                        // to the outer catch, which prints its message and returns null.
                        sol_swept.CreateSweptSolid(ent_border, curve_path, OptionsBuilder.ToSweepOptions());
                    }
                    catch
                    {
                        // The solid never reached the database, so it is released here.
                        sol_swept.Dispose();
                        throw;
                    }

                    // Open the BlockTable
                    BlockTable acBlkTbl;
                    // Model space is opened in this transaction because the solid has to be
                    // appended here for the commit below to keep it.
                    acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                    OpenMode.ForRead) as BlockTable;

                    // Open the Block table record Model space for write
                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                    OpenMode.ForWrite) as BlockTableRecord;

                    // Save the new solid to the model space and the transaction
                    acBlkTblRec.AppendEntity(sol_swept);
                    acTrans.AddNewlyCreatedDBObject(sol_swept, true);

                    // Save the changes
                    acTrans.Commit();

                    // The returned Solid3d is the object created in this transaction. The caller
                    // goes on to set its layer and extended data, or to clone and erase it.
                    return sol_swept;
                }
                catch (System.Exception ex)
                {
                    // Let the user know we failed and why
                    ed.WriteMessage("Error. " + ex.Message);
                }
            }
            // Reached only through the outer catch. The transaction has been disposed without
            // Commit, so any changes it made, including an appended solid, are rolled back.
            return null;
        }

        #endregion Methods
    }
}
