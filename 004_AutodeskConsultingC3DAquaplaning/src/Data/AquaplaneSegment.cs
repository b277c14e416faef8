using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Consulting.C3D.Aquaplaning.Data
{
  /// <summary>One leg of the cut flow path, with the figures for the path from its start to the leg's end.</summary>
  public class AquaplaneSegment
  {
    public Point3d StartPoint { get; set; }
    public Point3d EndPoint { get; set; }
    /// <summary>The leg's plan length, m.</summary>
    public double Length { get; set; }
    /// <summary>The plan length of the path so far, m.</summary>
    public double FlowPathLength { get; set; }
    /// <summary>The fall of the path so far over its plan length, in %.</summary>
    public double Slope { get; set; }
    /// <summary>The water film depth at the leg's end, mm.</summary>
    public double Depth { get; set; }
  }
}
