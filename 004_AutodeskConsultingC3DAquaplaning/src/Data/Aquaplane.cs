using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Consulting.C3D.Aquaplaning.Utils;

namespace Autodesk.Consulting.C3D.Aquaplaning.Data
{
  /// <summary>
  /// The water film depth along the cut flow path, by the Gallaway formula, leg by leg, and the
  /// verdict against the form's limit.
  /// </summary>
  public class Aquaplane
  {
    readonly double limit;
    readonly List<Entity> transients = new List<Entity>();

    public List<AquaplaneSegment> AquaplaneSegments { get; } = new List<AquaplaneSegment>();
    public string Result { get; private set; }
    public string Calcs1 { get; private set; }
    public string Calcs2 { get; private set; }
    public bool IsValid { get; private set; }

    public Aquaplane(Database db, WaterdropCalc calc, frmDrip form)
    {
      double texture = Convert.ToDouble(form.TextureDepth);
      double intensity = Convert.ToDouble(form.Intensity);
      limit = Convert.ToDouble(form.Limit);

      List<Point3d> path = calc.Point3dListPath;
      double flowPathLength = 0;
      for (int i = 0; i + 1 < path.Count; i++)
      {
        double length = Math.Sqrt(Math.Pow(path[i + 1].X - path[i].X, 2) + Math.Pow(path[i + 1].Y - path[i].Y, 2));
        flowPathLength += length;
        double slope = 100 * (path[0].Z - path[i + 1].Z) / flowPathLength;
        AquaplaneSegments.Add(new AquaplaneSegment
        {
          StartPoint = path[i],
          EndPoint = path[i + 1],
          Length = length,
          FlowPathLength = flowPathLength,
          Slope = slope,
          Depth = Depth(texture, flowPathLength, intensity, slope)
        });
      }
      IsValid = AquaplaneSegments.Count > 0;
      if (!IsValid)
        return;

      AquaplaneSegment last = AquaplaneSegments.Last();
      Result = last.Depth > limit
        ? $"FAIL: {last.Depth:0.00} mm over the {limit} mm limit"
        : $"PASS: {last.Depth:0.00} mm within the {limit} mm limit";
      Calcs1 = $"Flow path L = {last.FlowPathLength:0.000} m, slope S = {last.Slope:0.00} %";
      Calcs2 = $"Texture T = {texture} mm, rainfall I = {intensity} mm/h";
    }

    /// <summary>
    /// Gallaway: D = 0.103 x T^0.11 x L^0.43 x I^0.59 x (1/S)^0.42 - T, with D and T (texture depth)
    /// in mm, L in m, I in mm/h and S in %. Below 0 the water stays within the texture: 0.
    /// </summary>
    private static double Depth(double texture, double length, double intensity, double slope)
    {
      double depth = 0.103 * Math.Pow(texture, 0.11) * Math.Pow(length, 0.43) * Math.Pow(intensity, 0.59) * Math.Pow(1 / slope, 0.42) - texture;
      return Math.Max(0, depth);
    }

    /// <summary>Each leg of the path, green where the depth so far is within the limit, red over it.</summary>
    public void AddTransientGraphicsSegments()
    {
      foreach (AquaplaneSegment segment in AquaplaneSegments)
      {
        Polyline3d leg = PolylineUtils.Create3DPolylineFromPointList(new List<Point3d> { segment.StartPoint, segment.EndPoint });
        leg.ColorIndex = segment.Depth > limit ? 1 : 3;
        TransientManager.CurrentTransientManager.AddTransient(leg, TransientDrawingMode.DirectShortTerm, 128, new IntegerCollection());
        transients.Add(leg);
      }
    }

    public void ClearTransientGraphics()
    {
      foreach (Entity entity in transients)
        TransientManager.CurrentTransientManager.EraseTransient(entity, new IntegerCollection());
      transients.Clear();
    }
  }
}
