// Stand-in for the host's transient graphics: drawables shown over the drawing for a while, never
// part of it. The stand-in has no display, so each one added or erased is shown as a console line.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using StandIn;

namespace Autodesk.AutoCAD.Geometry
{
    public class IntegerCollection : List<int> { }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum TransientDrawingMode { DirectShortTerm }

    public class TransientManager
    {
        private static readonly string[] Colours = { "black", "red", "yellow", "green", "cyan", "blue", "magenta", "white" };
        private readonly List<Drawable> _shown = new List<Drawable>();

        public static TransientManager CurrentTransientManager { get; } = new TransientManager();

        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers)
        {
            _shown.Add(drawable);
            Show("added", drawable);
            return true;
        }

        public bool EraseTransient(Drawable drawable, IntegerCollection viewportNumbers)
        {
            if (!_shown.Remove(drawable))
                return false;
            Show("erased", drawable);
            return true;
        }

        /// <summary>"Transient added: red Polyline3d, 2 points from (x,y,z) to (x,y,z)".</summary>
        private static void Show(string what, Drawable drawable)
        {
            var text = drawable.GetType().Name;
            if (drawable is Entity entity)
                text = (entity.ColorIndex < Colours.Length ? Colours[entity.ColorIndex] : "colour " + entity.ColorIndex) + " " + text;
            if (drawable is Curve curve && curve.Path.Count > 0)
                text += $", {curve.Path.Count} points from {Format(curve.Path.First())} to {Format(curve.Path.Last())}";
            HostIO.Out.Write($"\nTransient {what}: {text}");
        }

        private static string Format(Point3d p) => string.Format(CultureInfo.InvariantCulture, "({0:0.000},{1:0.000},{2:0.000})", p.X, p.Y, p.Z);
    }
}
