/*
 * Tests BarrierData.ProcessBarriers directly on drawings opened in a host session. Each test
 * builds the dialog's rows from every alignment and marks Road as a barrier with fixed post,
 * terminal and layer names. It runs the process while capturing command-line output, then inspects
 * the database. Built objects are found by the XData tag the process writes, so other objects in
 * the drawing do not count. Variant drawings come from dropping or rewriting lines of barriers.txt
 * in a temporary file.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Consulting.C3D.Barriers;
using Autodesk.Consulting.C3D.Barriers.Data;
using StandIn;
using Xunit;

namespace Program.Tests
{
    // The Commands class (and so the Barriers dialog) cannot load under Mono: these tests hand
    // ProcessBarriers the rows the dialog would, over the drawing the host opened.
    public class BarriersTests
    {
        /// <summary>
        /// Road runs from x=10 to x=20 on y=0 (points=10,0;20,0 in barriers.txt), so a spacing of
        /// 2.5 puts posts and cable vertices at these five x values, both ends included.
        /// </summary>
        private static readonly double[] Stations = { 10, 12.5, 15, 17.5, 20 };

        /// <summary>
        /// Loads the Barriers assembly and runs no command; the tests call the process themselves.
        /// </summary>
        private static Session Open(string drawing = "barriers.txt") =>
            Session.Run(drawing, new[] { typeof(BarrierData).Assembly });

        /// <summary>barriers.txt without the lines that start with the given text.</summary>
        private static string Without(string line)
        {
            // The filter is a prefix match on whole lines, so one prefix can drop several objects,
            // as Without("BlockReference") does.
            var path = Path.GetTempFileName();
            File.WriteAllLines(path, File.ReadAllLines(Session.Drawing("barriers.txt")).Where(l => !l.StartsWith(line)));
            return path;
        }

        /// <summary>The dialog's rows, with Road made a barrier of the given type.</summary>
        private static ObservableCollection<Barrier> Rows(Session s, BarrierType type, double spacing = 2.5)
        {
            // Rows start from GetBarrierData for every alignment, as the dialog's do; rows other
            // than Road keep what that call returned, so Ramp stays off unless a test turns it on.
            var rows = new ObservableCollection<Barrier>(s.All<Alignment>().Select(BarrierData.GetBarrierData));
            var road = rows.Single(r => r.Alignment == "Road");
            road.IsBarrier = true;
            road.Type = type;
            road.Post = "POST";
            road.PostSpacing = spacing;
            road.TerminalLead = "LEAD";
            road.TerminalTrail = "TRAIL";
            road.Layer = "Barrier";
            return rows;
        }

        /// <summary>Runs the process; gives what it wrote to the command line.</summary>
        private static string Process(ObservableCollection<Barrier> rows)
        {
            // Redirecting HostIO.Out captures the messages the process writes; an empty string
            // means it reported nothing.
            var output = new StringWriter();
            HostIO.Out = output;
            BarrierData.ProcessBarriers(rows);
            return output.ToString();
        }

        /// <summary>
        /// An object counts as built only if its XData for the plug-in's application holds the
        /// marker value; the null-conditional with == true makes objects without that XData count
        /// as not built.
        /// </summary>
        private static bool Tagged(DBObject o) =>
            o.GetXDataForApplication(XData.XDataAppName)?.AsArray().Any(v => XData.XDataValue.Equals(v.Value)) == true;

        private static DBObject[] Built(Database db) => db.Objects.Where(Tagged).ToArray();

        /// <summary>
        /// The types that the tests expect to find nowhere in the database after processing.
        /// </summary>
        private static bool Helper(DBObject o) => o is FeatureLine || o is Polyline || o is Polyline3d || o is Circle;

        /// <summary>Each cable's height above the ground z0 + slope * x, lowest first.</summary>
        private static double[] CableHeights(Database db, double z0, double slope) =>
            db.Objects.OfType<Solid3d>().Select(c => c.SweepPath.Select(p => Math.Round(p.Z - z0 - slope * p.X, 6)).Distinct().Single())
                .OrderBy(h => h).ToArray();

        /// <summary>
        /// Terminal names sorted, so the comparison does not depend on insertion order.
        /// </summary>
        private static string[] Terminals(Database db) =>
            Built(db).OfType<BlockReference>().Select(r => r.Name).Where(n => n != "POST").OrderBy(n => n).ToArray();

        [Fact]
        public void WireRopeIsBuiltOnTheBarrSurfaceWithPostsAndTerminals()
        {
            var s = Open();
            Assert.Equal("", Process(Rows(s, BarrierType.WireRope)));
            var db = s.Database;

            // The sloping surface's corners rise from z=10 at x=0 to z=20 at x=100, giving the
            // ground 10 + 0.1x; the four cables sit 0.48 to 0.72 above it in steps of 0.08.
            Assert.Equal(new[] { 0.48, 0.56, 0.64, 0.72 }, CableHeights(db, 10, 0.1));
            Assert.All(db.Objects.OfType<Solid3d>(), c => Assert.Equal(Stations, c.SweepPath.Select(p => p.X)));
            var refs = Built(db).OfType<BlockReference>().ToArray();
            Assert.Equal(Stations, refs.Where(r => r.Name == "POST").Select(r => r.Position.X));
            // Post heights are 10 + 0.1x at each station, so posts stand on the surface; the lead
            // and trail stand at Road's ends at the same ground height.
            Assert.Equal(new[] { 11, 11.25, 11.5, 11.75, 12 }, refs.Where(r => r.Name == "POST").Select(r => Math.Round(r.Position.Z, 6)));
            Assert.Equal(new[] { 10, 0, 11.0 }, refs.Where(r => r.Name == "LEAD").Select(r => r.Position).Select(p => new[] { p.X, p.Y, p.Z }).Single());
            Assert.Equal(new[] { 20, 0, 12.0 }, refs.Where(r => r.Name == "TRAIL").Select(r => r.Position).Select(p => new[] { p.X, p.Y, p.Z }).Single());
            // 4 cables, 5 posts, 2 terminals, all on the barrier's layer; Ramp is not marked.
            Assert.Equal(11, Built(db).Length);
            Assert.All(Built(db), o => Assert.Equal("Barrier", ((Autodesk.AutoCAD.DatabaseServices.Entity)o).Layer));
            Assert.DoesNotContain(db.Objects, Helper);
        }

        [Fact]
        public void TerminalsPitchAlongTheGradeOfANorthboundLine()
        {
            var drawing = Path.GetTempFileName();
            // Swapping x and y in the surface corners and in Road's points turns the drawing, so
            // Road runs north from (0,10) to (0,20) up the same 10% grade.
            File.WriteAllText(drawing, File.ReadAllText(Session.Drawing("barriers.txt"))
                .Replace("0,-20,10;100,-20,20;100,20,20;0,-20,10;100,20,20;0,20,10", "-20,0,10;-20,100,20;20,100,20;-20,0,10;20,100,20;20,0,10")
                .Replace("points=10,0;20,0", "points=0,10;0,20"));
            var s = Open(drawing);
            Process(Rows(s, BarrierType.WireRope));
            // The lead looks up the 10% grade, the trail back down it.
            Assert.Equal(new[] { 0, 0.995037, 0.099504, 0, -0.995037, -0.099504 },
                new[] { "LEAD", "TRAIL" }.Select(n => Built(s.Database).OfType<BlockReference>().Single(r => r.Name == n).Direction)
                .SelectMany(d => new[] { d.X, d.Y, d.Z }).Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void RailAndThrieAreOneSolidWithTheProfileTurnedUnlessFlipped()
        {
            var s = Open();
            var rows = Rows(s, BarrierType.RailLeft);
            var ramp = rows.Single(r => r.Alignment == "Ramp");
            ramp.IsBarrier = true;
            ramp.Type = BarrierType.ThrieRight;
            Assert.Equal("", Process(rows));

            // Keys are each solid's first sweep x: Road's sweep starts at 10 and Ramp's at 30,
            // which tells the two apart.
            var solids = s.All<Solid3d>().ToDictionary(c => c.SweepPath[0].X);
            Assert.Equal(new double[] { 10, 30 }, solids.Keys.OrderBy(x => x));
            // Road runs east, so its section is turned half a turn; Ramp runs west and keeps it.
            Assert.Equal(new[] { -0.081, -0.3689 }, new[] { Math.Round(solids[10].Profile[0].X, 6), Math.Round(solids[10].Profile[0].Y, 6) });
            Assert.Equal(new[] { -0.081, 0.299 }, new[] { solids[30].Profile[0].X, solids[30].Profile[0].Y });
            // Ramp's stations run from 30 down to 20 in steps of 2.5, following its westward
            // direction.
            Assert.Equal(new[] { 30, 27.5, 25, 22.5, 20 }, solids[30].SweepPath.Select(p => p.X));
        }

        [Fact]
        public void GetBarrierDataGivesDefaultsThenTheSavedSettingsUnderTheLiveName()
        {
            var s = Open();
            var road = s.Named<Alignment>("Road");
            // Before any run, Road has the defaults: not a barrier, wire rope, 2.5 spacing, empty
            // block names and layer 0.
            var b = BarrierData.GetBarrierData(road);
            Assert.Equal(("Road", false, BarrierType.WireRope, "", 2.5, "", "", "0"),
                (b.Alignment, b.IsBarrier, b.Type, b.Post, b.PostSpacing, b.TerminalLead, b.TerminalTrail, b.Layer));

            Process(Rows(s, BarrierType.ThrieLeft, 4));
            // Renaming after the run shows the settings stay with the alignment object, in its
            // XData, and not with its name.
            road.Name = "Main Road";
            b = BarrierData.GetBarrierData(road);
            Assert.Equal(("Main Road", true, BarrierType.ThrieLeft, "POST", 4.0, "LEAD", "TRAIL", "Barrier"),
                (b.Alignment, b.IsBarrier, b.Type, b.Post, b.PostSpacing, b.TerminalLead, b.TerminalTrail, b.Layer));
        }

        [Fact]
        public void WithoutABarrSurfaceTheOnlySurfaceIsUsed()
        {
            // With the surface of id 21 removed, the cables sit at the same heights above a flat
            // z=100, so the remaining surface is used.
            var s = Open(Without("TinSurface id=21"));
            Assert.Equal("", Process(Rows(s, BarrierType.WireRope)));
            Assert.Equal(new[] { 0.48, 0.56, 0.64, 0.72 }, CableHeights(s.Database, 100, 0));
        }

        [Fact]
        public void TerminalsAreBuiltFromTheirBlockDefinitionsAlsoOnARerun()
        {
            // With no block references in the drawing, terminals must come from block definitions;
            // the second run must still end with exactly one LEAD and one TRAIL.
            var s = Open(Without("BlockReference"));
            Process(Rows(s, BarrierType.WireRope));
            Process(Rows(s, BarrierType.WireRope));
            Assert.Equal(new[] { "LEAD", "TRAIL" }, Terminals(s.Database));
        }

        [Fact]
        public void ASweepThatFailsIsReportedAndMakesNoSolid()
        {
            var drawing = Path.GetTempFileName();
            // Making Road's two points equal gives a zero-length path, so every sweep fails.
            File.WriteAllText(drawing, File.ReadAllText(Session.Drawing("barriers.txt")).Replace("points=10,0;20,0", "points=10,0;10,0"));
            var s = Open(drawing);
            foreach (var type in new[] { BarrierType.WireRope, BarrierType.RailLeft })
            {
                // The cable sweep and the rail sweep both give this message, and no solid is left
                // after either attempt.
                Assert.Equal("Error. The sweep path has no length.", Process(Rows(s, type)));
                Assert.Empty(s.All<Solid3d>());
            }
        }

        [Fact]
        public void ASpacingOfZeroBuildsNothingButKeepsTheSettings()
        {
            var s = Open();
            // A zero spacing gives no message and builds no posts, cables or terminals, yet Road's
            // XData still records the spacing as 0.
            Assert.Equal("", Process(Rows(s, BarrierType.WireRope, 0)));
            Assert.Empty(Built(s.Database));
            Assert.DoesNotContain(s.Database.Objects, Helper);
            Assert.Equal("0", XData.ExtractXDataFromDbObject("PostSpacing:", s.Named<Alignment>("Road")));
        }

        [Fact]
        public void ARerunReplacesTheEarlierBarrier()
        {
            var s = Open();
            Process(Rows(s, BarrierType.WireRope));
            // The rail replaces the wire rope: one solid, five posts and two terminals make eight
            // built objects.
            Assert.Equal("", Process(Rows(s, BarrierType.RailRight)));
            Assert.Single(s.All<Solid3d>());
            Assert.Equal(8, Built(s.Database).Length);
            Assert.Equal(new[] { "LEAD", "TRAIL" }, Terminals(s.Database));
            // This count includes untagged references, so it would rise if the first run's
            // terminals stayed in the drawing without their tag.
            Assert.Equal(4, s.All<BlockReference>().Count(r => r.Name != "POST"));
        }
    }
}
