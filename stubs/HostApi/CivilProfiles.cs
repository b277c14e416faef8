// Stand-in for the civil host's profiles, profile views and their bands, and pipe networks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using StandIn;

namespace Autodesk.Civil.ApplicationServices
{
    public partial class CivilDocument
    {
        public ObjectIdCollection GetPipeNetworkIds() => Ids<DatabaseServices.Network>();
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    public class ProfilePVI
    {
        public double Station { get; set; }
        public double Elevation { get; set; }
    }

    /// <summary>The profile's PVIs, kept in station order.</summary>
    public class ProfilePVICollection : IEnumerable<ProfilePVI>
    {
        internal List<ProfilePVI> Items = new List<ProfilePVI>();
        public int Count => Items.Count;

        public ProfilePVI AddPVI(double station, double elevation)
        {
            if (Items.Any(p => p.Station == station))
                throw new CivilException("A PVI already exists at station " + station);
            var pvi = new ProfilePVI { Station = station, Elevation = elevation };
            Items.Add(pvi);
            Items.Sort((a, b) => a.Station.CompareTo(b.Station));
            return pvi;
        }

        public IEnumerator<ProfilePVI> GetEnumerator() => Items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Profile : Entity
    {
        public ProfilePVICollection PVIs { get; private set; } = new ProfilePVICollection();
        public ObjectId AlignmentId { get; internal set; }
        public double StartingStation => PVIs.Count == 0 ? 0 : PVIs.Items.First().Station;
        public double EndingStation => PVIs.Count == 0 ? 0 : PVIs.Items.Last().Station;

        /// <summary>A new layout profile, with no PVIs, on the alignment.</summary>
        public static ObjectId CreateByLayout(string profileName, ObjectId alignmentId, ObjectId layerId, ObjectId styleId, ObjectId labelSetId)
        {
            var alignment = (Alignment)alignmentId.GetObject(OpenMode.ForRead);
            var profile = new Profile { Name = profileName, AlignmentId = alignmentId, Layer = ((LayerTableRecord)layerId.GetObject(OpenMode.ForRead)).Name };
            return ((BlockTableRecord)alignment.OwnerId.GetObject(OpenMode.ForWrite)).AppendEntity(profile);
        }

        protected internal override void Write(Record record)
        {
            record.Set("alignment", AlignmentId);
            record.Set("pvis", PVIs.Items.Select(p => new Point3d(p.Station, p.Elevation, 0)));
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            AlignmentId = record.GetId("alignment");
            foreach (var p in record.GetPoints("pvis"))
                PVIs.AddPVI(p.X, p.Y);
            base.Read(record);
        }
    }

    public class ProfileViewBandItem
    {
        public ObjectId BandStyleId { get; internal set; }
        public double Gap { get; set; }
        public bool ShowLabels { get; set; }
        public double MajorInterval { get; set; }
        public double MinorInterval { get; set; }
        public ObjectId Profile1Id { get; set; }
        public ObjectId Profile2Id { get; set; }
    }

    /// <summary>A copy of a profile view's band items; changes reach the view through SetBottomBandItems.</summary>
    public class ProfileViewBandItemCollection : IEnumerable<ProfileViewBandItem>
    {
        internal List<ProfileViewBandItem> Items = new List<ProfileViewBandItem>();
        public void Add(ObjectId bandStyleId) => Items.Add(new ProfileViewBandItem { BandStyleId = bandStyleId });
        public IEnumerator<ProfileViewBandItem> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ProfileViewBandSet
    {
        internal List<ProfileViewBandItem> Bottom = new List<ProfileViewBandItem>();

        public ProfileViewBandItemCollection GetBottomBandItems() =>
            new ProfileViewBandItemCollection { Items = Bottom.Select(Copy).ToList() };

        public void SetBottomBandItems(ProfileViewBandItemCollection items) => Bottom = items.Items.Select(Copy).ToList();

        private static ProfileViewBandItem Copy(ProfileViewBandItem i) => new ProfileViewBandItem
        {
            BandStyleId = i.BandStyleId, Gap = i.Gap, ShowLabels = i.ShowLabels, MajorInterval = i.MajorInterval,
            MinorInterval = i.MinorInterval, Profile1Id = i.Profile1Id, Profile2Id = i.Profile2Id
        };
    }

    public class ProfileView : Entity
    {
        public ObjectId AlignmentId { get; internal set; }
        public string AlignmentName => ((Alignment)AlignmentId.GetObject(OpenMode.ForRead)).Name;
        public ProfileViewBandSet Bands { get; private set; } = new ProfileViewBandSet();

        /// <summary>The view's representations of the pressure parts it shows.</summary>
        public ObjectIdCollection GetPressureNetworkPartsInGraph() => new ObjectIdCollection(
            Database.Objects.OfType<ProfileViewPressurePart>().Where(p => p.ProfileViewId == ObjectId).Select(p => p.ObjectId));

        protected internal override void Write(Record record)
        {
            record.Set("alignment", AlignmentId);
            for (var i = 0; i < Bands.Bottom.Count; i++)
            {
                var b = Bands.Bottom[i];
                record.Set("band" + i, string.Join(",", Record.Format(b.BandStyleId), Record.Format(b.Gap), Record.Format(b.ShowLabels),
                    Record.Format(b.MajorInterval), Record.Format(b.MinorInterval), Record.Format(b.Profile1Id), Record.Format(b.Profile2Id)));
            }
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            AlignmentId = record.GetId("alignment");
            for (var i = 0; record.Get("band" + i) != null; i++)
            {
                var f = record.Get("band" + i).Split(',');
                Bands.Bottom.Add(new ProfileViewBandItem
                {
                    BandStyleId = new ObjectId(record.Database, long.Parse(f[0])), Gap = Record.ParseDouble(f[1]), ShowLabels = f[2] == "true",
                    MajorInterval = Record.ParseDouble(f[3]), MinorInterval = Record.ParseDouble(f[4]),
                    Profile1Id = new ObjectId(record.Database, long.Parse(f[5])), Profile2Id = new ObjectId(record.Database, long.Parse(f[6]))
                });
            }
            base.Read(record);
        }
    }

    /// <summary>A profile view's drawing of one pressure part.</summary>
    public class ProfileViewPressurePart : DBObject
    {
        public ObjectId ModelPartId { get; internal set; }
        public ObjectId ProfileViewId { get; internal set; }

        protected internal override void Write(Record record)
        {
            record.Set("part", ModelPartId);
            record.Set("view", ProfileViewId);
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            ModelPartId = record.GetId("part");
            ProfileViewId = record.GetId("view");
            base.Read(record);
        }
    }

    /// <summary>A pressure pipe; its stations are measured on its reference alignment.</summary>
    public class PressurePipe : Entity
    {
        private double _startStation, _endStation;
        public ObjectId ReferenceAlignmentId { get; set; }
        public double StartElevation { get; set; }
        public double EndElevation { get; set; }
        public double InnerDiameter { get; set; }
        public double StartStation => ReferenceAlignmentId.IsNull ? throw new CivilException("Retrieve attribute failed.") : _startStation;
        public double EndStation => ReferenceAlignmentId.IsNull ? throw new CivilException("Retrieve attribute failed.") : _endStation;

        protected internal override void Write(Record record)
        {
            record.Set("alignment", ReferenceAlignmentId.IsNull ? null : (object)ReferenceAlignmentId);
            record.Set("startstation", _startStation);
            record.Set("endstation", _endStation);
            record.Set("startelevation", StartElevation);
            record.Set("endelevation", EndElevation);
            record.Set("diameter", InnerDiameter);
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            ReferenceAlignmentId = record.GetId("alignment");
            _startStation = record.GetDouble("startstation");
            _endStation = record.GetDouble("endstation");
            StartElevation = record.GetDouble("startelevation");
            EndElevation = record.GetDouble("endelevation");
            InnerDiameter = record.GetDouble("diameter");
            base.Read(record);
        }
    }

    public class Network : DBObject
    {
        public string Name { get; set; }

        public ObjectIdCollection GetPipeIds() => new ObjectIdCollection(
            Database.Objects.OfType<Pipe>().Where(p => p.NetworkId == ObjectId).Select(p => p.ObjectId));
    }

    /// <summary>A gravity pipe, with its 3D end points and its stations on the reference alignment.</summary>
    public class Pipe : Entity
    {
        private double _startStation, _endStation;
        internal ObjectIdCollection Views = new ObjectIdCollection();
        public ObjectId NetworkId { get; internal set; }
        public ObjectId RefAlignmentId { get; set; }
        public new Point3d StartPoint { get; set; }
        public new Point3d EndPoint { get; set; }
        public double InnerDiameterOrWidth { get; set; }
        public double StartStation => RefAlignmentId.IsNull ? throw new CivilException("Retrieve attribute failed.") : _startStation;
        public double EndStation => RefAlignmentId.IsNull ? throw new CivilException("Retrieve attribute failed.") : _endStation;
        public ObjectIdCollection GetProfileViewsDisplayingMe() => new ObjectIdCollection(Views);

        protected internal override void Write(Record record)
        {
            record.Set("network", NetworkId);
            record.Set("alignment", RefAlignmentId.IsNull ? null : (object)RefAlignmentId);
            record.Set("start", StartPoint);
            record.Set("end", EndPoint);
            record.Set("startstation", _startStation);
            record.Set("endstation", _endStation);
            record.Set("diameter", InnerDiameterOrWidth);
            record.Set("views", Views);
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            NetworkId = record.GetId("network");
            RefAlignmentId = record.GetId("alignment");
            StartPoint = record.GetPoint("start");
            EndPoint = record.GetPoint("end");
            _startStation = record.GetDouble("startstation");
            _endStation = record.GetDouble("endstation");
            InnerDiameterOrWidth = record.GetDouble("diameter");
            Views = record.GetIds("views");
            base.Read(record);
        }
    }
}
