// Stand-in for the host's application, documents and command-line editor. Prompts read the host's
// input lines; messages go to its output.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using StandIn;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
    }

    public enum DocumentLockMode { ProtectedAutoWrite = 20 }

    public class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; set; }
        public event DocumentCollectionEventHandler DocumentCreated;

        /// <summary>
        /// Opens a stand-in drawing file and makes it the active document. As in the host,
        /// DocumentCreated is raised before the new document becomes the active one.
        /// </summary>
        public Document Open(string fileName)
        {
            var document = new Document(DrawingFile.Load(fileName));
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(document));
            MdiActiveDocument = document;
            return document;
        }

        internal void Reset()
        {
            MdiActiveDocument = null;
            DocumentCreated = null;
        }
    }

    public class Document
    {
        internal Document(Database database)
        {
            Database = database;
            Editor = new Editor(this);
        }

        public Database Database { get; }
        public Editor Editor { get; }
        public string Name => Database.Filename;
        public DocumentLock LockDocument() => new DocumentLock();
        public DocumentLock LockDocument(DocumentLockMode lockMode, string globalCommandName, string localCommandName, bool promptIfFails) => new DocumentLock();
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable { }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, OK = 5100, Cancel = -5002 }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        internal readonly List<KeyValuePair<Type, bool>> AllowedClasses = new List<KeyValuePair<Type, bool>>();
        internal string RejectMessage = "";
        public PromptEntityOptions(string message) : base(message) { }
        public void SetRejectMessage(string message) { RejectMessage = message; }
        public void AddAllowedClass(Type type, bool exactMatch) => AllowedClasses.Add(new KeyValuePair<Type, bool>(type, exactMatch));
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status) { Status = status; }
        public PromptStatus Status { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id, Point3d picked) : base(status) { ObjectId = id; PickedPoint = picked; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status) { Value = value; }
        public Point3d Value { get; }
    }

    public class Editor
    {
        internal Editor(ApplicationServices.Document document) { Document = document; }
        public ApplicationServices.Document Document { get; }
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        public void WriteMessage(string message, params object[] parameter) =>
            HostIO.Out.Write(parameter.Length == 0 ? message : string.Format(message, parameter));

        /// <summary>The stand-in has no display to redraw.</summary>
        public void Regen() { }

        /// <summary>
        /// Reads "handle-or-name [@x,y[,z]]": an object by its handle, or the first entity with that
        /// name, and the picked point. An empty line or the end of input cancels.
        /// </summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                WriteMessage(options.Message);
                var line = HostIO.ReadLine()?.Trim();
                if (string.IsNullOrEmpty(line))
                    return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null, Point3d.Origin);
                var at = line.IndexOf('@');
                var key = (at < 0 ? line : line.Substring(0, at)).Trim();
                var picked = at < 0 ? Point3d.Origin : StandIn.Record.ParsePoint(line.Substring(at + 1).Trim());
                var entity = Document.Database.Objects.OfType<Entity>().FirstOrDefault(e => e.Handle.ToString() == key)
                    ?? Document.Database.Objects.OfType<Entity>().FirstOrDefault(e =>
                        string.Equals(e.GetType().GetProperty("Name")?.GetValue(e) as string, key, StringComparison.OrdinalIgnoreCase));
                if (entity == null)
                {
                    WriteMessage("\n*Invalid selection*");
                    continue;
                }
                if (options.AllowedClasses.Count > 0 && !options.AllowedClasses.Any(c => c.Key.IsInstanceOfType(entity)))
                {
                    WriteMessage(options.RejectMessage);
                    continue;
                }
                return new PromptEntityResult(PromptStatus.OK, entity.ObjectId, picked);
            }
        }

        /// <summary>Reads "x,y[,z]". An empty line gives None where allowed, else Cancel.</summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                WriteMessage(options.Message);
                var line = HostIO.ReadLine()?.Trim();
                if (string.IsNullOrEmpty(line))
                    return new PromptPointResult(options.AllowNone && line != null ? PromptStatus.None : PromptStatus.Cancel, Point3d.Origin);
                try
                {
                    return new PromptPointResult(PromptStatus.OK, StandIn.Record.ParsePoint(line));
                }
                catch (FormatException)
                {
                    WriteMessage("\nInvalid point.");
                }
            }
        }
    }
}
