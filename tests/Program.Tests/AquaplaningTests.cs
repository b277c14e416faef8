/*
 * Drives the Aquaplaning command end to end in a host session. Each test copies the sample drawing
 * into a fresh temporary folder, points the plug-in's settings file there and resets the plug-in's
 * static state. It then runs the command with a script of input lines and checks the printed text:
 * control values, warnings and transient graphics. Where relevant it also checks the XML settings
 * or the Excel report that the run wrote. xUnit makes a new instance for every test, so the
 * constructor's resets run before each one, and Dispose removes everything the test wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Autodesk.Consulting.C3D.Aquaplaning;
using Autodesk.Consulting.C3D.Aquaplaning.XML;
using ClosedXML.Excel;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The Aquaplaning command and its form, driven through the host stand-in: each input line
    /// after the command clicks a control or types into one (see stubs/HostApi/Dialogs.cs).
    /// </summary>
    public class AquaplaningTests : IDisposable
    {
        /// <summary>
        /// A GUID-named folder under the temp path gives each test instance its own drawing copy,
        /// settings file and report, so tests do not read one another's files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "aquaplaning-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The plug-in files settings under this full path, as the assertions comparing each saved
        /// DrawingName with it show.
        /// </summary>
        private string Drawing => Path.Combine(_folder, "aquaplaning.txt");
        private string Settings => Path.Combine(_folder, "Aquaplaning.xml");

        // Picks the start point, then the corridor's edge line (Y=1) as the terminator.
        private static readonly string[] PointAndEdge = { "btnPoint", "5,7", "", "btnTerminator", "Main @10,1.5" };

        /// <summary>A new host session: the plug-in's statics start as in a new process, the settings file in a folder of the test's own.</summary>
        public AquaplaningTests()
        {
            Directory.CreateDirectory(_folder);
            // Copying keeps the shared sample intact, which matters because one test rewrites this
            // copy's coordinates in place.
            File.Copy(Session.Drawing("aquaplaning.txt"), Drawing);
            // Points the plug-in's settings at the test folder; without this every test would read
            // and write one settings file.
            XMLUtils.xmlFileName = Settings;
            // Also clears the in-memory drawing list, so entries loaded or saved by an earlier
            // test in this process are not seen.
            XMLUtils.dwgs = new List<DrawingXML>();
            // Static form state survives between tests in one process, so feature-line points from
            // an earlier pick are dropped here.
            frmDrip.ptListFeatureline = null;
            // A non-zero counter makes the command open no form, as
            // CommandOpensNoSecondFormWhileOneIsOpen shows, so each test must start at 0.
            Commands.counter = 0;
        }

        /// <summary>
        /// Deletes the folder recursively, taking the drawing copy, the settings file and any
        /// workbook with it.
        /// </summary>
        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Loads the plug-in's assembly into a new session on the copied drawing and feeds it the
        /// Aquaplaning command, then the given input lines.
        /// </summary>
        private Session Run(params string[] input) =>
            Session.Run(Drawing, new[] { typeof(Commands).Assembly }, new[] { "Aquaplaning" }.Concat(input).ToArray());

        private static string[] With(params string[] input) => PointAndEdge.Concat(input).ToArray();

        /// <summary>
        /// Deserializes the whole list of drawings; it throws if the file was never written, so
        /// calling it also checks that the file exists.
        /// </summary>
        private List<DrawingXML> Saved()
        {
            using (var reader = new StreamReader(Settings))
                return (List<DrawingXML>)new XmlSerializer(typeof(List<DrawingXML>)).Deserialize(reader);
        }

        /// <summary>
        /// Written before Run, so the form finds these entries as if an earlier session had saved
        /// them.
        /// </summary>
        private void Save(params DrawingXML[] drawings)
        {
            using (var writer = new StreamWriter(Settings))
                new XmlSerializer(typeof(List<DrawingXML>)).Serialize(writer, drawings.ToList());
        }

        /// <summary>
        /// The expected flow path length from 5,7 to the edge line, about 6.462 m; it appears to
        /// three decimals in the Calcs1 label and is compared to six places in the report.
        /// </summary>
        private static readonly double ToEdge = Math.Sqrt(2.4 * 2.4 + 6 * 6);

        [Fact]
        public void CommandOpensTheFormWithTheTinSurfacesAndDefaultsAndWritesANewSettingsFile()
        {
            // With no input the form only opens, yet its initial values are printed and the
            // settings file already holds a single entry for this drawing.
            var s = Run();
            Assert.Contains("cmbSurface: Road (Road, Valley)", s.Output);
            Assert.Contains("txtTextureDepth: 1.5", s.Output);
            Assert.Contains("txtIntensity: 50", s.Output);
            Assert.Contains("cmbDesignSpeed: 100", s.Output);
            Assert.Contains("txtLimit: 4", s.Output);
            Assert.Equal(Drawing, Saved().Single().DrawingName);
            Assert.Equal(0, Commands.counter);
        }

        [Fact]
        public void CommandOpensNoSecondFormWhileOneIsOpen()
        {
            // Pretends a form is already open; the command then prints no control values at all.
            Commands.counter = 1;
            var s = Run();
            Assert.DoesNotContain("cmbSurface", s.Output);
        }

        [Fact]
        public void FormRestoresTheDrawingsSavedInputsAndDerivesTheLimit()
        {
            // Only the entry whose DrawingName matches the open drawing may be loaded; the other
            // drawing's intensity of 99 must not appear.
            Save(new DrawingXML { DrawingName = "other.dwg", Intensity = "99" },
                new DrawingXML { DrawingName = Drawing, XCoord = "5.000", YCoord = "7.000", Intersection = "2", TextureDepth = "0.8", Intensity = "25", DesignSpeed = "60", Limit = "4" });
            var s = Run();
            // txtLimit shows 5 although the saved Limit is 4: the form derives the limit from the
            // 60 design speed and unticked friction instead of restoring it.
            foreach (var shown in new[] { "txtCoordX: 5.000", "txtIntersection: 2", "txtTextureDepth: 0.8", "txtIntensity: 25", "cmbDesignSpeed: 60", "chkFriction: false", "txtLimit: 5" })
                Assert.Contains(shown, s.Output);
        }

        [Fact]
        public void DrawingNotYetInTheSettingsFileGetsTheDefaultsAndIsAddedOnDrip()
        {
            Save(new DrawingXML { DrawingName = "other.dwg", Intensity = "99" });
            // The form opens with the default intensity of 50, not the other drawing's 99; Drip
            // then appends this drawing after the existing entry and leaves that entry untouched.
            var s = Run(With("txtIntensity=10", "btnDrip"));
            Assert.Contains("txtIntensity: 50", s.Output);
            var saved = Saved();
            Assert.Equal(new[] { "other.dwg", Drawing }, saved.Select(d => d.DrawingName));
            Assert.Equal("99", saved[0].Intensity);
            Assert.Equal("10", saved[1].Intensity);
            Assert.Equal("", saved[1].Terminator);
        }

        [Fact]
        public void AnUnreadableSettingsFileIsReportedAndTheFormOpensWithTheDefaults()
        {
            File.WriteAllText(Settings, "<broken");
            // ClosingBoxes counts and dismisses the message boxes shown during the run; exactly
            // one reports the broken file, and Drip then replaces it with a single valid entry.
            var s = Session.ClosingBoxes(out var shown, () => Run(With("btnDrip")));
            Assert.Equal(1, shown);
            Assert.Contains("txtIntensity: 50", s.Output);
            Assert.Equal(Drawing, Saved().Single().DrawingName);
        }

        [Fact]
        public void LimitIsFiveBelowEightyWithoutHighFrictionElseFour()
        {
            // The five values are the limit on opening at speed 100 (4), then after 70 (5),
            // ticking friction (4), unticking it (5) and 80 (4, as 80 is not below 80); the exact
            // string means the final tick, which leaves 4, prints no new limit.
            var s = Run("cmbDesignSpeed=70", "chkFriction=true", "chkFriction=false", "cmbDesignSpeed=80", "chkFriction=true");
            Assert.Equal("4 5 4 5 4", string.Join(" ", Regex.Matches(s.Output, @"txtLimit: (\d)").Cast<Match>().Select(m => m.Groups[1].Value)));
        }

        [Fact]
        public void SurfaceBoxPicksTheTinAndThePathRunsDownTheValleyToItsEnd()
        {
            // Choosing Valley before picking makes the path follow that surface: four points from
            // the pick down to (20,4).
            var s = Run("cmbSurface=Valley", "btnPoint", "2,7", "");
            Assert.Contains("Transient added: blue Polyline3d, 4 points from (2.000,7.000,10.110) to (20.000,4.000,9.600)", s.Output);
        }

        [Fact]
        public void PickPointTracesAPathFromEachPointUntilAnEmptyLineWithARedCrossOffTheSurface()
        {
            // 5,7 lies on the surface and draws a blue path; 30,5 lies off it, so that path is
            // erased and a red cross marks the miss, made of two 2-point lines whose ends lie 1
            // unit from the pick in x and y.
            var s = Run("btnPoint", "5,7", "30,5", "");
            var added = "Transient added: blue Polyline3d, 3 points from (5.000,7.000,10.125) to (7.800,0.000,9.922)";
            Assert.Contains(added, s.Output);
            Assert.Contains(added.Replace("added", "erased"), s.Output);
            Assert.Contains("Transient added: red Polyline3d, 2 points from (29.000,4.000,0.000) to (31.000,6.000,0.000)", s.Output);
            Assert.Contains("Transient added: red Polyline3d, 2 points from (29.000,6.000,0.000) to (31.000,4.000,0.000)", s.Output);
            // The coordinate boxes take the last pick even though it was off the surface.
            Assert.Contains("txtCoordX: 30.000", s.Output);
            // The same surface at real-world coordinates gives the same path, moved.
            File.WriteAllText(Drawing, Regex.Replace(File.ReadAllText(Drawing), @"(?<=[=;])(\d+),(\d+),", m => $"{512000 + int.Parse(m.Groups[1].Value)},{6934000 + int.Parse(m.Groups[2].Value)},"));
            s = Run("btnPoint", "512005,6934007", "");
            Assert.Contains("Transient added: blue Polyline3d, 3 points from (512005.000,6934007.000,10.125) to (512007.800,6934000.000,9.922)", s.Output);
        }

        [Fact]
        public void PickTerminatorNamesTheSiteFeatureLineOrTheCorridorFeatureLineNearestThePick()
        {
            // Kerb @10,3 picks a site feature line, shown as owner->name; the picks on the Main
            // corridor at y=5 and y=2 choose different corridor feature lines by nearness.
            var s = Run("btnTerminator", "Kerb @10,3", "btnTerminator", "Main @10,5", "btnTerminator", "Main @10,2");
            Assert.Equal(new[] { "Drainage->Kerb", "Main->Crown", "Main->ETW" },
                Regex.Matches(s.Output, @"txtTerminator: (\S+)").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void DripShowsTheResultGreenWithinTheLimitAndRedOverItAndSavesTheInputs()
        {
            // Intensity 50 gives a 0.09 mm depth, within the 4 mm limit for speed 100, and 500
            // gives 4.70 mm, over it; each result colours the labels and draws the segment ending
            // on the edge line (y=1) in the matching colour.
            var s = Run(With("txtIntensity=50", "btnDrip", "txtIntensity=500", "btnDrip"));
            Assert.Contains("lblAquaplaningResult: PASS: 0.09 mm within the 4 mm limit [ForestGreen]", s.Output);
            Assert.Contains($"lblAquaplaningCalcs1: Flow path L = {ToEdge:0.000} m, slope S = 2.69 % [ForestGreen]", s.Output);
            Assert.Contains("lblAquaplaningResult: FAIL: 4.70 mm over the 4 mm limit [IndianRed]", s.Output);
            Assert.Contains("lblAquaplaningCalcs2: Texture T = 1.5 mm, rainfall I = 500 mm/h [IndianRed]", s.Output);
            Assert.Contains("Transient added: green Polyline3d, 2 points from (6.724,2.690,10.000) to (7.400,1.000,9.951)", s.Output);
            Assert.Contains("Transient added: red Polyline3d, 2 points from (6.724,2.690,10.000) to (7.400,1.000,9.951)", s.Output);
            // Only the last drip's inputs remain, with the start point stored to three decimals.
            var saved = Saved().Single();
            Assert.Equal(("5.000", "7.000", "500", "100", "4"), (saved.XCoord, saved.YCoord, saved.Intensity, saved.DesignSpeed, saved.Limit));
        }

        [Theory]
        [InlineData("txtIntersection=0", "Intersection number must be a whole number of 1 or more.")]
        [InlineData("txtTextureDepth=", "Texture depth is missing or not a number.")]
        [InlineData("txtIntensity=0", "Rainfall intensity must be a positive number.")]
        [InlineData(null, "No Featureline selected.")]
        public void DripWithABadInputShowsWhyAndComputesNothing(string input, string warning)
        {
            // The null case picks a start point but no terminator; each other case picks both and
            // then spoils one input, so each warning comes from that input alone.
            var s = input == null ? Run("btnPoint", "5,7", "", "btnDrip") : Run(With(input, "btnDrip"));
            Assert.Contains("lblWarnings: " + warning, s.Output);
            Assert.DoesNotContain("lblAquaplaningResult", s.Output);
            Assert.DoesNotContain("Transient added: green", s.Output);
        }

        [Fact]
        public void DripCutsThePathAtTheChosenCrossingAndWarnsWhenThereIsNone()
        {
            // With Kerb as the terminator, cutting at its second crossing gives the same length as
            // stopping at the edge line; a path with only two crossings has no third, so it warns
            // instead.
            var s = Run("btnPoint", "5,7", "", "btnTerminator", "Kerb @10,3", "txtIntersection=2", "btnDrip", "txtIntersection=3", "btnDrip");
            Assert.Contains($"lblAquaplaningCalcs1: Flow path L = {ToEdge:0.000} m", s.Output);
            Assert.Contains("lblWarnings: The flow path crosses the terminator 2 time(s): there is no intersection 3.", s.Output);
        }

        [Fact]
        public void DripFromAStartPointOffTheSurfaceWarnsThatThereIsNoPath()
        {
            // 30,5 is off the surface, so there is no path to measure even with a terminator
            // picked.
            var s = Run("btnPoint", "30,5", "", "btnTerminator", "Main @10,1.5", "btnDrip");
            Assert.Contains("lblWarnings: No flow path. Please pick a start point on the surface.", s.Output);
            Assert.DoesNotContain("lblAquaplaningResult", s.Output);
        }

        [Fact]
        public void ReportWritesTheInputsSegmentsAndResultToAWorkbookBesideTheDrawing()
        {
            var s = Run(With("btnDrip", "btnReport"));
            // The workbook takes the drawing's name plus _Aquaplaning.xlsx and goes into the
            // drawing's folder.
            var file = Path.Combine(_folder, "aquaplaning_Aquaplaning.xlsx");
            Assert.Contains("lblWarnings: Report written to " + file, s.Output);
            using (var workbook = new XLWorkbook(file))
            {
                // Each used row becomes its first 11 cells as text, so labels sit at index 0 and
                // values from index 1.
                var rows = workbook.Worksheet("Aquaplaning").RowsUsed().Select(r => r.Cells(1, 11).Select(c => c.GetString()).ToArray()).ToList();
                Assert.Contains(rows, r => r[0] == "Rainfall intensity (mm/h)" && r[1] == "50");
                // Segment rows are those between the row headed Segment and the row headed Result.
                var segments = rows.SkipWhile(r => r[0] != "Segment").Skip(1).TakeWhile(r => r[0] != "Result").ToList();
                Assert.Equal(new[] { "1", "2" }, segments.Select(r => r[0]));
                // The ninth cell of the last segment equals the whole flow path length; its tenth
                // and eleventh cells round to the slope and depth that the form showed.
                Assert.Equal(ToEdge, double.Parse(segments[1][8]), 6);
                Assert.Equal(new[] { 2.69, 0.09 }, new[] { segments[1][9], segments[1][10] }.Select(v => Math.Round(double.Parse(v), 2)));
                Assert.StartsWith("PASS", rows.Single(r => r[0] == "Result")[1]);
            }
        }

        [Fact]
        public void ClosingClearsTheTransientsAndTheCommandOpensTheFormAgain()
        {
            // Output after the CLOSE echo must show the path erased and a form opened by the
            // second Aquaplaning command.
            var s = Run("btnPoint", "5,7", "", "CLOSE", "Aquaplaning");
            var afterClose = s.Output.Substring(s.Output.IndexOf("> CLOSE"));
            Assert.Contains("Transient erased: blue Polyline3d", afterClose);
            Assert.Contains("cmbSurface: Road (Road, Valley)", afterClose);
        }
    }
}
