/*
 * Runs the plug-in through whole host sessions. Each test opens a text drawing, loads the plug-in
 * assembly, types commands and prompt answers, and then reads the resulting database. Loading
 * alone must add two table styles, a band style and a slope format, and must leave styles that
 * already exist. Several tests chain two sessions through a SAVEAS file that is edited by string
 * replacement, so the second command sees changed pipe data.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Civil.Settings;
using ClassLibrarySOLTENIX;
using Xunit;

namespace Program.Tests
{
    public class SoltenixTests
    {
        /// <summary>A new host session: the plug-in's statics start empty, as in a new process.</summary>
        private static Session Run(string drawing, params string[] input)
        {
            // The plug-in keeps the last invert profile and view in statics that outlive a session
            // within one test process. Clearing them stops one test's picks from reaching the
            // next.
            Utilities.newProf = null;
            Utilities.profileView = null;
            return Session.Run(drawing, new[] { typeof(Utilities).Assembly }, input);
        }

        /// <summary>
        /// Writes the given drawing text to a new temp file and returns its path, so a test can run
        /// on an edited copy of a stock drawing.
        /// </summary>
        private static string Temp(string content)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Returns station and elevation pairs for the named profile's PVIs, in order. Elevations
        /// are rounded to six places so that computed values compare exactly against short
        /// decimals.
        /// </summary>
        private static double[][] Pvis(Session s, string name = "Invert Level Profile") =>
            s.Named<Profile>(name).PVIs.Select(p => new[] { p.Station, Math.Round(p.Elevation, 6) }).ToArray();

        [Fact]
        public void LoadBuildsBothTableStylesWithTheirColumns()
        {
            // No command is typed, so the loading step alone must create both styles and set the
            // slope format.
            var s = Run("pipes.txt");
            var one = s.Named<TableStyle>("Table Style 01");
            var two = s.Named<TableStyle>("Table Style 02");
            Assert.Equal(new[] { "Number", "PT", "Chainage", "Easting", "Northing", "Bearing", "Radius", "A.Value", "Deflection.Angle" },
                Enumerable.Range(0, one.ColumnStyles.Count).Select(i => one.ColumnStyles[i].HeaderStringFormatted));
            Assert.Equal(new[] { "Number", "PT", "Chainage", "Easting", "Northing", "Length", "Bearing", "Spiral Offset" },
                Enumerable.Range(0, two.ColumnStyles.Count).Select(i => two.ColumnStyles[i].HeaderStringFormatted));
            Assert.Equal(3, one.SortingColumn);
            Assert.Equal("Alignment Geometry For <[Name(CP)]>", two.Title);
            // Column index 5 is Bearing: curve rows get a chord-direction field and spiral rows
            // get no text.
            var bearing = (SegmentColumnStyle)one.ColumnStyles[5];
            Assert.Equal("<[Chord Direction(Udeg|FDMSdSp|MB|P4|RN|DSn|CU|AP|EN|DZY|OF)]>", bearing.Contents[TableSegmentDataType.CurveSegment]);
            Assert.Equal("", bearing.Contents[TableSegmentDataType.SpiralSegment]);
            Assert.Equal(SlopeFormatType.OneInN, s.All<SettingsAmbient>().Single().Slope.Format.Value);
        }

        [Fact]
        public void LoadBuildsTableStyle02WhenOnlyTableStyle01IsThere()
        {
            // Appends a Table Style 01 with its own title and one column. Loading must leave it as
            // it is and still build Table Style 02.
            var s = Run(Temp(File.ReadAllText(Session.Drawing("pipes.txt")) + "TableStyle id=60 name=\"Table Style 01\" title=Kept col0=Number\n"));
            var one = s.Named<TableStyle>("Table Style 01");
            Assert.Equal(new object[] { "Kept", 1 }, new object[] { one.Title, one.ColumnStyles.Count });
            var two = s.Named<TableStyle>("Table Style 02");
            Assert.Equal(8, two.ColumnStyles.Count);
            Assert.Equal(3, two.SortingColumn);
        }

        [Fact]
        public void LoadBuildsTheDepthToInvertBandStyle()
        {
            var s = Run("pipes.txt");
            var band = s.Named<ProfileDataBandStyle>("Depth To Invert");
            Assert.Equal(BandTitleBoxPosition.Outside, band.TextBoxPosition);
            // Reads the contents of each text component of a label style; an empty array means the
            // style has no text component.
            string[] Texts(Autodesk.AutoCAD.DatabaseServices.ObjectId id) =>
                ((LabelStyle)id.GetObject(0)).GetComponents(LabelStyleComponentType.Text)
                .Select(c => ((LabelStyleTextComponent)c.GetObject(0)).Text.Contents.Value).ToArray();
            Assert.Equal(new[] { "Depth To Invert" }, Texts(band.TitleTextLabelStyleId));
            var depth = new[] { "<[Profile1 Elevation Minus Profile2 Elevation(Um|P2|RN|AP|GC|UN|Sn|OF)]>" };
            Assert.Equal(depth, Texts(band.MajorIncrementLabelStyleId));
            Assert.Equal(depth, Texts(band.MinorIncrementLabelStyleId));
            Assert.Equal(depth, Texts(band.HGPLabelStyleId));
            Assert.Empty(Texts(band.StationEquationLabelStyleId));
            Assert.Empty(Texts(band.IncrementalDistanceLabelStyleId));
            Assert.Empty(Texts(band.VGPLabelStyleId));
        }

        [Fact]
        public void TheStyleCommandsAndALaterLoadAddNothingToADrawingThatHasTheStyles()
        {
            var saved = Path.GetTempFileName();
            // The first session only loads the plug-in and saves, so the saved drawing already
            // holds the styles. The second session must then print no Created message and add no
            // styles.
            Run("pipes.txt", "SAVEAS " + saved);
            var s = Run(saved, "AddAlignmentTableStyle", "CreateBand");
            Assert.DoesNotContain("Created", s.Output);
            Assert.Equal(2, s.All<TableStyle>().Length);
            Assert.Single(s.All<ProfileDataBandStyle>());
        }

        [Fact]
        public void ADrawingOpenedLaterGetsTheStylesButKeepsItsSlopeFormat()
        {
            // OPEN switches the session to pressure.txt, which also gets the styles while its
            // Percent slope format stays unchanged.
            var s = Run("pipes.txt", "OPEN " + Session.Drawing("pressure.txt"));
            Assert.EndsWith("pressure.txt", s.Database.Filename);
            Assert.Equal(2, s.All<TableStyle>().Length);
            Assert.Single(s.All<ProfileDataBandStyle>());
            Assert.Equal(SlopeFormatType.Percent, s.All<SettingsAmbient>().Single().Slope.Format.Value);
        }

        [Fact]
        public void InsertDepthToInvertBandBuildsTheInvertProfileFromGravityPipesAndAddsTheBand()
        {
            // The answers are the command, the profile view, then the ground profile. The pipes
            // span 0 to 48 and 52 to 100, giving one PVI at each end. The last PVI is 9.45, which
            // is 0.15 below the pipe end elevation of 9.6.
            var s = Run("pipes.txt", "InsertDepthToInvertBand", "PV1", "Ground");
            Assert.Equal(new[] { new[] { 0, 10.35 }, new[] { 48, 9.95 }, new[] { 52, 9.85 }, new[] { 100, 9.45 } }, Pvis(s));
            var band = s.Named<ProfileView>("PV1").Bands.GetBottomBandItems().Single();
            Assert.Equal(s.Named<ProfileDataBandStyle>("Depth To Invert").ObjectId, band.BandStyleId);
            Assert.Equal(s.Named<Profile>("Ground").ObjectId, band.Profile1Id);
            Assert.Equal(s.Named<Profile>("Invert Level Profile").ObjectId, band.Profile2Id);
            Assert.Equal(new double[] { 0, 100, 10 }, new[] { band.Gap, band.MajorInterval, band.MinorInterval });
            Assert.True(band.ShowLabels);
        }

        [Fact]
        public void InsertDepthToInvertBandTakesOnlyThePressurePipesDrawnInThePickedView()
        {
            var s = Run("pressure.txt", "InsertDepthToInvertBand", "PV1", "Ground");
            Assert.Equal(new[] { new[] { 0, 17.9 }, new[] { 30, 17.4 }, new[] { 35, 17.3 }, new[] { 80, 16.9 } }, Pvis(s));
            Assert.Single(s.Named<ProfileView>("PV1").Bands.GetBottomBandItems());
        }

        [Fact]
        public void AnInvertProfileThatHasPvisIsReusedAsItIs()
        {
            // A profile with this name and its own PVIs already exists, so the command must use it
            // for the band without rebuilding it from the pipes.
            var drawing = Temp(File.ReadAllText(Session.Drawing("pipes.txt")) +
                "Profile id=50 name=\"Invert Level Profile\" alignment=10 pvis=0,1;100,2\n");
            var s = Run(drawing, "InsertDepthToInvertBand", "PV1", "Ground");
            Assert.Equal(new[] { new[] { 0, 1.0 }, new[] { 100, 2.0 } }, Pvis(s));
            var band = s.Named<ProfileView>("PV1").Bands.GetBottomBandItems().Single();
            Assert.Equal(s.Named<Profile>("Ground").ObjectId, band.Profile1Id);
            Assert.Equal(s.Named<Profile>("Invert Level Profile").ObjectId, band.Profile2Id);
        }

        [Fact]
        public void GravityPipesJoinedEndToEndGiveOnePviAtTheSharedStationInBothCommands()
        {
            var saved = Path.GetTempFileName();
            // Moves the second pipe's start to station 48 at 10.1, where the first pipe ends. Both
            // ends then give an invert of 9.95, so the PVI at 48 appears once and no message box
            // is shown.
            var joined = File.ReadAllText(Session.Drawing("pipes.txt")).Replace("start=52,0,10 ", "start=48,0,10.1 ").Replace("startstation=52", "startstation=48");
            var s = Session.ClosingBoxes(out var shown, () => Run(Temp(joined), "InsertDepthToInvertBand", "PV1", "Ground", "SAVEAS " + saved));
            Assert.Equal(0, shown);
            Assert.Equal(new[] { new[] { 0, 10.35 }, new[] { 48, 9.95 }, new[] { 100, 9.45 } }, Pvis(s));
            Assert.Single(s.Named<ProfileView>("PV1").Bands.GetBottomBandItems());
            // Lowering the last pipe end from 9.6 to 9.2 in the saved file moves only the final
            // PVI, from 9.45 to 9.05. The shared PVI still raises no box.
            s = Session.ClosingBoxes(out shown, () => Run(Temp(File.ReadAllText(saved).Replace("end=100,0,9.6", "end=100,0,9.2")), "UpdateProfile", "PV1"));
            Assert.Equal(0, shown);
            Assert.Equal(new[] { new[] { 0, 10.35 }, new[] { 48, 9.95 }, new[] { 100, 9.05 } }, Pvis(s));
        }

        [Fact]
        public void PressurePipesJoinedEndToEndGiveOnePviAtTheSharedStationInBothCommands()
        {
            var saved = Path.GetTempFileName();
            // Builds a drawing with pressure pipes from 5 to 60 and from 60 to 120, both drawn in
            // PV1. Each PVI is the pipe elevation less half the 0.2 diameter, for example 18 − 0.1
            // = 17.9 at station 5. Station 60 yields one PVI at 17.4.
            var joined = "Alignment id=10 name=Main points=0,0;120,0\nProfile id=11 name=Ground alignment=10 pvis=0,20;120,21\nProfileView id=12 name=PV1 alignment=10\n" +
                "PressurePipe id=30 alignment=10 startstation=5 endstation=60 startelevation=18 endelevation=17.5 diameter=0.2\n" +
                "PressurePipe id=31 alignment=10 startstation=60 endstation=120 startelevation=17.5 endelevation=17 diameter=0.2\n" +
                "ProfileViewPressurePart id=40 part=30 view=12\nProfileViewPressurePart id=41 part=31 view=12\n";
            var s = Run(Temp(joined), "InsertDepthToInvertBand", "PV1", "Ground", "SAVEAS " + saved);
            Assert.Equal(new[] { new[] { 5, 17.9 }, new[] { 60, 17.4 }, new[] { 120, 16.9 } }, Pvis(s));
            Assert.Single(s.Named<ProfileView>("PV1").Bands.GetBottomBandItems());
            // Changing the second pipe's end elevation from 17 to 16 makes UpdateProfile turn the
            // last PVI from 16.9 into 15.9.
            s = Run(Temp(File.ReadAllText(saved).Replace("endelevation=17 ", "endelevation=16 ")), "UpdateProfile", "PV1");
            Assert.Equal(new[] { new[] { 5, 17.9 }, new[] { 60, 17.4 }, new[] { 120, 15.9 } }, Pvis(s));
        }

        [Fact]
        public void CancellingEitherPromptOrPickingAViewWithoutPipesChangesNothing()
        {
            // An empty answer cancels the command, first at the view prompt and then at the
            // profile prompt.
            foreach (var input in new[] { new[] { "InsertDepthToInvertBand", "" }, new[] { "InsertDepthToInvertBand", "PV1", "" } })
            {
                var s = Run("pipes.txt", input);
                Assert.DoesNotContain(s.All<Profile>(), p => p.Name == "Invert Level Profile");
                Assert.Empty(s.Named<ProfileView>("PV1").Bands.GetBottomBandItems());
            }
            // PV2 shows no pipes, so the command ends before the profile prompt. Ground is then
            // read as the next command, which produces the unknown-command text.
            var noPipes = Run("pressure.txt", "InsertDepthToInvertBand", "PV2", "Ground");
            Assert.Contains("Unknown command \"GROUND\"", noPipes.Output);
            Assert.Empty(noPipes.Named<ProfileView>("PV2").Bands.GetBottomBandItems());
        }

        [Fact]
        public void UpdateProfileRewritesTheElevationsByPosition()
        {
            var saved = Path.GetTempFileName();
            Run("pipes.txt", "InsertDepthToInvertBand", "PV1", "Ground", "SAVEAS " + saved);
            // The stations stay as saved and only the last PVI's elevation changes, from 9.45 to
            // 9.05.
            var s = Run(Temp(File.ReadAllText(saved).Replace("end=100,0,9.6", "end=100,0,9.2")), "UpdateProfile", "PV1");
            Assert.Equal(new[] { new[] { 0, 10.35 }, new[] { 48, 9.95 }, new[] { 52, 9.85 }, new[] { 100, 9.05 } }, Pvis(s));
        }

        [Fact]
        public void APressurePipeWithoutReferenceAlignmentIsReportedAndLeftOut()
        {
            // Removing pipe 30's alignment must raise exactly one message box and drop that pipe's
            // PVIs at 0 and 30, leaving those at 35 and 80.
            var drawing = Temp(File.ReadAllText(Session.Drawing("pressure.txt")).Replace("id=30 alignment=10", "id=30"));
            var s = Session.ClosingBoxes(out var shown, () => Run(drawing, "InsertDepthToInvertBand", "PV1", "Ground"));
            Assert.Equal(1, shown);
            Assert.Equal(new[] { new[] { 35, 17.3 }, new[] { 80, 16.9 } }, Pvis(s));
        }
    }
}
