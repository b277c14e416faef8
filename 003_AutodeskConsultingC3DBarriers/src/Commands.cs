using System;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.Runtime;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Consulting.C3D.Barriers.Data;
using Autodesk.AutoCAD.Colors;
using Color = Autodesk.AutoCAD.Colors.Color;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace Autodesk.Consulting.C3D.Barriers
{
    /// <summary>
    /// Registered as the extension application, so AutoCAD calls Initialize on load and Terminate
    /// on unload.
    /// </summary>
    public class Commands : IExtensionApplication

    {
        public static Barriers barrierWindow;


        #region IExtensionApplication Members
        // This is where you initialize the class
        public void Initialize()
        {
        }

        // This is where you tear down or deinitialize
        public void Terminate()
        {
        }

        #endregion

        #region CommandMethod

        /// <summary>
        /// Command Method for the Barrier Dialog
        /// </summary>
        [CommandMethod("Barriers")]
        public void FeatureLineBarriers()
        {
            // The window is kept in a static field so other code can reach the open dialog while
            // ShowDialog blocks this command.
            barrierWindow = new Barriers();
            barrierWindow.ShowDialog();
        }

        /// <summary>
        /// Creates the barrier line
        /// </summary>
        /// <param name="fl"></param>
        /// <param name="height"></param>
        private static void CreateBarrierLine(FeatureLine fl, Point3dCollection ptColl, double height)
        {
            // The loop runs over the feature line's own point count, so ptColl must hold at least
            // that many points in the same order or the indexer throws.
            for (var i = 0; i < fl.PointsCount; i++)
            {
                var point = ptColl[i];

                // Raises each point by height above its original elevation; with a ground Z of
                // 102.4 and height 0.8 the point is set to 103.2.
                var z = point.Z + height;

                fl.SetPointElevation(i, z);
            }
        }

        /// <summary>
        /// Adds an Autocad Block to a Modelspace layout, based off the position within the model, not screen
        /// </summary>
        /// <param name="blockName">name of the block</param>
        /// <param name="pt">place to insert the block based off the model coordinates</param>
        /// <param name="angleToRotate">relative to WCS the angle of rotation</param>
        /// <param name="sLayerName">name of the layer</param>
        /// <returns></returns>
        public BlockReference? AddBlockReference(string blockName, Point3d pt, double angleToRotate,
            string sLayerName)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var acTrans = db.TransactionManager.StartTransaction())
            {
                // The block name must already exist in the block table; the indexer throws for an
                // unknown name before anything is added.
                var bt = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                var btrToInsert = bt[blockName].GetObject(OpenMode.ForRead) as BlockTableRecord;
                var btrDestination =
                    bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;

                var br = new BlockReference(pt, btrToInsert.ObjectId);
                btrDestination.AppendEntity(br);
                acTrans.AddNewlyCreatedDBObject(br, true);
                // Rotation is set after the reference joins the transaction, and it is in radians
                // about the insertion point in the WCS plane.
                br.Rotation = angleToRotate;
                br.Layer = sLayerName;

                acTrans.Commit();
                // The transaction is committed and disposed before the caller gets the reference,
                // so callers that modify it work on an object outside this transaction.
                return br;
            }
        }

        /// <summary>
        /// Rotate a 3dBox around a point
        /// </summary>
        [CommandMethod("Rotate_3DBox")]
        public static void Rotate_3DBox()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;

            using (var ts = db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)ts.GetObject(db.BlockTableId, OpenMode.ForRead);
                var btr = (BlockTableRecord)ts.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                var solid1 = new Solid3d(); //construct empty solid
                solid1.SetDatabaseDefaults();
                solid1.CreateBox(5, 7, 10); //create the solid
                // Moves the box by the vector from (5,5,0) to the origin, that is by (-5,-5,0).
                solid1.TransformBy(
                    Matrix3d.Displacement(new Point3d(5, 5, 0).GetVectorTo(Point3d.Origin))); //move solid to WCS

                var currentUCS = doc.Editor.CurrentUserCoordinateSystem;
                var csDimToUcs = currentUCS.CoordinateSystem3d;
                // The rotation axis runs from (-3,4,0) to (-3,-4,0), so it points along negative Y
                // through x = -3.
                var upVec = new Point3d(-3, 4, 0).GetVectorTo(new Point3d(-3, -4, 0));
                // 0.5236 radians is about 30 degrees.
                solid1.TransformBy(Matrix3d.Rotation(0.5236, //rotate solid
                    upVec,
                    new Point3d(-3, 4, 0)));
                btr.AppendEntity(solid1);

                ts.AddNewlyCreatedDBObject(solid1, true);
                ts.Commit();
            }
        }

        /// <summary>
        /// Extrudes a profile along a path
        /// </summary>
        /// <param name="objShape">profile to extrude</param>
        /// <param name="objPath">path to follow</param>
        /// <returns></returns>
        public Solid3d? SweepAlongPath(ObjectId objShape, ObjectId objPath)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;

            using (var ts = db.TransactionManager.StartTransaction())
            {
                try
                {
                    var ent1 = ts.GetObject(objShape, OpenMode.ForRead) as Entity;
                    var curv = ts.GetObject(objPath, OpenMode.ForRead) as Curve;
                    // Either id may open as an object of another type; the as casts then give null
                    // and the sweep is abandoned with no change committed.
                    if (ent1 == null || curv == null)
                    {
                        ed.WriteMessage("\nProblem opening the selected entities.");
                        return null;
                    }

                    var so = new SweepOptionsBuilder();
                    so.Align = SweepOptionsAlignOption
                        .AlignSweepEntityToPath; //specifies whether and how to align entity swept along the path
                    // The profile is swept from its own origin, so profile geometry must be drawn
                    // relative to (0,0,0) to sit on the path.
                    so.BasePoint =
                        new Point3d(0.0, 0.0, 0.0); //is the base point of the entity to be swept along the path 
                    var s = new Solid3d();
                    try
                    {
                        s.CreateSweptSolid(ent1, curv, so.ToSweepOptions());
                    }
                    catch
                    {
                        // The solid never reached the database, so it is released here.
                        s.Dispose();
                        throw;
                    }

                    var bt = (BlockTable)ts.GetObject(db.BlockTableId, OpenMode.ForRead);
                    var btr = (BlockTableRecord)ts.GetObject(bt[BlockTableRecord.ModelSpace],
                        OpenMode.ForWrite);
                    btr.AppendEntity(s);
                    ts.AddNewlyCreatedDBObject(s, true);
                    ts.Commit();
                    return s;
                }
                catch (System.Exception ex)
                {
                    // On failure the transaction is disposed without commit, so the swept solid is
                    // never added and null is returned.
                    ed.WriteMessage("Error. " + ex.Message);
                }
            }

            return null;
        }


        #endregion
    }
}
