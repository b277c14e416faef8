using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Consulting.C3D.Barriers.Data
{
    /// <summary>
    /// The barrier XData: the settings kept on each alignment and the tag on the geometry a run
    /// builds, both under one registered application name.
    /// </summary>
    public static class XData
    {
        public const string XDataAppName = "C3D_BARRIERS";

        /// <summary>
        /// The tag on generated geometry, so a later run can find and erase it.
        /// </summary>
        public const string XDataValue = "BarrierGeometry";

        /// <summary>
        /// Writes the strings as the object's XData for appName, replacing what it had under that
        /// name, and registers the name in the drawing first when it is missing.
        /// </summary>
        public static void AddXDataToObject(DBObject dbObject, string appName, params string[] values)
        {
            var db = dbObject.Database;
            using (var ts = db.TransactionManager.StartTransaction())
            {
                var regAppTable = (RegAppTable)ts.GetObject(db.RegAppTableId, OpenMode.ForRead);
                if (!regAppTable.Has(appName))
                {
                    regAppTable.UpgradeOpen();
                    var regApp = new RegAppTableRecord { Name = appName };
                    regAppTable.Add(regApp);
                    ts.AddNewlyCreatedDBObject(regApp, true);
                }

                var obj = ts.GetObject(dbObject.ObjectId, OpenMode.ForWrite);
                obj.XData = new ResultBuffer(new[] { new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName) }
                    .Concat(values.Select(v => new TypedValue((int)DxfCode.ExtendedDataAsciiString, v))).ToArray());
                ts.Commit();
            }
        }

        /// <summary>
        /// The text after key in the object's first barrier XData string that starts with it, or ""
        /// when there is none.
        /// </summary>
        public static string ExtractXDataFromDbObject(string key, DBObject dbObject)
        {
            var text = dbObject.GetXDataForApplication(XDataAppName)?.AsArray()
                .Where(v => v.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                .Select(v => (string)v.Value).FirstOrDefault(v => v.StartsWith(key));
            return text == null ? "" : text.Substring(key.Length);
        }

        /// <summary>
        /// Erases what earlier runs built: every model space object that carries value under
        /// appName. Alignments keep their settings under the same name but never carry value.
        /// </summary>
        public static void EraseObjectsWithXData(string appName, string value)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            using (doc.LockDocument())
            using (var ts = db.TransactionManager.StartTransaction())
            {
                var modelSpace = (BlockTableRecord)ts.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                foreach (var id in modelSpace)
                {
                    var obj = ts.GetObject(id, OpenMode.ForRead);
                    var xdata = obj.GetXDataForApplication(appName);
                    if (xdata == null || !xdata.AsArray().Any(v => value.Equals(v.Value)))
                        continue;

                    obj.UpgradeOpen();
                    obj.Erase();
                }

                ts.Commit();
            }
        }
    }
}
