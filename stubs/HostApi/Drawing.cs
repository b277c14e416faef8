// Stand-in for the host's drawing file: a plain text file, one object a line, "Kind key=value ...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

[assembly: InternalsVisibleTo("Program.Tests")]

namespace StandIn
{
    /// <summary>Where the host reads answers to prompts and writes what the commands print.</summary>
    public static class HostIO
    {
        public static TextReader In = Console.In;
        public static TextWriter Out = Console.Out;

        /// <summary>Closes every document and forgets the handlers plug-ins added, for a new session.</summary>
        public static void NewSession() => Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Reset();

        /// <summary>Reads the next input line; input not typed at a terminal is echoed, so a transcript reads as a session.</summary>
        public static string ReadLine()
        {
            var line = In.ReadLine();
            if (In != Console.In || Console.IsInputRedirected)
                Out.WriteLine(line ?? "");
            else if (line == null)
                Out.WriteLine();
            return line;
        }
    }

    /// <summary>One line of a drawing file: the object's kind and its fields in order.</summary>
    public class Record
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        public Record(string kind, Database database) { Kind = kind; Database = database; }
        public string Kind { get; }
        public Database Database { get; }

        public string Get(string key) => _fields.Where(f => f.Key == key).Select(f => f.Value).FirstOrDefault();
        public void Set(string key, object value)
        {
            if (value != null)
                _fields.Add(new KeyValuePair<string, string>(key, Format(value)));
        }

        public double GetDouble(string key, double fallback = 0) => Get(key) == null ? fallback : ParseDouble(Get(key));
        public bool GetBool(string key) => Get(key) == "true";
        public T GetEnum<T>(string key, T fallback) where T : struct => Get(key) == null ? fallback : (T)Enum.Parse(typeof(T), Get(key));
        public ObjectId GetId(string key) => Get(key) == null ? ObjectId.Null : Id(Get(key));
        public ObjectIdCollection GetIds(string key) =>
            new ObjectIdCollection((Get(key) ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Id));
        public Point3d GetPoint(string key) => ParsePoint(Get(key) ?? "0,0,0");
        public List<Point3d> GetPoints(string key) =>
            (Get(key) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(ParsePoint).ToList();

        private ObjectId Id(string handle) => new ObjectId(Database, long.Parse(handle));

        public static double ParseDouble(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>"x,y" or "x,y,z"; a missing z is 0.</summary>
        public static Point3d ParsePoint(string text)
        {
            var parts = text.Split(',').Select(p => ParseDouble(p.Trim())).ToArray();
            if (parts.Length < 2 || parts.Length > 3)
                throw new FormatException("Not a point: " + text);
            return new Point3d(parts[0], parts[1], parts.Length > 2 ? parts[2] : 0);
        }

        public static string Format(object value)
        {
            switch (value)
            {
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case bool b: return b ? "true" : "false";
                case ObjectId id: return id.IsNull ? "0" : id.Handle.ToString();
                case Point3d p: return Format(p.X) + "," + Format(p.Y) + "," + Format(p.Z);
                case IEnumerable<Point3d> points: return string.Join(";", points.Select(p => Format(p)));
                case IEnumerable<ObjectId> ids: return string.Join(",", ids.Select(i => Format(i)));
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder(Kind);
            foreach (var field in _fields.OrderBy(f => f.Key == "id" ? 0 : f.Key == "name" ? 1 : 2))
                sb.Append(' ').Append(field.Key).Append('=').Append(Quote(field.Value));
            return sb.ToString();
        }

        private static string Quote(string value)
        {
            if (value.Length > 0 && value.All(c => c > ' ' && c != '"' && c != '\\'))
                return value;
            var sb = new StringBuilder("\"");
            foreach (var c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\v': sb.Append("\\v"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.Append('"').ToString();
        }

        public static Record Parse(string line, Database database)
        {
            var pos = 0;
            string Word()
            {
                var sb = new StringBuilder();
                while (pos < line.Length && line[pos] != ' ' && line[pos] != '=')
                    sb.Append(line[pos++]);
                return sb.ToString();
            }
            string Value()
            {
                if (pos >= line.Length || line[pos] != '"')
                {
                    var start = pos;
                    while (pos < line.Length && line[pos] != ' ')
                        pos++;
                    return line.Substring(start, pos - start);
                }
                var sb = new StringBuilder();
                for (pos++; pos < line.Length && line[pos] != '"'; pos++)
                {
                    if (line[pos] == '\\' && pos + 1 < line.Length)
                    {
                        var c = line[++pos];
                        sb.Append(c == 'n' ? '\n' : c == 'v' ? '\v' : c);
                    }
                    else
                        sb.Append(line[pos]);
                }
                pos++;
                return sb.ToString();
            }

            var record = new Record(Word(), database);
            while (pos < line.Length)
            {
                if (line[pos] == ' ') { pos++; continue; }
                var key = Word();
                if (pos >= line.Length || line[pos] != '=')
                    throw new FormatException("Expected key=value in: " + line);
                pos++;
                record._fields.Add(new KeyValuePair<string, string>(key, Value()));
            }
            return record;
        }
    }

    /// <summary>Reads and writes the stand-in drawing format.</summary>
    public static class DrawingFile
    {
        private static readonly Dictionary<string, Type> Kinds = typeof(DBObject).Assembly.GetTypes()
            .Where(t => typeof(DBObject).IsAssignableFrom(t) && !t.IsAbstract)
            .ToDictionary(t => t.Name, t => t);

        public static Database Load(string path)
        {
            var db = new Database { Filename = Path.GetFullPath(path) };
            var number = 0;
            foreach (var raw in File.ReadAllLines(path))
            {
                number++;
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                try
                {
                    Load(Record.Parse(line, db));
                }
                catch (Exception ex) when (!(ex is InvalidDataException))
                {
                    throw new InvalidDataException($"{path}:{number}: {ex.Message}", ex);
                }
            }
            Autodesk.Civil.ApplicationServices.CivilDocument.AddTemplateDefaults(db);
            return db;
        }

        private static void Load(Record record)
        {
            if (!Kinds.TryGetValue(record.Kind, out var type))
                throw new InvalidDataException("Unknown kind: " + record.Kind);
            var db = record.Database;
            var handle = long.Parse(record.Get("id") ?? "0");
            var obj = handle == 0 ? null : db.Find(handle);
            if (obj == null)
            {
                obj = (DBObject)Activator.CreateInstance(type, true);
                obj.Read(record);
                var owner = record.GetId("owner");
                if (obj is Entity entity)
                {
                    var block = (BlockTableRecord)(owner.IsNull ? db.CurrentSpaceId : owner).GetObject(OpenMode.ForWrite);
                    db.Add(entity, handle);
                    entity.OwnerId = block.ObjectId;
                    block.Entities.Add(entity.ObjectId);
                }
                else if (obj is SymbolTableRecord tableRecord)
                {
                    var tableId = obj is BlockTableRecord ? db.BlockTableId : obj is LayerTableRecord ? db.LayerTableId : db.RegAppTableId;
                    var table = (SymbolTable)tableId.GetObject(OpenMode.ForWrite);
                    db.Add(tableRecord, handle);
                    tableRecord.OwnerId = tableId;
                    table.Records.Add(tableRecord.ObjectId);
                }
                else
                {
                    db.Add(obj, handle);
                }
            }
            else
            {
                obj.Read(record);
            }
        }

        public static void Save(Database db, string path)
        {
            var lines = new List<string> { "# Stand-in drawing, written by SAVEAS" };
            foreach (var obj in db.Objects)
            {
                // A 3D polyline's vertex objects are written as its points.
                if (obj is SymbolTable || obj is PolylineVertex3d || obj.ObjectId == db.CurrentSpaceId)
                    continue;
                var record = new Record(obj.GetType().Name, db);
                record.Set("id", obj.Handle.Value);
                if (obj is Entity && obj.OwnerId != db.CurrentSpaceId && !obj.OwnerId.IsNull)
                    record.Set("owner", obj.OwnerId);
                obj.Write(record);
                lines.Add(record.ToString());
            }
            File.WriteAllLines(path, lines);
            db.Filename = Path.GetFullPath(path);
        }
    }
}
