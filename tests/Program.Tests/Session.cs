using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Runs the stand-in host over a test drawing with typed input, as a user would.</summary>
    public class Session
    {
        public string Output;
        public Database Database => Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

        public static string Drawing(string name) =>
            Path.Combine(Path.GetDirectoryName(new System.Uri(typeof(Session).Assembly.CodeBase).LocalPath), "drawings", name);

        /// <summary>Opens the drawing, loads the plug-ins, then runs the input lines as commands and answers.</summary>
        public static Session Run(string drawing, Assembly[] plugins, params string[] input)
        {
            HostIO.NewSession();
            var output = new StringWriter();
            HostIO.In = new StringReader(string.Join("\n", input) + "\n");
            HostIO.Out = output;
            var host = new Host();
            host.Open(Drawing(drawing));
            foreach (var plugin in plugins)
                host.Load(plugin);
            host.Run();
            return new Session { Output = output.ToString() };
        }

        /// <summary>Runs a session in which each message box is closed as soon as it shows; counts them.</summary>
        public static Session ClosingBoxes(out int shown, Func<Session> run)
        {
            var count = 0;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (o, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    count++;
                    box.Close();
                }
            };
            timer.Start();
            var s = run();
            timer.Dispose();
            shown = count;
            return s;
        }

        public T[] All<T>() => Database.Objects.OfType<T>().ToArray();
        public T Named<T>(string name) => All<T>().Single(o => (string)o.GetType().GetProperty("Name").GetValue(o) == name);
    }
}
