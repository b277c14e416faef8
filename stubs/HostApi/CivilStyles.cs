// Stand-in for the civil host's styles and drawing settings: table, band, label, profile and
// label-set styles, kept as objects in the drawing, and the ambient slope format.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Civil.Settings;
using StandIn;

namespace Autodesk.Civil
{
    public enum SlopeFormatType { Percent = 1, OneInN = 5 }
    public enum TableSegmentDataType { RadiusAndTangentSegment = 1, CurveSegment = 2, SpiralSegment = 3 }
    public enum LabelStyleComponentType { Text = 1 }
    public enum AnchorPointType { TopLeft, MiddleLeft = 3, BottomLeft = 6 }
    public enum LabelTextAttachmentType { TopLeft, MiddleLeft = 3, MiddleCenter }
    public enum BandTitleBoxPosition { Inside, Outside }
    public enum BandTitleTextLocation { Left, Center }
}

namespace Autodesk.Civil.ApplicationServices
{
    public partial class CivilDocument
    {
        public StylesRoot Styles => new StylesRoot(Database);
        public SettingsRoot Settings => new SettingsRoot(Database);

        /// <summary>What every drawing has from the host's default template.</summary>
        internal static void AddTemplateDefaults(Database db)
        {
            if (!db.Objects.OfType<ProfileStyle>().Any())
                db.Add(new ProfileStyle { Name = "Standard" });
            if (!db.Objects.OfType<ProfileLabelSetStyle>().Any())
                db.Add(new ProfileLabelSetStyle { Name = "Standard" });
            if (!db.Objects.OfType<SettingsAmbient>().Any())
                db.Add(new SettingsAmbient());
        }
    }
}

namespace Autodesk.Civil.Settings
{
    public class SettingsRoot
    {
        internal SettingsRoot(Database db) { DrawingSettings = new SettingsDrawing(db); }
        public SettingsDrawing DrawingSettings { get; }
    }

    public class SettingsDrawing
    {
        internal SettingsDrawing(Database db) { AmbientSettings = db.Objects.OfType<SettingsAmbient>().First(); }
        public SettingsAmbient AmbientSettings { get; }
    }

    public class SettingsSlope
    {
        public Property<SlopeFormatType> Format { get; } = new Property<SlopeFormatType> { Value = SlopeFormatType.Percent };
    }

    public class SettingsAmbient : DBObject
    {
        public SettingsSlope Slope { get; } = new SettingsSlope();

        protected internal override void Write(Record record)
        {
            record.Set("slopeformat", Slope.Format.Value);
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            Slope.Format.Value = record.GetEnum("slopeformat", SlopeFormatType.Percent);
            base.Read(record);
        }
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    public class Property<T>
    {
        public T Value { get; set; }
    }
}

namespace Autodesk.Civil.DatabaseServices.Styles
{
    public abstract class StyleBase : DBObject
    {
        public string Name { get; set; }
    }

    public class ProfileStyle : StyleBase { }
    public class ProfileLabelSetStyle : StyleBase { }

    /// <summary>The styles of one kind in a drawing, in the order they were made.</summary>
    public class StyleCollection<T> where T : StyleBase
    {
        internal StyleCollection(Database db) { Database = db; }
        internal Database Database { get; }
        private List<T> Styles => Database.Objects.OfType<T>().ToList();
        public int Count => Styles.Count;
        public ObjectId this[int index] => Styles[index].ObjectId;
        public ObjectId this[string name] => Styles.FirstOrDefault(s => s.Name == name)?.ObjectId
            ?? throw new ArgumentException("No style named " + name);
        public bool Contains(string name) => Styles.Any(s => s.Name == name);

        internal ObjectId Add(T style)
        {
            if (Contains(style.Name))
                throw new ArgumentException("A style named " + style.Name + " already exists.");
            return Database.Add(style);
        }
    }

    public class StylesRoot
    {
        internal StylesRoot(Database db)
        {
            TableStyles = new TableStylesRoot(db);
            BandStyles = new BandStylesRoot(db);
            ProfileStyles = new StyleCollection<ProfileStyle>(db);
            LabelSetStyles = new LabelSetStylesRoot(db);
        }
        public TableStylesRoot TableStyles { get; }
        public BandStylesRoot BandStyles { get; }
        public StyleCollection<ProfileStyle> ProfileStyles { get; }
        public LabelSetStylesRoot LabelSetStyles { get; }
    }

    public class LabelSetStylesRoot
    {
        internal LabelSetStylesRoot(Database db) { ProfileLabelSetStyles = new StyleCollection<ProfileLabelSetStyle>(db); }
        public StyleCollection<ProfileLabelSetStyle> ProfileLabelSetStyles { get; }
    }

    public class TableStylesRoot
    {
        internal TableStylesRoot(Database db) { AlignmentSegmentTableStyles = new TableStyleCollection(db); }
        public TableStyleCollection AlignmentSegmentTableStyles { get; }
    }

    public class TableStyleCollection : StyleCollection<TableStyle>
    {
        internal TableStyleCollection(Database db) : base(db) { }
        public ObjectId Add(string name) => Add(new TableStyle(name));
    }

    public class ColumnStyle
    {
        public string HeaderStringFormatted { get; set; } = "";
    }

    public class SegmentColumnStyle : ColumnStyle
    {
        internal Dictionary<TableSegmentDataType, string> Contents = new Dictionary<TableSegmentDataType, string>();
        public void SetContentStringFormatted(TableSegmentDataType type, string content) => Contents[type] = content;
    }

    public class ColumnStyleCollection
    {
        internal List<ColumnStyle> Columns = new List<ColumnStyle>();
        public int Count => Columns.Count;
        public ColumnStyle this[int index] => Columns[index];
        public void RemoveAt(int index) => Columns.RemoveAt(index);
        public ColumnStyle Add()
        {
            var column = new SegmentColumnStyle();
            Columns.Add(column);
            return column;
        }
    }

    public class TableStyle : StyleBase
    {
        private TableStyle() { }

        /// <summary>A new style has the host's four default columns.</summary>
        internal TableStyle(string name)
        {
            Name = name;
            foreach (var header in new[] { "Number", "Length", "Radius", "Direction" })
                ColumnStyles.Add().HeaderStringFormatted = header;
        }

        public string Title { get; set; } = "";
        public int SortingColumn { get; set; }
        public ColumnStyleCollection ColumnStyles { get; private set; } = new ColumnStyleCollection();

        protected internal override void Write(Record record)
        {
            base.Write(record);
            record.Set("title", Title);
            record.Set("sorting", SortingColumn);
            for (var i = 0; i < ColumnStyles.Count; i++)
            {
                record.Set($"col{i}", ColumnStyles[i].HeaderStringFormatted);
                foreach (var content in ((SegmentColumnStyle)ColumnStyles[i]).Contents)
                    record.Set($"col{i}.{content.Key}", content.Value);
            }
        }

        protected internal override void Read(Record record)
        {
            base.Read(record);
            Title = record.Get("title") ?? "";
            SortingColumn = (int)record.GetDouble("sorting");
            for (var i = 0; record.Get($"col{i}") != null; i++)
            {
                var column = (SegmentColumnStyle)ColumnStyles.Add();
                column.HeaderStringFormatted = record.Get($"col{i}");
                foreach (TableSegmentDataType type in Enum.GetValues(typeof(TableSegmentDataType)))
                    if (record.Get($"col{i}.{type}") != null)
                        column.SetContentStringFormatted(type, record.Get($"col{i}.{type}"));
            }
        }
    }

    public class BandStylesRoot
    {
        internal BandStylesRoot(Database db) { ProfileViewProfileDataBandStyles = new BandStyleCollection(db); }
        public BandStyleCollection ProfileViewProfileDataBandStyles { get; }
    }

    public class BandStyleCollection : StyleCollection<ProfileDataBandStyle>
    {
        internal BandStyleCollection(Database db) : base(db) { }

        /// <summary>A new band style, with a default label style and text component in every slot.</summary>
        public ObjectId Add(string name)
        {
            var style = new ProfileDataBandStyle { Name = name };
            var id = Add(style);
            style.Slots = ProfileDataBandStyle.SlotNames.Select(slot =>
            {
                var label = new LabelStyle { Name = name + " " + slot };
                Database.Add(label);
                label.AddComponent("Label", LabelStyleComponentType.Text);
                return label.ObjectId;
            }).ToArray();
            return id;
        }
    }

    public abstract class BandStyle : StyleBase
    {
        public double BandHeight { get; set; }
        public double TextBoxWidth { get; set; }
        public double OffsetFromBand { get; set; }
        public BandTitleBoxPosition TextBoxPosition { get; set; }
        public BandTitleTextLocation TextLocation { get; set; }

        protected internal override void Write(Record record)
        {
            base.Write(record);
            record.Set("height", BandHeight);
            record.Set("textboxwidth", TextBoxWidth);
            record.Set("offset", OffsetFromBand);
            record.Set("textboxposition", TextBoxPosition);
            record.Set("textlocation", TextLocation);
        }

        protected internal override void Read(Record record)
        {
            base.Read(record);
            BandHeight = record.GetDouble("height");
            TextBoxWidth = record.GetDouble("textboxwidth");
            OffsetFromBand = record.GetDouble("offset");
            TextBoxPosition = record.GetEnum("textboxposition", BandTitleBoxPosition.Inside);
            TextLocation = record.GetEnum("textlocation", BandTitleTextLocation.Left);
        }
    }

    public class ProfileDataBandStyle : BandStyle
    {
        internal static readonly string[] SlotNames = { "Title", "Major", "Minor", "StationEquation", "IncrementalDistance", "HGP", "VGP" };
        internal ObjectId[] Slots = new ObjectId[SlotNames.Length];
        public ObjectId TitleTextLabelStyleId => Slots[0];
        public ObjectId MajorIncrementLabelStyleId => Slots[1];
        public ObjectId MinorIncrementLabelStyleId => Slots[2];
        public ObjectId StationEquationLabelStyleId => Slots[3];
        public ObjectId IncrementalDistanceLabelStyleId => Slots[4];
        public ObjectId HGPLabelStyleId => Slots[5];
        public ObjectId VGPLabelStyleId => Slots[6];

        protected internal override void Write(Record record)
        {
            base.Write(record);
            record.Set("labels", Slots);
        }

        protected internal override void Read(Record record)
        {
            base.Read(record);
            Slots = record.GetIds("labels").ToArray();
        }
    }

    public class LabelStyle : StyleBase
    {
        internal ObjectIdCollection Components = new ObjectIdCollection();

        private IEnumerable<LabelStyleTextComponent> Live =>
            Components.Where(id => !id.IsErased).Select(id => (LabelStyleTextComponent)id.GetObject(OpenMode.ForRead));

        public ObjectIdCollection GetComponents(LabelStyleComponentType type) =>
            new ObjectIdCollection(Live.Where(c => c.Type == type).Select(c => c.ObjectId));

        public ObjectId AddComponent(string name, LabelStyleComponentType type)
        {
            var id = Database.Add(new LabelStyleTextComponent { Name = name, Type = type });
            Components.Add(id);
            return id;
        }

        public void RemoveComponent(string name)
        {
            var component = Live.FirstOrDefault(c => c.Name == name) ?? throw new CivilException("No component named " + name);
            component.Erase();
        }

        protected internal override void Write(Record record)
        {
            base.Write(record);
            record.Set("components", Components.Where(id => !id.IsErased));
        }

        protected internal override void Read(Record record)
        {
            base.Read(record);
            Components = record.GetIds("components");
        }
    }

    public class LabelStyleGeneral
    {
        public Property<AnchorPointType> AnchorLocation { get; } = new Property<AnchorPointType>();
    }

    public class LabelStyleText
    {
        public Property<string> Contents { get; } = new Property<string> { Value = "Label Text" };
        public Property<double> Height { get; } = new Property<double> { Value = 0.0025 };
        public Property<double> Angle { get; } = new Property<double>();
        public Property<double> XOffset { get; } = new Property<double>();
        public Property<LabelTextAttachmentType> Attachment { get; } = new Property<LabelTextAttachmentType>();
    }

    public class LabelStyleTextComponent : DBObject
    {
        public string Name { get; set; }
        public LabelStyleComponentType Type { get; internal set; }
        public LabelStyleGeneral General { get; } = new LabelStyleGeneral();
        public LabelStyleText Text { get; } = new LabelStyleText();

        protected internal override void Write(Record record)
        {
            record.Set("type", Type);
            record.Set("anchor", General.AnchorLocation.Value);
            record.Set("contents", Text.Contents.Value);
            record.Set("height", Text.Height.Value);
            record.Set("angle", Text.Angle.Value);
            record.Set("xoffset", Text.XOffset.Value);
            record.Set("attachment", Text.Attachment.Value);
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            Type = record.GetEnum("type", LabelStyleComponentType.Text);
            General.AnchorLocation.Value = record.GetEnum("anchor", AnchorPointType.TopLeft);
            Text.Contents.Value = record.Get("contents") ?? Text.Contents.Value;
            Text.Height.Value = record.GetDouble("height", Text.Height.Value);
            Text.Angle.Value = record.GetDouble("angle");
            Text.XOffset.Value = record.GetDouble("xoffset");
            Text.Attachment.Value = record.GetEnum("attachment", LabelTextAttachmentType.TopLeft);
            base.Read(record);
        }
    }
}
