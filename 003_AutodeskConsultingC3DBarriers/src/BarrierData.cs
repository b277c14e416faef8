using System;
using System.Collections.ObjectModel;
using System.Windows.Documents;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Consulting.C3D.Barriers.Data;
using App = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Surface = Autodesk.Civil.DatabaseServices.Surface;

namespace Autodesk.Consulting.C3D.Barriers
{
    public class BarrierData
    {
        /// <summary>
        /// Gets the Barrier Data from the alignment XData
        /// </summary>
        /// <param name="alignment"></param>
        /// <returns></returns>
        public static Barrier GetBarrierData(Alignment alignment)
        {
            var barrier = new Barrier();
            
            if (alignment.GetXDataForApplication(XData.XDataAppName) != null)
            {
                // Every key is read back as text, so each value must parse as its target type; a
                // missing or malformed Type or PostSpacing makes Enum.Parse or Convert throw out
                // of this method.
                barrier.Alignment =  XData.ExtractXDataFromDbObject("Align:", alignment);
                barrier.IsBarrier = Convert.ToBoolean(XData.ExtractXDataFromDbObject("IsBarrier:", alignment));
                barrier.Type =
                    (BarrierType)Enum.Parse(typeof(BarrierType),
                        XData.ExtractXDataFromDbObject("Type:", alignment));
                barrier.Post = XData.ExtractXDataFromDbObject("Post:", alignment);
                barrier.PostSpacing =
                    Convert.ToDouble(XData.ExtractXDataFromDbObject("PostSpacing:", alignment));
                barrier.TerminalLead = XData.ExtractXDataFromDbObject("TerminalLead:", alignment);
                barrier.TerminalTrail = XData.ExtractXDataFromDbObject("TerminalTrail:", alignment);
                barrier.Layer = XData.ExtractXDataFromDbObject("Layer:", alignment);
            }else //If no alignment XData has been set, create defaults.
            {
                barrier.Alignment = alignment.Name;
                barrier.IsBarrier = false;
                barrier.Type = BarrierType.WireRope;
                barrier.Post = "";
                barrier.PostSpacing = 2.5;
                barrier.TerminalLead = "";
                barrier.TerminalTrail = "";
                barrier.Layer = "0";
            }

            // The stored alignment name may be out of date if the alignment was renamed; the live
            // name wins so later matching by name still finds this barrier.
            if (barrier.Alignment !=  alignment.Name)
            {
                barrier.Alignment = alignment.Name;
            }

            return barrier; //Will return a default barrier object if the XDATA has not been set.
        }

        /// <summary>
        /// Process the barriers and set the xdata for each alignment
        /// </summary>
        internal static void ProcessBarriers(ObservableCollection<Barrier> barrierCollection)
        {
            var db = App.DocumentManager.MdiActiveDocument.Database;
            var civilDoc = CivilApplication.ActiveDocument;
            var doc = App.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;

            // Objects tagged by earlier runs are removed first so rerunning the process rebuilds
            // barriers instead of stacking duplicates.
            XData.EraseObjectsWithXData(XData.XDataAppName, XData.XDataValue);

            try
            {
                // The document lock is needed because this runs from a modal WPF dialog rather
                // than directly inside a command.
                using (var myLock = doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
                {
                    using (var ts = db.TransactionManager.StartTransaction())
                    {
                        var dataReader = new DataReader();
                        var validations = new Validations();
                        var alignmentList = dataReader.Extract(doc.Database, validations);
                        foreach (var alignment in alignmentList._alignmentList)
                        {
                            // XData is written before the geometry is built, so the settings are
                            // kept even when barrier creation later fails and logs an error.
                            SetAlignmentXData(alignment, barrierCollection);
                            CreateBarrier(alignment, barrierCollection);
                        }

                        ts.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                doc.Editor.WriteMessage($"Barrier Process failed: {ex.Message}\n");
            }
        }


        private static void SetAlignmentXData(Alignment alignment, ObservableCollection<Barrier> barrierCollection)
        {
            foreach (var barrier in barrierCollection)
            {
                // Matching is by name, so two barriers with the same alignment name both write
                // their data to this alignment.
                if (barrier.Alignment == alignment.Name)
                {
                    barrier.UpdateEntityXData(alignment);
                }
            }
        }


        /// <summary>
        /// Create the barrier based off of the alignment
        /// </summary>
        /// <param name="alignment"></param>
        /// <param name="barrierCollection"></param>
        private static void CreateBarrier(Alignment alignment, ObservableCollection<Barrier> barrierCollection)
        {
            //Find the matching Barrier from the Collection based off the currently selected Alignment
            var civilDoc = CivilApplication.ActiveDocument;
            var doc = App.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = App.DocumentManager.MdiActiveDocument.Editor;

            //Set Default if an active site has not been created
            var idCollection = new ObjectIdCollection();
            idCollection = civilDoc.GetSiteIds();
            // A feature line must belong to a site, so one is created when the drawing has none;
            // later code always uses the first site id.
            if (idCollection.Count < 1)
            {
                //Create a site for a featureline to live, if a site does not already exist
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    Site.Create(civilDoc, "Site");

                    tr.Commit();
                }
            }

            idCollection.Clear();
            idCollection = civilDoc.GetSiteIds();

            //Currently this assumes that there will only be one site per drawing, which should always be the case.
            //Now create the barrier
            try
            {
                using (var myLock = doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
                {
                    using (var ts = db.TransactionManager.StartTransaction())
                    {
                        // A fresh Barrier stays in use when no entry matches the name, and its
                        // IsBarrier value then decides whether anything is built.
                        var barrier = new Barrier();
                        //Grab the barrier with the same alignment Id properties
                        foreach (var barr in barrierCollection)
                        {
                            if (barr.Alignment == alignment.Name)
                            {
                                barrier = barr;
                                break;
                            }
                        }

                        if (barrier.IsBarrier == false)
                        {
                            //If the radiobutton of false is chosen for Barrier, return
                            return;
                        }

                        //Get PolyLine of Alignment
                        var polyline = alignment.GetPolyline();

                        var surfaceIdCollection = civilDoc.GetSurfaceIds();
                        var surface = surfaceIdCollection[0].GetObject(OpenMode.ForRead) as Surface;

                        //Check if any surfaces have a 'barr' in the name
                        foreach (ObjectId surfaceId in surfaceIdCollection)
                        {
                            var surface1 = ts.GetObject(surfaceId, OpenMode.ForRead) as Surface;
                            // A TIN surface whose name contains BARR in any case is preferred for
                            // draping; otherwise the first surface in the list is used.
                            if (surface1.Name.ToUpper().Contains("BARR") &&
                                surface1.GetType().ToString() == "Autodesk.Civil.DatabaseServices.TinSurface")
                            {
                                surface = surface1;
                                break;
                            }
                        }

                        var xPos = 0.00;
                        var yPos = 0.00;
                        var bearingRad = 0.00;
                        alignment.PointLocation(alignment.StartingStation, 0, 0, ref xPos, ref yPos, ref bearingRad);
                        var deg = bearingRad * 180 / Math.PI;
                        // A start bearing between 90 and 270 degrees faces mostly toward negative
                        // X, and the profile is flipped so it is not swept upside down or
                        // mirrored.
                        if (deg > 90 && deg < 270)
                        {
                            barrier.FlipProfile = true;
                        }
                        else
                        {
                            barrier.FlipProfile = false;
                        }

                        //Create a profile on the alignment stating station point and calculate the trending way
                        var memberId =
                            FeatureLine.Create("AlignBarrier_" + alignment.Name + Guid.NewGuid(), polyline, idCollection[0]);
                        var featureLine = ts.GetObject(memberId, OpenMode.ForWrite) as FeatureLine;
                        featureLine.AssignElevationsFromSurface(surface.ObjectId, true);

                        // The polyline is only needed to seed the feature line, so it is erased to
                        // leave no helper geometry behind.
                        polyline.GetObject(OpenMode.ForWrite).Erase();

                        // A zero, negative or NaN spacing would make the point and post loops
                        // never advance, so creation stops here; the feature line is already made
                        // but this return skips the commit, so it is rolled back.
                        if (double.IsNaN(barrier.PostSpacing) || barrier.PostSpacing <= 0)
                        {
                            return;
                        }

                        //Grab the points of the featurelines at the post distance
                        var points = GetFeaturelinePoints(featureLine, barrier.PostSpacing);
                        
                        //Add posts to the featurelines
                        if (barrier.Post != "")
                        {
                            AddBarrierPosts(barrier, featureLine);
                        }

                        //Sweep the barrier along the featureline points
                        var sweptObject = new SweptObject();
                        sweptObject.CreateSweptObject(ts, barrier);
                        sweptObject.CreateSweptObjectPath(ts, points);
                        sweptObject.CreateSweptSolids(ts, barrier);

                        var originalPt = featureLine.GetPointAtParameter(0);
                        var deriv = featureLine.GetFirstDerivative(originalPt);
                        // The bearing at the start is measured around Z from the X axis and used
                        // as the lead terminal's plan rotation.
                        var origAngle = Vector3d.XAxis.GetAngleTo(deriv, Vector3d.ZAxis);
                        var lastPoint = points[points.Count - 1];

                        var lastPoint1 = featureLine.GetParameterAtPoint(lastPoint);
                        // The slope is taken 0.1 before the end parameter, since a derivative
                        // exactly at the end may not be defined.
                        var deriv1 = featureLine.GetFirstDerivative(lastPoint1 - .1);
                        var lastPointAngle = Vector3d.XAxis.GetAngleTo(deriv1, Vector3d.ZAxis);

                        if (BlockExists(db, barrier.TerminalLead))
                        {
                            //pass in the angle to correspond with the profile angle
                            var xrefLeadTerminal = AddBlockReference(barrier.TerminalLead, points[0], origAngle,
                                barrier.Layer);
                            XData.AddXDataToObject(xrefLeadTerminal, XData.XDataAppName, XData.XDataValue);
                            xrefLeadTerminal.Layer = barrier.Layer;
                            //If the z elevation does not match at the beginning of the profile, rotate 

                            var newPt = featureLine.GetPointAtDist(.1);
                            //gets the dist from point one to pt1
                            var vec1 = points[0].GetVectorTo(newPt);
                            var vecDeriv = vec1.GetPerpendicularVector();

                            // The pitch comes from the elevation change over a 0.1 step along the
                            // line; a drop of 0.005 gives Atan(0.05), about 2.9 degrees.
                            var angle = Math.Atan((points[0].Z - newPt.Z) / .1);
                            //rotate about a point and in the plane of the point
                            xrefLeadTerminal.TransformBy(Matrix3d.Rotation(angle, vecDeriv, points[0]));
                        }

                        if (BlockExists(db, barrier.TerminalTrail))
                        {
                            var xrefTrailTerminal = AddBlockReference(barrier.TerminalTrail, points[points.Count - 1],
                                lastPointAngle + Math.PI, barrier.Layer);
                            XData.AddXDataToObject(xrefTrailTerminal, XData.XDataAppName, XData.XDataValue);
                            xrefTrailTerminal.Layer = barrier.Layer;
                            //if the z elevation does not match at the end of the profile, rotate
                            var newPt = featureLine.GetPointAtDist(featureLine.Length2D - .1);
                            var vec1 = points[points.Count - 1].GetVectorTo(newPt);
                            var vecDeriv = vec1.GetPerpendicularVector();

                            var angle = Math.Atan((points[points.Count - 1].Z - newPt.Z) / .1);
                            //rotate about a point and in the plane of the point
                            xrefTrailTerminal.TransformBy(Matrix3d.Rotation(angle, vecDeriv,
                                points[points.Count - 1]));
                        }

                        //Finished with the featureline
                        featureLine.Erase();
                        sweptObject.Erase();
                        ts.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                doc.Editor.WriteMessage($"Barrier Creation failed: {ex.Message}\n");
            }
        }


        /// <summary>
        /// Gets the Featureline points at a certain interval
        /// </summary>
        /// <param name="featureLine"></param>
        /// <param name="spacing"></param>
        /// <returns></returns>
        private static Point3dCollection GetFeaturelinePoints(FeatureLine featureLine, double spacing)
        {
            var start = 0.0;
            var points = new Point3dCollection();
            // Points start at 0 and are stepped by spacing up to the plan length; a 10 m line at
            // 2.5 spacing gives 0, 2.5, 5, 7.5 and 10.
            for (; start <= featureLine.Length2D; start += spacing)
            {
                var point = featureLine.GetPointAtDist(start);
                points.Add(point);
            }

            //Add the end point when the stepping did not land on it
            var evaluatePoint = featureLine.GetPointAtDist(featureLine.Length2D);
            if (!evaluatePoint.IsEqualTo(points[points.Count - 1]))
            {
                points.Add(evaluatePoint);
            }

            return points;
        }


        /// <summary>
        /// Tests to see if a block is defined in the drawing
        /// </summary>
        /// <param name="database"></param>
        /// <param name="blockName"></param>
        /// <returns></returns>
        private static bool BlockExists(Database database, string blockName)
        {
            var found = false;
            using (var ts = database.TransactionManager.StartTransaction())
            {
                // A terminal is inserted from its definition, so the block table decides, whether
                // or not model space holds a reference to it.
                var blockTable = ts.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                found = blockTable.Has(blockName);
            }

            return found;
        }

        /// <summary>
        /// Adds transactions for the featurelines posts including X Data
        /// </summary>
        /// <param name="barrier"></param>
        /// <param name="featureLine"></param>
        private static void AddBarrierPosts(Barrier barrier, FeatureLine featureLine)
        {
            var startPost = 0.0;
            // Posts use the same stepping as GetFeaturelinePoints, so posts land on the swept path
            // points but not on the extra end point.
            for (; startPost <= featureLine.Length2D; startPost += barrier.PostSpacing)
            {
                var point = featureLine.GetPointAtDist(startPost);

                var deriv = featureLine.GetFirstDerivative(point);
                // The post is turned to the plan direction of the line at that point, measured
                // around Z from the X axis.
                var angle = Vector3d.XAxis.GetAngleTo(deriv, Vector3d.ZAxis);

                //Insert the post
                var blockReference = AddBlockReference(barrier.Post,
                    point, angle, barrier.Layer);
                XData.AddXDataToObject(blockReference, XData.XDataAppName, XData.XDataValue);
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
        public static BlockReference AddBlockReference(string blockName, Point3d pt, double angleToRotate,
            string sLayerName)
        {
            var db = App.DocumentManager.MdiActiveDocument.Database;
            using (var acTrans = db.TransactionManager.StartTransaction())
            {
                var bt = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                var btrToInsert = bt[blockName].GetObject(OpenMode.ForRead) as BlockTableRecord;
                var btrDestination =
                    bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;

                var br = new BlockReference(pt, btrToInsert.ObjectId);
                btrDestination.AppendEntity(br);
                acTrans.AddNewlyCreatedDBObject(br, true);
                br.Rotation = angleToRotate;
                br.Layer = sLayerName;

                acTrans.Commit();
                return br;
            }
        }
    }
}
