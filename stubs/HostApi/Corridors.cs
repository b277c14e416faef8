// Stand-in for the civil host's corridors: a corridor's baseline holds one feature line for each
// point code, a chain of 3D points. In a drawing file:
//   Corridor id=60 name=Main featurelines=ETW:0,1,10;20,1,9.8|Crown:0,6,10.1;20,6,9.9
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using StandIn;

namespace Autodesk.Civil.DatabaseServices
{
    public class Corridor : Entity
    {
        internal List<CorridorFeatureLine> FeatureLines = new List<CorridorFeatureLine>();

        /// <summary>The stand-in corridor has one baseline, which holds all its feature lines.</summary>
        public List<Baseline> Baselines => new List<Baseline> { new Baseline(this) };

        protected internal override void Write(Record record)
        {
            record.Set("featurelines", string.Join("|", FeatureLines.Select(f => f.CodeName + ":" + Record.Format(f.FeatureLinePoints.Select(p => p.XYZ)))));
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            FeatureLines = (record.Get("featurelines") ?? "").Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(f => f.Split(':'))
                .Select(f => new CorridorFeatureLine(f[0], f[1].Split(';').Select(p => new FeatureLinePoint(Record.ParsePoint(p)))))
                .ToList();
            base.Read(record);
        }
    }

    public class Baseline
    {
        internal Baseline(Corridor corridor) { MainBaselineFeatureLines = new BaselineFeatureLines(corridor); }
        public BaselineFeatureLines MainBaselineFeatureLines { get; }
    }

    public class BaselineFeatureLines
    {
        internal BaselineFeatureLines(Corridor corridor) { FeatureLineCollectionMap = corridor.FeatureLines.Select(f => new FeatureLineCollection { f }).ToList(); }

        /// <summary>One collection for each point code.</summary>
        public List<FeatureLineCollection> FeatureLineCollectionMap { get; }
    }

    public class FeatureLineCollection : List<CorridorFeatureLine> { }

    public class CorridorFeatureLine
    {
        internal CorridorFeatureLine(string codeName, IEnumerable<FeatureLinePoint> points) { CodeName = codeName; FeatureLinePoints = points.ToList(); }
        public string CodeName { get; }
        public List<FeatureLinePoint> FeatureLinePoints { get; }
    }

    public class FeatureLinePoint
    {
        internal FeatureLinePoint(Point3d xyz) { XYZ = xyz; }
        public Point3d XYZ { get; }
    }
}
