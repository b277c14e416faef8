// Stand-in for the host's runtime namespace: the plug-in interface, command attribute and errors.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(globalName) { }
        public string GlobalName { get; }
    }

    [Flags]
    public enum CommandFlags { Modal = 0, Session = 2 }

    public enum ErrorStatus { OK, NullObjectId, WasErased, KeyNotFound, DuplicateRecordName, InvalidInput, NotApplicable }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : base("e" + errorStatus) { ErrorStatus = errorStatus; }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByAci = 195 }

    public class Color
    {
        public short ColorIndex { get; private set; }
        public static Color FromColorIndex(ColorMethod method, short index) => new Color { ColorIndex = index };
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        /// <summary>The stand-in has no drawing window, so there is nothing to focus.</summary>
        public static void SetFocusToDwgView() { }
    }
}

// Namespaces the plug-ins name only in a using directive.
namespace Autodesk.AutoCAD.PlottingServices { public enum PlotType { Display } }
namespace Autodesk.Aec { public static class AecInfo { } }
namespace Autodesk.Aec.Geometry { public static class AecGeometryInfo { } }
namespace Autodesk.Civil.Runtime { public static class CivilRuntimeInfo { } }
