using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Consulting.C3D.Aquaplaning.Utils
{
  /// <summary>The terminator's points and names, from a site feature line or a corridor.</summary>
  public class ProfileUtils
  {
    public bool IsCorridor { get; private set; }
    public string CorridorName { get; private set; }
    public string SiteName { get; private set; }
    public string FeaturelineName { get; private set; }

    /// <summary>
    /// The 3D points of the picked object: a site feature line's own points or, for a corridor,
    /// those of its feature line nearest in plan to the picked point.
    /// </summary>
    public List<Point3d> CreatePointListFactory(PromptEntityResult res)
    {
      List<Point3d> points = new List<Point3d>();
      using (Transaction tr = res.ObjectId.Database.TransactionManager.StartTransaction())
      {
        DBObject picked = tr.GetObject(res.ObjectId, OpenMode.ForRead);
        if (picked is FeatureLine featureLine)
        {
          points.AddRange(featureLine.GetPoints(FeatureLinePointType.AllPoints).Cast<Point3d>());
          FeaturelineName = featureLine.Name;
          SiteName = featureLine.SiteId.IsNull ? "" : ((Site)tr.GetObject(featureLine.SiteId, OpenMode.ForRead)).Name;
        }
        else if (picked is Corridor corridor)
        {
          IsCorridor = true;
          CorridorName = corridor.Name;
          Point3d pick = new Point3d(res.PickedPoint.X, res.PickedPoint.Y, 0);
          double nearest = double.MaxValue;
          foreach (Baseline baseline in corridor.Baselines)
            foreach (FeatureLineCollection collection in baseline.MainBaselineFeatureLines.FeatureLineCollectionMap)
              foreach (CorridorFeatureLine line in collection)
              {
                List<Point3d> linePoints = line.FeatureLinePoints.Select(p => p.XYZ).ToList();
                // Measured in plan, on a copy of the line laid flat
                Polyline3d flat = PolylineUtils.Create3DPolylineFromPointList(linePoints.Select(p => new Point3d(p.X, p.Y, 0)).ToList());
                double distance = flat.GetClosestPointTo(pick, false).DistanceTo(pick);
                if (distance < nearest)
                {
                  nearest = distance;
                  points = linePoints;
                  FeaturelineName = line.CodeName;
                }
              }
        }
        tr.Commit();
      }
      return points;
    }
  }
}
