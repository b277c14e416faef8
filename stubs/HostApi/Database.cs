// Stand-in for the host's drawing database: ids, objects, transactions, tables and XData.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using StandIn;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        /// <summary>
        /// Prints the handle in decimal, while AutoCAD's Handle.ToString gives hexadecimal.
        /// </summary>
        public override string ToString() => Value.ToString();
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        internal ObjectId(Database database, long handle) { Database = database; Handle = new Handle(handle); }
        public static ObjectId Null => default(ObjectId);
        public Database Database { get; }
        public Handle Handle { get; }
        public bool IsNull => Database == null;
        public bool IsValid => !IsNull && Database.Find(Handle.Value) != null;
        public bool IsErased => IsValid && Database.Find(Handle.Value).IsErased;
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);
        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            var obj = IsNull ? null : Database.Find(Handle.Value);
            if (obj == null)
                throw new Runtime.Exception(Runtime.ErrorStatus.NullObjectId);
            if (obj.IsErased && !openErased)
                throw new Runtime.Exception(Runtime.ErrorStatus.WasErased);
            return obj;
        }
        public bool Equals(ObjectId other) => Database == other.Database && Handle.Value == other.Handle.Value;
        public override bool Equals(object obj) => obj is ObjectId id && Equals(id);
        public override int GetHashCode() => Handle.Value.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
    }

    public class ObjectIdCollection : List<ObjectId>
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(IEnumerable<ObjectId> ids) : base(ids) { }
    }

    public abstract class DBObject : Autodesk.AutoCAD.GraphicsInterface.Drawable, IDisposable
    {
        internal List<TypedValue> _xdata = new List<TypedValue>();
        public Database Database { get; internal set; }
        internal long HandleValue;
        public ObjectId ObjectId => Database == null ? ObjectId.Null : new ObjectId(Database, HandleValue);
        public ObjectId Id => ObjectId;
        public Handle Handle => new Handle(HandleValue);
        public ObjectId OwnerId { get; internal set; }
        public bool IsErased { get; private set; }
        /// <summary>
        /// Does nothing, and GetObject ignores the mode, so any object can be changed or erased
        /// however it was opened; AutoCAD throws eNotOpenForWrite when an object opened for read is
        /// changed.
        /// </summary>
        public void UpgradeOpen() { }
        public void Erase() => Erase(true);
        public void Erase(bool erasing) { IsErased = erasing; }
        public virtual void Dispose() { }
        public virtual void SetDatabaseDefaults() { }

        /// <summary>A copy that belongs to no database.</summary>
        public virtual object Clone()
        {
            var copy = (DBObject)Snapshot.Copy(this, new Dictionary<object, object>(), true);
            copy.Database = null;
            copy.HandleValue = 0;
            copy.OwnerId = ObjectId.Null;
            return copy;
        }

        /// <summary>
        /// Application names are not checked against the RegAppTable, whereas AutoCAD throws
        /// eRegappIdNotFound for an unregistered name; unlike AutoCAD's XData, which also reads
        /// every section back, this property can only be set, and GetXDataForApplication reads one
        /// section.
        /// </summary>
        public ResultBuffer XData
        {
            set
            {
                // Each application section in the new buffer replaces that application's section.
                foreach (var section in ResultBuffer.Sections(value?.AsArray() ?? new TypedValue[0]))
                {
                    var old = ResultBuffer.Sections(_xdata.ToArray()).Where(s => (string)s[0].Value != (string)section[0].Value);
                    _xdata = old.SelectMany(s => s).ToList();
                    if (section.Count > 1)
                        _xdata.AddRange(section);
                }
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            var section = ResultBuffer.Sections(_xdata.ToArray()).FirstOrDefault(s => string.Equals((string)s[0].Value, applicationName, StringComparison.OrdinalIgnoreCase));
            return section == null ? null : new ResultBuffer(section.ToArray());
        }

        /// <summary>A settable Name, which every named kind of object writes as "name".</summary>
        private System.Reflection.PropertyInfo NameProperty =>
            GetType().GetProperty("Name", typeof(string)) is var p && p != null && p.CanWrite ? p : null;

        /// <summary>Writes this object's own fields to a drawing record.</summary>
        protected internal virtual void Write(Record record)
        {
            record.Set("name", NameProperty?.GetValue(this));
            if (_xdata.Count > 0)
                record.Set("xdata", string.Join("|", _xdata.Select(t => t.TypeCode + ":" + Record.Format(t.Value))));
        }

        /// <summary>Reads this object's own fields from a drawing record.</summary>
        protected internal virtual void Read(Record record)
        {
            NameProperty?.SetValue(this, record.Get("name"));
            var xdata = record.Get("xdata");
            if (xdata != null)
                _xdata = xdata.Split('|').Select(TypedValue.Parse).ToList();
        }
    }

    public abstract class Entity : DBObject
    {
        /// <summary>
        /// Any name is accepted here, and only LayerId fails, with KeyNotFound, if no such layer
        /// exists; AutoCAD throws eKeyNotFound as soon as the layer is set.
        /// </summary>
        public string Layer { get; set; } = "0";
        public ObjectId LayerId => Database == null ? ObjectId.Null : ((LayerTable)Database.LayerTableId.GetObject(OpenMode.ForRead))[Layer];
        public int ColorIndex { get; set; } = 256;
        public virtual void TransformBy(Matrix3d transform) { }

        protected internal override void Write(Record record)
        {
            record.Set("layer", Layer);
            base.Write(record);
        }

        protected internal override void Read(Record record)
        {
            Layer = record.Get("layer") ?? Layer;
            base.Read(record);
        }
    }

    public class Database
    {
        private readonly SortedDictionary<long, DBObject> _objects = new SortedDictionary<long, DBObject>();
        private long _nextHandle = 1;

        /// <summary>
        /// Builds only a block table with model space, a layer table with layer 0 and an empty
        /// RegAppTable; AutoCAD's default new database also has paper space and more symbol tables,
        /// such as linetypes and text styles.
        /// </summary>
        public Database()
        {
            TransactionManager = new TransactionManager(this);
            BlockTableId = Add(new BlockTable());
            var modelSpace = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
            ((BlockTable)BlockTableId.GetObject(OpenMode.ForWrite)).Add(modelSpace);
            LayerTableId = Add(new LayerTable());
            ((LayerTable)LayerTableId.GetObject(OpenMode.ForWrite)).Add(new LayerTableRecord { Name = "0" });
            RegAppTableId = Add(new RegAppTable());
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId RegAppTableId { get; }
        /// <summary>
        /// Always model space; in AutoCAD this is whichever space is current, which can be paper
        /// space.
        /// </summary>
        public ObjectId CurrentSpaceId => ((BlockTable)BlockTableId.GetObject(OpenMode.ForRead))[BlockTableRecord.ModelSpace];
        public string Filename { get; internal set; }

        internal ObjectId Add(DBObject obj, long handle = 0)
        {
            if (obj.Database == this)
                return obj.ObjectId;
            if (handle == 0)
                handle = _nextHandle;
            _nextHandle = Math.Max(_nextHandle, handle + 1);
            obj.Database = this;
            obj.HandleValue = handle;
            _objects[handle] = obj;
            return obj.ObjectId;
        }

        internal DBObject Find(long handle) => _objects.TryGetValue(handle, out var obj) ? obj : null;

        /// <summary>Every live object, in handle order.</summary>
        internal IEnumerable<DBObject> Objects => _objects.Values.Where(o => !o.IsErased).ToList();

        internal Dictionary<long, DBObject> Table => new Dictionary<long, DBObject>(_objects);

        internal void RestoreTable(Dictionary<long, DBObject> table)
        {
            foreach (var handle in _objects.Keys.ToList())
                if (!table.ContainsKey(handle))
                {
                    _objects[handle].Database = null;
                    _objects.Remove(handle);
                }
        }
    }

    public class TransactionManager
    {
        private readonly Database _database;
        internal TransactionManager(Database database) { _database = database; }
        public Transaction StartTransaction() => new Transaction(_database);
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);
    }

    /// <summary>
    /// Changes made while the transaction is open are kept by Commit; disposing it without a
    /// commit puts every object back as it was when the transaction started.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Database _database;
        private readonly Snapshot _snapshot;
        private bool _done;

        internal Transaction(Database database)
        {
            _database = database;
            _snapshot = new Snapshot(database);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);
        /// <summary>
        /// With add true, an object that belongs to no database is put into this one with no owner;
        /// in AutoCAD the object must already be in the database, for example through AppendEntity,
        /// and the call only registers it with the transaction.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add)
                _database.Add(obj);
        }

        public void Commit() => _done = true;

        public void Dispose()
        {
            if (_done)
                return;
            _done = true;
            _snapshot.Restore();
        }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public abstract class SymbolTable : DBObject
    {
        internal List<ObjectId> Records = new List<ObjectId>();

        private IEnumerable<SymbolTableRecord> Live =>
            Records.Where(id => !id.IsErased).Select(id => (SymbolTableRecord)id.GetObject(OpenMode.ForRead));

        public bool Has(string name) => Live.Any(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        public ObjectId this[string name] =>
            Live.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase))?.ObjectId
            ?? throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound);

        public ObjectId Add(SymbolTableRecord record)
        {
            if (Has(record.Name))
                throw new Runtime.Exception(Runtime.ErrorStatus.DuplicateRecordName);
            var id = Database.Add(record);
            record.OwnerId = ObjectId;
            Records.Add(id);
            return id;
        }
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class RegAppTable : SymbolTable { }
    public class LayerTableRecord : SymbolTableRecord { }
    public class RegAppTableRecord : SymbolTableRecord { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        internal List<ObjectId> Entities = new List<ObjectId>();

        public ObjectId AppendEntity(Entity entity)
        {
            var id = Database.Add(entity);
            entity.OwnerId = ObjectId;
            Entities.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => Entities.Where(id => id.IsValid && !id.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database db) => db.CurrentSpaceId;
    }

    public enum DxfCode : short
    {
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }

        internal static TypedValue Parse(string text)
        {
            var colon = text.IndexOf(':');
            return new TypedValue(short.Parse(text.Substring(0, colon)), text.Substring(colon + 1));
        }
    }

    public class ResultBuffer
    {
        private readonly List<TypedValue> _values;
        public ResultBuffer(params TypedValue[] values) { _values = values.ToList(); }
        public TypedValue[] AsArray() => _values.ToArray();

        /// <summary>Splits XData into one list per application, each starting with its 1001 name.</summary>
        internal static List<List<TypedValue>> Sections(TypedValue[] values)
        {
            var sections = new List<List<TypedValue>>();
            foreach (var value in values)
            {
                if (value.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                    sections.Add(new List<TypedValue>());
                sections.LastOrDefault()?.Add(value);
            }
            return sections;
        }
    }
}
