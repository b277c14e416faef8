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
        public string GlobalName { get; }
    }

    public enum ErrorStatus { NullObjectId = 1, WasErased, KeyNotFound, DuplicateRecordName, InvalidInput }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : base("e" + errorStatus) { }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { }
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public class Color { }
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
namespace Autodesk.AutoCAD.PlottingServices { public enum PlotType { } }
namespace Autodesk.Aec { public static class AecInfo { } }
namespace Autodesk.Aec.Geometry { public static class AecGeometryInfo { } }
namespace Autodesk.Civil.Runtime { public static class CivilRuntimeInfo { } }
