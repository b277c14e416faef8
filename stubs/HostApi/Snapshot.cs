// Stand-in plumbing: the state of every object in a database, so an uncommitted transaction can
// put it back. Database objects are copied field by field; references between them are kept.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Autodesk.AutoCAD.DatabaseServices;

namespace StandIn
{
    internal class Snapshot
    {
        private readonly Database _database;
        private readonly Dictionary<long, DBObject> _table;
        private readonly Dictionary<DBObject, DBObject> _copies = new Dictionary<DBObject, DBObject>();

        public Snapshot(Database database)
        {
            _database = database;
            _table = database.Table;
            var seen = new Dictionary<object, object>();
            foreach (var obj in _table.Values)
                _copies[obj] = (DBObject)Copy(obj, seen, true);
        }

        public void Restore()
        {
            _database.RestoreTable(_table);
            foreach (var pair in _copies)
                foreach (var field in Fields(pair.Key.GetType()))
                    field.SetValue(pair.Key, Copy(field.GetValue(pair.Value), new Dictionary<object, object>(), false));
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return field;
        }

        /// <summary>
        /// A deep copy of value. Database objects other than the root, databases and delegates are
        /// shared, not copied.
        /// </summary>
        internal static object Copy(object value, Dictionary<object, object> seen, bool root)
        {
            if (value == null || value is string || value is Type || value is Delegate || value is Database)
                return value;
            var type = value.GetType();
            if (type.IsValueType || (!root && value is DBObject))
                return value;
            if (seen.TryGetValue(value, out var done))
                return done;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                seen[value] = copy;
                for (var i = 0; i < array.Length; i++)
                    copy.SetValue(Copy(array.GetValue(i), seen, false), i);
                return copy;
            }
            var result = FormatterServices.GetUninitializedObject(type);
            seen[value] = result;
            foreach (var field in Fields(type))
                field.SetValue(result, Copy(field.GetValue(value), seen, false));
            return result;
        }
    }
}
