/*
 * Builds shared drafting styles in each open drawing and provides commands that create, attach and
 * refresh an "Invert Level Profile" that follows the pipes shown in a profile view. At load and
 * for each new drawing, it adds two alignment segment table styles and a "Depth To Invert" profile
 * data band style whose labels show one profile's elevation minus another's.
 * InsertDepthToInvertBand turns pipe end stations into PVIs of the invert profile and adds a band
 * that pairs a picked surface profile with it. UpdateProfile rewrites those PVI elevations from
 * the current pipes. The static fields carry the chosen view and invert profile between these
 * steps.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using System;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.Settings;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using TableStyle = Autodesk.Civil.DatabaseServices.Styles.TableStyle;
using System.Linq;

namespace ClassLibrarySOLTENIX
{
    /// <summary>
    /// Implementing IExtensionApplication makes AutoCAD call Initialize when the assembly loads and
    /// Terminate when it unloads. Each CommandMethod attribute registers a command name.
    /// UpdateProfile is an instance method, so AutoCAD supplies the instance it runs on. The other
    /// commands are static.
    /// </summary>
    public class Utilities : IExtensionApplication
    {
        /// <summary>
        /// Holds the "Invert Level Profile" object that InsertDepthToInvertBand or UpdateProfile
        /// last opened. It is static, so it is shared by every instance and outlives each command.
        /// InsertDepthToInvertBand reads its ObjectId as the band's second profile, and
        /// UpdateProfile walks its PVIs.
        /// </summary>
        public static Autodesk.Civil.DatabaseServices.Profile newProf = null;
        /// <summary>
        /// Holds the profile view picked by the running command. The field is replaced each time
        /// the view is reopened in a nested transaction. Like newProf, it is static and keeps its
        /// last value between commands.
        /// </summary>
        public static ProfileView profileView = null;
        /// <summary>
        /// Runs once at load, against whichever drawing is active then. Both style builders check
        /// for their names before adding anything, so loading into a drawing that already has the
        /// styles leaves them unchanged. Only this method sets the slope format; the
        /// DocumentCreated handler does not, so drawings created later keep their own slope format.
        /// </summary>
        public void Initialize()
        {
            // Both builders read MdiActiveDocument themselves, so the order here only decides
            // which styles are built first. Both act on the drawing that is active at load.
            AddAlignmentStyle();
            createBand();
            // Subscribes after the current drawing has its styles, so later drawings go through
            // DocumentManager_DocumentCreated, which switches the active drawing before calling
            // the same two builders.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += DocumentManager_DocumentCreated;

            CivilDocument civDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            Editor aeditor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // The ambient settings belong to this drawing's settings object. Changing the slope
            // format's Value switches how slopes are formatted in this drawing to the one-in-N
            // form.
            SettingsAmbient settings = civDoc.Settings.DrawingSettings.AmbientSettings;
            settings.Slope.Format.Value = SlopeFormatType.OneInN;
        }

        public void Terminate()
        {

        }



        /// <summary>
        /// Repeats the style setup for each new document, so the styles and the band exist before
        /// the commands that use them are run. The new document is not yet the active one when
        /// this is raised, so it is made active and locked first.
        /// </summary>
        private void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = e.Document;
            // Both builders open and modify styles outside a command's own context, so the
            // document lock is held across both calls. The lock is released when the using block
            // ends.
            using (e.Document.LockDocument())
            {
                AddAlignmentStyle();
                createBand();
            }
        }

        /// <summary>
        /// Builds "Table Style 01" and "Table Style 02" among the drawing's alignment segment table
        /// styles, each in its own transaction and only when no style has that name. A found 01
        /// jumps to the 02 region. A found 02 returns at once. A created style is committed and
        /// reported on the command line. The outer handler catches only CivilException, so any
        /// other exception reaches the caller, which for Initialize means Initialize itself.
        /// </summary>
        [CommandMethod("AddAlignmentTableStyle")]
        public static void AddAlignmentStyle()
        {
            try
            {
                CivilDocument civDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                Editor aeditor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    #region Table Style 01
                    TableStylesRoot tableStylesRoot = civDoc.Styles.TableStyles;
                    TableStyleCollection alignmentTableStyleCollection = tableStylesRoot.AlignmentSegmentTableStyles;

                    // Each existing style is opened in turn and compared by name. The first match
                    // ends the search, so a style that already exists keeps its title and columns
                    // untouched.
                    for (int i = 0; i < alignmentTableStyleCollection.Count; i++)
                    {
                        TableStyle existingAlignmentTableStyle = null;

                        try
                        {
                            existingAlignmentTableStyle = alignmentTableStyleCollection[i].GetObject(OpenMode.ForWrite) as TableStyle;
                        }
                        catch (Autodesk.Civil.CivilException ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        if (existingAlignmentTableStyle.Name == "Table Style 01")
                        {
                            // Leaves only this region: "Table Style 02" is still looked for below.
                            goto TableStyle02;

                        }
                    }
                    // Add creates the style with the collection's default columns. The name
                    // indexer then yields its id, which is opened for write so the title and
                    // columns can be replaced.
                    alignmentTableStyleCollection.Add("Table Style 01");
                    TableStyle alignmentTableStyle = null;


                    try
                    {
                        alignmentTableStyle = alignmentTableStyleCollection["Table Style 01"].GetObject(OpenMode.ForWrite) as TableStyle;
                        // The title is a field expression in <[...]> form. It is evaluated when a
                        // table is drawn from this style, not when it is stored here.
                        alignmentTableStyle.Title = "Alignment Geometry For <[Name(CP)]>";
                    }
                    catch (Autodesk.Civil.CivilException ex)
                    {
                        MessageBox.Show(ex.Message);
                    }

                    ColumnStyleCollection alignmentColumnStyles = alignmentTableStyle.ColumnStyles;
                    // Removes columns from the last index down to 1, so column 0 survives. Walking
                    // downward keeps each lower index valid while higher ones are removed.
                    // Example: 4 default columns give numberOfColumns 3, so the loop removes at 3,
                    // 2 and 1 and leaves one. With no columns the value is -1 and nothing is
                    // removed.
                    int numberOfColumns = (alignmentColumnStyles.Count) - 1;
                    for (int j = numberOfColumns; j > 0; j--)
                    {
                        try
                        {
                            alignmentColumnStyles.RemoveAt(j);

                        }
                        catch (Autodesk.Civil.CivilException ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }

                    SegmentColumnStyle segmentColumn = null;
                    // Records in segmentColumn the last remaining column whose runtime type name
                    // contains "SegmentColumnStyle". The columns added below are reached by
                    // position instead.
                    for (int i = 0; i < alignmentColumnStyles.Count; i++)
                    {
                        object col = alignmentColumnStyles[i];
                        if (col.GetType().ToString().Contains("SegmentColumnStyle"))
                        {
                            segmentColumn = col as SegmentColumnStyle;
                        }
                    }

                    try
                    {
                        // Every column below follows the same pattern. Add appends, so Count - 1
                        // is the index of the column just added, and its header and contents are
                        // set through that index. Contents are set separately for tangent, curve
                        // and spiral rows, and an empty string leaves that cell blank for that
                        // kind of segment.
                        alignmentColumnStyles.Add();
                        alignmentColumnStyles[alignmentColumnStyles.Count - 1].HeaderStringFormatted = "PT";
                        SegmentColumnStyle newColumn0 = alignmentColumnStyles[alignmentColumnStyles.Count - 1] as SegmentColumnStyle;
                        // Uses fixed text rather than a field: tangent rows read "PT", curve rows
                        // read "PC" and spiral rows stay blank.
                        newColumn0.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "PT");
                        newColumn0.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "PC");
                        newColumn0.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "");

                        alignmentColumnStyles.Add();
                        alignmentColumnStyles[alignmentColumnStyles.Count - 1].HeaderStringFormatted = "Chainage";
                        SegmentColumnStyle newColumn1 = alignmentColumnStyles[alignmentColumnStyles.Count - 1] as SegmentColumnStyle;
                        // Shows the start and end stations for every segment type. The "\n" inside
                        // the string puts "End" on a second line of the cell.
                        newColumn1.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "Start = <[Start Station(Uft|FS|P2|RN|AP|Sn|TP|B2|EN|W0|OF)]> \nEnd = <[End Station(Uft|FS|P2|RN|AP|Sn|TP|B2|EN|W0|OF)]>");
                        newColumn1.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "Start = <[Start Station(Uft|FS|P2|RN|AP|Sn|TP|B2|EN|W0|OF)]> \nEnd = <[End Station(Uft|FS|P2|RN|AP|Sn|TP|B2|EN|W0|OF)]>");
                        newColumn1.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "Start = <[Start Station(Uft|FS|P2|RN|AP|Sn|TP|B2|EN|W0|OF)]> \nEnd = <[End Station(Uft|FS|P2|RN|AP|Sn|TP|B2|EN|W0|OF)]>");

                        alignmentColumnStyles.Add();
                        alignmentColumnStyles[alignmentColumnStyles.Count - 1].HeaderStringFormatted = "Easting";
                        SegmentColumnStyle newColumn2 = alignmentColumnStyles[alignmentColumnStyles.Count - 1] as SegmentColumnStyle;
                        // Shows the start point's easting, and the next column the northing, with
                        // the same expression for all three segment types, so every row has
                        // coordinates.
                        newColumn2.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "<[Start Easting(Uft|P4|RN|AP|GC|UN|Sn|OF)]>");
                        newColumn2.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "<[Start Easting(Uft|P4|RN|AP|GC|UN|Sn|OF)]>");
                        newColumn2.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "<[Start Easting(Uft|P4|RN|AP|GC|UN|Sn|OF)]>");

                        alignmentColumnStyles.Add();
                        alignmentColumnStyles[alignmentColumnStyles.Count - 1].HeaderStringFormatted = "Northing";
                        SegmentColumnStyle newColumn3 = alignmentColumnStyles[alignmentColumnStyles.Count - 1] as SegmentColumnStyle;
                        newColumn3.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "<[Start Northing(Uft|P4|RN|AP|GC|UN|Sn|OF)]>");
                        newColumn3.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "<[Start Northing(Uft|P4|RN|AP|GC|UN|Sn|OF)]>");
                        newColumn3.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "<[Start Northing(Uft|P4|RN|AP|GC|UN|Sn|OF)]>");

                        alignmentColumnStyles.Add();
                        alignmentColumnStyles[alignmentColumnStyles.Count - 1].HeaderStringFormatted = "Bearing";
                        SegmentColumnStyle newColumn4 = alignmentColumnStyles[alignmentColumnStyles.Count - 1] as SegmentColumnStyle;
                        // Tangent rows show the tangent direction and curve rows the chord
                        // direction. Spiral rows are left blank.
                        newColumn4.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "<[Tangent Direction(Udeg|FDMSdSp|MB|P4|RN|DSn|CU|AP|EN|DZY|OF)]>");
                        newColumn4.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "<[Chord Direction(Udeg|FDMSdSp|MB|P4|RN|DSn|CU|AP|EN|DZY|OF)]>");
                        newColumn4.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "");

                        alignmentColumnStyles.Add();
                        alignmentColumnStyles[alignmentColumnStyles.Count - 1].HeaderStringFormatted = "Radius";
                        SegmentColumnStyle newColumn5 = alignmentColumnStyles[alignmentColumnStyles.Count - 1] as SegmentColumnStyle;
                        newColumn5.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "");
                        // Tangent rows stay blank and curve rows show one radius. Spiral rows show
                        // an incoming and an outgoing radius, prefixed "Ri=" and "Ro=", on
                        // separate lines.
                        newColumn5.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "<[Radius(Uft|P2|RN|AP|GC|UN|Sn|OF)]>");
                        newColumn5.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "Ri=<[Radius in(Uft|P2|RN|AP|GC|UN|Sn|OF)]>\v\nRo=<[Radius out(Uft|P2|RN|AP|GC|UN|Sn|OF)]>");

                        alignmentColumnStyles.Add();
                        alignmentColumnStyles[alignmentColumnStyles.Count - 1].HeaderStringFormatted = "A.Value";
                        SegmentColumnStyle newColumn6 = alignmentColumnStyles[alignmentColumnStyles.Count - 1] as SegmentColumnStyle;
                        newColumn6.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "");
                        newColumn6.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "");
                        // Only spiral rows get a value in this column. Tangent and curve rows are
                        // blank.
                        newColumn6.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "<[A(Uft|P2|RN|AP|GC|UN|Sn|OF)]>");

                        alignmentColumnStyles.Add();
                        alignmentColumnStyles[alignmentColumnStyles.Count - 1].HeaderStringFormatted = "Deflection.Angle";
                        SegmentColumnStyle newColumn7 = alignmentColumnStyles[alignmentColumnStyles.Count - 1] as SegmentColumnStyle;
                        newColumn7.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "");
                        // Curve rows and spiral rows take this column's value from different
                        // properties, and tangent rows stay blank.
                        newColumn7.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "<[Degree of Curvature by Arc(Udeg|FD|P4|RN|AP|GC|UN|Sn|EN|DZY|OF)]>");
                        newColumn7.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "<[Delta Angle(Udeg|FD|P4|RN|AP|GC|UN|Sn|EN|DZY|OF)]>");
                        // Picks the sort column by number. It therefore depends on the order built
                        // above: the surviving first column, then PT, Chainage, Easting and so on.
                        // Adding, removing or reordering columns changes which column the tables
                        // sort on.
                        alignmentTableStyle.SortingColumn = 3;
                    }
                    catch (Autodesk.Civil.CivilException ex)
                    {
                        // A CivilException at any column step lands here and skips the remaining
                        // column steps. The commit below still runs, so the style is kept with the
                        // columns added so far.
                        MessageBox.Show(ex.Message);
                    }
                    // This commit happens only when "Table Style 01" was not found and was built
                    // here. When it was found, the goto above disposes the transaction without
                    // committing.
                    tr.Commit();

                    #endregion
                }
                // Reached only on the creation path. The goto in the search loop jumps past both
                // the commit and this message.
                aeditor.WriteMessage("Created Table Style: 'Table Style 01'");

                #region Table Style 02
                // The second region runs whether "Table Style 01" was just created or already
                // existed.
                TableStyle02:

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // Repeats the first region's steps in a fresh transaction with the name "Table
                    // Style 02". Here a match returns from the method, which disposes this
                    // transaction without a commit.
                    TableStylesRoot tableStylesRoot2 = civDoc.Styles.TableStyles;
                    TableStyleCollection alignmentTableStyleCollection2 = tableStylesRoot2.AlignmentSegmentTableStyles;

                    for (int i = 0; i < alignmentTableStyleCollection2.Count; i++)
                    {
                        TableStyle existingAlignmentTableStyle = null;

                        try
                        {
                            existingAlignmentTableStyle = alignmentTableStyleCollection2[i].GetObject(OpenMode.ForWrite) as TableStyle;
                        }
                        catch (Autodesk.Civil.CivilException ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        if (existingAlignmentTableStyle.Name == "Table Style 02")
                        {
                            return;

                        }
                    }
                    alignmentTableStyleCollection2.Add("Table Style 02");
                    TableStyle alignmentTableStyle2 = null;


                    try
                    {
                        alignmentTableStyle2 = alignmentTableStyleCollection2["Table Style 02"].GetObject(OpenMode.ForWrite) as TableStyle;
                    }
                    catch (Autodesk.Civil.CivilException ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    // Unlike the first region, this title assignment sits outside the try block
                    // around the lookup.
                    alignmentTableStyle2.Title = "Alignment Geometry For <[Name(CP)]>";
                    ColumnStyleCollection alignmentColumnStyles2 = alignmentTableStyle2.ColumnStyles;
                    int numberOfColumns2 = (alignmentColumnStyles2.Count) - 1;
                    // Uses the same downward removal as the first style, keeping only column 0.
                    for (int j = numberOfColumns2; j > 0; j--)
                    {
                        try
                        {
                            alignmentColumnStyles2.RemoveAt(j);

                        }
                        catch (Autodesk.Civil.CivilException ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }

                    SegmentColumnStyle segmentColumn2 = null;
                    for (int i = 0; i < alignmentColumnStyles2.Count; i++)
                    {
                        object col = alignmentColumnStyles2[i];
                        if (col.GetType().ToString().Contains("SegmentColumnStyle"))
                        {
                            segmentColumn2 = col as SegmentColumnStyle;
                        }
                    }

                    try
                    {
                        // This style adds 7 columns. PT, Chainage, Easting and Northing match the
                        // first style. Length, Bearing and Spiral Offset follow in that order.
                        alignmentColumnStyles2.Add();
                        alignmentColumnStyles2[alignmentColumnStyles2.Count - 1].HeaderStringFormatted = "PT";
                        SegmentColumnStyle newColumn0 = alignmentColumnStyles2[alignmentColumnStyles2.Count - 1] as SegmentColumnStyle;
                        newColumn0.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "PT");
                        newColumn0.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "PC");
                        newColumn0.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "");

                        alignmentColumnStyles2.Add();
                        alignmentColumnStyles2[alignmentColumnStyles2.Count - 1].HeaderStringFormatted = "Chainage";
                        SegmentColumnStyle newColumn1 = alignmentColumnStyles2[alignmentColumnStyles2.Count - 1] as SegmentColumnStyle;
                        newColumn1.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "Start = <[Start Station(Uft|FS|P2|RN|AP|Sn|TP|B2|EN|W0|OF)]> \nEnd = <[End Station(Uft|FS|P2|RN|AP|Sn|TP|B2|EN|W0|OF)]>");
                        newColumn1.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "Start = <[Start Station(Uft|FS|P2|RN|AP|Sn|TP|B2|EN|W0|OF)]> \nEnd = <[End Station(Uft|FS|P2|RN|AP|Sn|TP|B2|EN|W0|OF)]>");
                        newColumn1.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "Start = <[Start Station(Uft|FS|P2|RN|AP|Sn|TP|B2|EN|W0|OF)]> \nEnd = <[End Station(Uft|FS|P2|RN|AP|Sn|TP|B2|EN|W0|OF)]>");

                        alignmentColumnStyles2.Add();
                        alignmentColumnStyles2[alignmentColumnStyles2.Count - 1].HeaderStringFormatted = "Easting";
                        SegmentColumnStyle newColumn2 = alignmentColumnStyles2[alignmentColumnStyles2.Count - 1] as SegmentColumnStyle;
                        newColumn2.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "<[Start Easting(Uft|P4|RN|AP|GC|UN|Sn|OF)]>");
                        newColumn2.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "<[Start Easting(Uft|P4|RN|AP|GC|UN|Sn|OF)]>");
                        newColumn2.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "<[Start Easting(Uft|P4|RN|AP|GC|UN|Sn|OF)]>");

                        alignmentColumnStyles2.Add();
                        alignmentColumnStyles2[alignmentColumnStyles2.Count - 1].HeaderStringFormatted = "Northing";
                        SegmentColumnStyle newColumn3 = alignmentColumnStyles2[alignmentColumnStyles2.Count - 1] as SegmentColumnStyle;
                        newColumn3.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "<[Start Northing(Uft|P4|RN|AP|GC|UN|Sn|OF)]>");
                        newColumn3.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "<[Start Northing(Uft|P4|RN|AP|GC|UN|Sn|OF)]>");
                        newColumn3.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "<[Start Northing(Uft|P4|RN|AP|GC|UN|Sn|OF)]>");

                        alignmentColumnStyles2.Add();
                        alignmentColumnStyles2[alignmentColumnStyles2.Count - 1].HeaderStringFormatted = "Length";
                        SegmentColumnStyle newColumn4 = alignmentColumnStyles2[alignmentColumnStyles2.Count - 1] as SegmentColumnStyle;
                        // Length is filled for tangent, curve and spiral rows alike.
                        newColumn4.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "<[Length(Uft|P2|RN|AP|GC|UN|Sn|OF)]>");
                        newColumn4.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "<[Length(Uft|P2|RN|AP|GC|UN|Sn|OF)]>");
                        newColumn4.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "<[Length(Uft|P2|RN|AP|GC|UN|Sn|OF)]>");

                        alignmentColumnStyles2.Add();
                        alignmentColumnStyles2[alignmentColumnStyles2.Count - 1].HeaderStringFormatted = "Bearing";
                        SegmentColumnStyle newColumn5 = alignmentColumnStyles2[alignmentColumnStyles2.Count - 1] as SegmentColumnStyle;
                        // Uses the same per-segment rule as the first style's bearing column:
                        // tangent direction, then chord direction, with spiral rows blank.
                        newColumn5.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "<[Tangent Direction(Udeg|FDMSdSp|MB|P4|RN|DSn|CU|AP|EN|DZY|OF)]>");
                        newColumn5.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "<[Chord Direction(Udeg|FDMSdSp|MB|P4|RN|DSn|CU|AP|EN|DZY|OF)]>");
                        newColumn5.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "");

                        alignmentColumnStyles2.Add();
                        alignmentColumnStyles2[alignmentColumnStyles2.Count - 1].HeaderStringFormatted = "Spiral Offset";
                        SegmentColumnStyle newColumn6 = alignmentColumnStyles2[alignmentColumnStyles2.Count - 1] as SegmentColumnStyle;
                        newColumn6.SetContentStringFormatted(TableSegmentDataType.RadiusAndTangentSegment, "");
                        newColumn6.SetContentStringFormatted(TableSegmentDataType.CurveSegment, "");
                        // Only spiral rows get a value in this column.
                        newColumn6.SetContentStringFormatted(TableSegmentDataType.SpiralSegment, "<[P(Uft|P2|RN|AP|GC|UN|Sn|OF)]>");

                        // Both styles add PT, Chainage and Easting first, so sort column 3 lands
                        // on the same header in each.
                        alignmentTableStyle2.SortingColumn = 3;
                    }
                    catch (Autodesk.Civil.CivilException ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    tr.Commit();
                    // The message is written inside the using block, after the commit, and only on
                    // the creation path.
                    aeditor.WriteMessage("Created Table Style: 'Table Style 02'");
                }

                #endregion
            }
            catch (Autodesk.Civil.CivilException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Creates the "Depth To Invert" profile data band style in one transaction and configures
        /// its title and per-position label styles. If a style of that name exists, the return
        /// inside the using block disposes the transaction uncommitted and changes nothing.
        /// InsertDepthToInvertBand looks this style up by name, so this must have run in a drawing
        /// before that command can add the band.
        /// </summary>
        [CommandMethod("CreateBand")]
        public static void createBand()
        {

            CivilDocument civDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor aeditor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                if (civDoc.Styles.BandStyles.ProfileViewProfileDataBandStyles.Contains("Depth To Invert"))
                {
                    return;
                }

                // Add returns the id of a new band style with default settings and default label
                // styles. Each of those label styles is opened through its id property below.
                ObjectId idNewInvertBand = civDoc.Styles.BandStyles.ProfileViewProfileDataBandStyles.Add("Depth To Invert");
                
                ProfileDataBandStyle dtiBandStyle = null;
                LabelStyle dtiBandStyleLabelStyle;
                LabelStyleTextComponent dtiBandStyleTextStyleComponent;
                LabelStyle majorMinorHGPLabelStyles;
                try
                {
                    dtiBandStyle = idNewInvertBand.GetObject(OpenMode.ForWrite) as ProfileDataBandStyle;
                }
                catch (Autodesk.Civil.CivilException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                // Sets the band height, a wider title box and no gap from the band above. The
                // title box is placed outside the band, with its text centred.
                dtiBandStyle.BandHeight = 0.015;
                dtiBandStyle.TextBoxWidth = 0.050;       // compensate for long text
                dtiBandStyle.OffsetFromBand = 0.000;     // no offset
                dtiBandStyle.TextBoxPosition = BandTitleBoxPosition.Outside;
                dtiBandStyle.TextLocation = BandTitleTextLocation.Center;
                dtiBandStyleLabelStyle = null;
                try
                {
                    dtiBandStyleLabelStyle = dtiBandStyle.TitleTextLabelStyleId.GetObject(OpenMode.ForWrite) as LabelStyle;
                }
                catch (Autodesk.Civil.CivilException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                dtiBandStyleTextStyleComponent = null;
                try
                {
                    // Takes the first text component of the default title label style. This needs
                    // that style to have at least one text component for index 0 to exist.
                    dtiBandStyleTextStyleComponent = dtiBandStyleLabelStyle.GetComponents(LabelStyleComponentType.Text)[0].GetObject(OpenMode.ForWrite) as LabelStyleTextComponent ;
                }
                catch (Autodesk.Civil.CivilException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                // Turns the title into a fixed caption. The name and contents change, the text
                // height is 0.0035, and an X offset of 0.005 moves it away from the anchor.
                dtiBandStyleTextStyleComponent.Name = "Depth To Invert";
                dtiBandStyleTextStyleComponent.General.AnchorLocation.Value = AnchorPointType.BottomLeft;
                dtiBandStyleTextStyleComponent.Text.Contents.Value = "Depth To Invert";
                dtiBandStyleTextStyleComponent.Text.Height.Value = 0.0035;
                dtiBandStyleTextStyleComponent.Text.Attachment.Value = LabelTextAttachmentType.MiddleLeft;
                dtiBandStyleTextStyleComponent.Text.XOffset.Value = 0.005;

                majorMinorHGPLabelStyles = null;
                try
                {
                    // Each label style is opened for write, since changeLabel and deleteLabel
                    // remove and add its components.
                    majorMinorHGPLabelStyles = dtiBandStyle.MajorIncrementLabelStyleId.GetObject(OpenMode.ForWrite) as LabelStyle;
                }
                catch (Autodesk.Civil.CivilException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                // Major, minor and HGP label styles are rebuilt by changeLabel to show the depth
                // value. Station equation, incremental distance and VGP label styles are emptied
                // by deleteLabel. The band therefore prints depths only at major and minor station
                // ticks and at HGP positions.
                changeLabel(civDoc, majorMinorHGPLabelStyles);
                majorMinorHGPLabelStyles = dtiBandStyle.MinorIncrementLabelStyleId.GetObject(OpenMode.ForWrite) as LabelStyle;
                changeLabel(civDoc, majorMinorHGPLabelStyles);
                majorMinorHGPLabelStyles = dtiBandStyle.StationEquationLabelStyleId.GetObject(OpenMode.ForWrite) as LabelStyle;
                deleteLabel(civDoc, majorMinorHGPLabelStyles);
                majorMinorHGPLabelStyles = dtiBandStyle.IncrementalDistanceLabelStyleId.GetObject(OpenMode.ForWrite) as LabelStyle;
                deleteLabel(civDoc, majorMinorHGPLabelStyles);
                majorMinorHGPLabelStyles = dtiBandStyle.HGPLabelStyleId.GetObject(OpenMode.ForWrite) as LabelStyle;
                changeLabel(civDoc, majorMinorHGPLabelStyles);
                majorMinorHGPLabelStyles = dtiBandStyle.VGPLabelStyleId.GetObject(OpenMode.ForWrite) as LabelStyle;
                deleteLabel(civDoc, majorMinorHGPLabelStyles);

                // One commit covers the new band style, its title text and every label style
                // edited above.
                tr.Commit();
                aeditor.WriteMessage("Created band style for profile data:'Depth To Invert'");
            }
        }

        /// <summary>
        /// Replaces every text component of a label style with a single "Depth To Invert" text
        /// showing Profile1's elevation minus Profile2's. The caller must pass a label style opened
        /// for write, since components are removed and added. Names are gathered in a read-only
        /// first pass, and every removal happens by name in the second pass.
        /// </summary>
        public static void changeLabel(CivilDocument civDoc, LabelStyle labelStyleband)
        {
            ObjectIdCollection labelStyleBandTextComps = labelStyleband.GetComponents(LabelStyleComponentType.Text);
            var idList = new List<string>();
            foreach (ObjectId idtc in labelStyleBandTextComps)
            {
                LabelStyleTextComponent tempLsTextComp = null;

                try
                {
                    tempLsTextComp = idtc.GetObject(OpenMode.ForRead) as LabelStyleTextComponent;
                }
                catch (Autodesk.Civil.CivilException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                idList.Add(tempLsTextComp.Name);
            }
            // Removes each collected name in turn. A failing removal shows its message, and the
            // loop goes on with the next name.
            for (int i = 0; i < idList.Count; i++)
            {
                try
                {
                    labelStyleband.RemoveComponent(idList[i]);
                }
                catch (Autodesk.Civil.CivilException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            // After the removals, the component added here is the only text component. That is why
            // index 0 of GetComponents below is this new one.
            ObjectId idLsTextCompNew = labelStyleband.AddComponent("Depth To Invert", LabelStyleComponentType.Text);
            LabelStyleTextComponent tempLsTextCompNew = null;

            try
            {
                tempLsTextCompNew = labelStyleband.GetComponents(LabelStyleComponentType.Text)[0].GetObject(OpenMode.ForWrite) as LabelStyleTextComponent;
            }
            catch (Autodesk.Civil.CivilException ex)
            {
                MessageBox.Show(ex.Message);
            }
            tempLsTextCompNew.Name = "Depth To Invert";
            tempLsTextCompNew.General.AnchorLocation.Value = AnchorPointType.MiddleLeft;
            // Profile1 and Profile2 are the two profiles assigned to the band item.
            // InsertDepthToInvertBand sets Profile1 to the picked surface profile and Profile2 to
            // the invert profile, so a surface of 105.20 over an invert of 102.70 labels as 2.50.
            tempLsTextCompNew.Text.Contents.Value = "<[Profile1 Elevation Minus Profile2 Elevation(Um|P2|RN|AP|GC|UN|Sn|OF)]>";
            tempLsTextCompNew.Text.Height.Value = 0.0035;
            // Math.PI / 2 radians is 90 degrees, so the value is written vertically along the
            // station position.
            tempLsTextCompNew.Text.Angle.Value = Math.PI / 2;
            tempLsTextCompNew.Text.Attachment.Value = LabelTextAttachmentType.MiddleCenter;

        }

        /// <summary>
        /// Uses the same two-pass removal as changeLabel but adds nothing back. The label style is
        /// left with no text components, so that band position prints no text. Only Text components
        /// are queried, so lines, blocks and other component types stay.
        /// </summary>
        public static void deleteLabel(CivilDocument civDoc, LabelStyle labelStyleband)
        {
            ObjectIdCollection labelStyleBandTextComps = labelStyleband.GetComponents(LabelStyleComponentType.Text);
            var idList = new List<string>();
            foreach (ObjectId idtc in labelStyleBandTextComps)
            {
                LabelStyleTextComponent tempLsTextComp = null;

                try
                {
                    tempLsTextComp = idtc.GetObject(OpenMode.ForRead) as LabelStyleTextComponent;
                }
                catch (Autodesk.Civil.CivilException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                idList.Add(tempLsTextComp.Name);
            }
            for (int i = 0; i < idList.Count; i++)
            {
                try
                {
                    labelStyleband.RemoveComponent(idList[i]);
                }
                catch (Autodesk.Civil.CivilException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        
        /// <summary>
        /// Builds or reuses the "Invert Level Profile" on the picked view's alignment from pipe
        /// inverts, then adds a "Depth To Invert" band to the view's bottom bands. Pressure pipes
        /// in the view are read first. Then gravity pipes from every network, filtered to those
        /// displayed in this view, are read in nested transaction tr2. All changes reach the
        /// drawing only when the outer transaction commits at the end, and that happens only when
        /// the flag below is true.
        /// </summary>
        [CommandMethod("InsertDepthToInvertBand")]
        public static void InsertDTIInvertBand()
        {
            try
            {

                CivilDocument civDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                Editor aeditor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                // Set true when any pressure pipe or any gravity pipe shown in the view yields
                // stations. The gravity pass sets it back to false on any failure. It gates both
                // the band insertion and the final commit of the outer transaction.
                bool hasPressurePipeNetworkinProfileView = false;
                PromptEntityResult pepr = null;
                ObjectId viewHandle = ObjectId.Null;
                using (Transaction tr = db.TransactionManager.StartTransaction()) //Starts Transaction
                {

                    //Prompts For Profile View
                    PromptEntityOptions peo = new PromptEntityOptions("\n Select a ProfileView : ");
                    // AutoCAD requires SetRejectMessage before AddAllowedClass. With exactMatch
                    // true, only objects of exactly the ProfileView class can be picked.
                    peo.SetRejectMessage("\n Not a ProfileView");
                    peo.AddAllowedClass(typeof(ProfileView), true);
                    pepr = aeditor.GetEntity(peo);
                    if (pepr.Status != PromptStatus.OK)
                    {
                        // A cancelled or failed pick leaves the command here, and the using block
                        // disposes the transaction without changes.
                        return;
                    }
                    // Keeps the view's id so each gravity pipe's list of displaying views can be
                    // checked for it later.
                    viewHandle = pepr.ObjectId;

                    //Gets ProfileView
                    try
                    {
                        profileView = pepr.ObjectId.GetObject(OpenMode.ForWrite) as ProfileView;
                    }
                    catch (Autodesk.Civil.CivilException ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    string alignmentName = profileView.AlignmentName;
                    ProfileViewPressurePart pvppTemp = null;
                    PressurePipe pP2 = null;
                    // Returns the view's own representations of pressure parts, not the parts
                    // themselves. Each entry's ModelPartId leads to the network part.
                    ObjectIdCollection pInViewsId = profileView.GetPressureNetworkPartsInGraph();
                    if (pInViewsId.Count != 0)
                    {

                        // Maps station to invert elevation. Because keys are stations, a station
                        // shared by two pipe ends gives one entry.
                        var stationElementDict = new Dictionary<double, double>();
                        for (int i = 0; i < pInViewsId.Count; i++)
                        {
                            try
                            {
                                pvppTemp = tr.GetObject(pInViewsId[i], OpenMode.ForWrite) as ProfileViewPressurePart;
                            }
                            catch (Autodesk.Civil.CivilException ex)
                            {
                                MessageBox.Show(ex.Message);
                            }

                            try
                            {
                                // The as cast yields null for pressure parts that are not pipes.
                                // The null check below skips those, so only pipes contribute
                                // stations.
                                pP2 = tr.GetObject(pvppTemp.ModelPartId, OpenMode.ForRead) as PressurePipe;
                            }
                            catch (Autodesk.Civil.CivilException ex)
                            {
                                MessageBox.Show(ex.Message);
                            }

                            if (pP2 != null)
                            {
                                try
                                {
                                    hasPressurePipeNetworkinProfileView = true;
                                    try
                                    {
                                        // Invert is the stored elevation minus half the inner
                                        // diameter. Example: start elevation 101.50 with inner
                                        // diameter 0.30 gives 101.35 at the start station. The
                                        // indexer overwrites, so a station already present takes
                                        // the value from the pipe read last.
                                        stationElementDict[pP2.StartStation] = pP2.StartElevation - pP2.InnerDiameter / 2;
                                        stationElementDict[pP2.EndStation] = pP2.EndElevation - pP2.InnerDiameter / 2;
                                    }
                                    catch (Autodesk.Civil.CivilException ex)
                                    {
                                        MessageBox.Show(ex.Message);
                                    }
                                }
                                catch (Autodesk.Civil.CivilException ex)
                                {
                                    if (ex.Message.Contains("Retrieve attribute failed"))
                                    {
                                        System.Windows.Forms.MessageBox.Show("ReferenceAlignmentName Not Found!");
                                        hasPressurePipeNetworkinProfileView = false;
                                        break;
                                    }
                                }
                            }
                            
                        }
                        var orderedStationElementDict = new Dictionary<double, double>();
                        
                        // A profile is built only when at least one pressure pipe gave a station.
                        if (stationElementDict.Count > 0) //Sorts the Dictionary
                        {
                            // Rebuilds the map in descending station order. The PVI loop below
                            // reads it with ElementAt from the last index back to 0, so PVIs are
                            // added from the lowest station upward. Example: stations 0, 25 and 50
                            // are inserted as 50, 25, 0; i = 2 reads 0, i = 1 reads 25, i = 0
                            // reads 50.
                            foreach (KeyValuePair<double, double> item in stationElementDict.OrderByDescending(x => x.Key))
                            {
                                orderedStationElementDict.Add(item.Key, item.Value);
                            }
                            // Uses the first profile style and the first profile label set style
                            // in the drawing. They matter only if the profile has to be created.
                            ObjectId profileStyleId = civDoc.Styles.ProfileStyles[0];
                            ObjectId profileLabelSetStyleId = civDoc.Styles.LabelSetStyles.ProfileLabelSetStyles[0];
                            ObjectId newInvertLevelProfileId = ObjectId.Null;
                            Alignment profileAlign2 = null;
                            ObjectIdCollection ids3 = null;
                            Autodesk.Civil.DatabaseServices.Profile prof = null;

                            try
                            {
                                #region Gets or Creates Profile "Invert Level Profile".

                                try
                                {
                                    profileAlign2 = tr.GetObject(profileView.AlignmentId, OpenMode.ForWrite) as Alignment;
                                    ids3 = profileAlign2.GetProfileIds();
                                }
                                catch (Autodesk.Civil.CivilException ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }

                                // Scans every profile on the alignment without stopping at a
                                // match. If several share the name, the last one found is used.
                                foreach (ObjectId pId in ids3)
                                {
                                    
                                    try
                                    {
                                        prof = tr.GetObject(pId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Profile;
                                    }
                                    catch (Autodesk.Civil.CivilException ex)
                                    {
                                        MessageBox.Show(ex.Message);
                                    }
                                    if (prof.Name == "Invert Level Profile")
                                    {
                                        newInvertLevelProfileId = pId;
                                    }
                                    
                                }
                                if (newInvertLevelProfileId == ObjectId.Null)
                                {
                                    // CreateByLayout adds a new layout profile with no PVIs to the
                                    // view's alignment, on the view's layer.
                                    newInvertLevelProfileId = Autodesk.Civil.DatabaseServices.Profile.CreateByLayout("Invert Level Profile", profileView.AlignmentId, profileView.LayerId, profileStyleId, profileLabelSetStyleId);
                                }
                                #endregion
                            }
                            catch (Autodesk.Civil.CivilException ex)
                            {
                                MessageBox.Show(ex.Message);
                            }

                            Autodesk.Civil.DatabaseServices.Profile nProf = null;
                            try
                            {
                                nProf = tr.GetObject(newInvertLevelProfileId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Profile;
                                newProf = nProf;
                            }
                            catch (Autodesk.Civil.CivilException ex)
                            {
                                MessageBox.Show(ex.Message);
                            }


                            // PVIs are added only to a profile that has none. An invert profile
                            // that already has PVIs is left as it is here; UpdateProfile is the
                            // command that rewrites its elevations.
                            if (nProf.PVIs.Count == 0)
                            {
                                //Creates PVI's from Dictironary in reverse
                                for (int i = orderedStationElementDict.Count - 1; i >= 0; i--)
                                {
                                    nProf.PVIs.AddPVI(orderedStationElementDict.ElementAt(i).Key, orderedStationElementDict.ElementAt(i).Value);
                                }
                            }
                        }
                    }
                    // tr2 is nested in tr. Its commit hands its changes to tr, and they become
                    // permanent only when tr commits, which happens only if the flag is still
                    // true.
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr2 = db.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            // Reopens the view in the nested transaction and stores it in the
                            // static field, so the band code below works with this copy.
                            profileView = tr2.GetObject(profileView.Id, OpenMode.ForWrite) as ProfileView;
                        }
                        catch (Autodesk.Civil.CivilException ex)
                        {
                            MessageBox.Show(ex.Message);
                        }

                        ObjectIdCollection pnIds = new ObjectIdCollection();

                        // Gathers pipe ids from every pipe network in the drawing. The check
                        // against the selected view comes later, pipe by pipe.
                        ObjectIdCollection ids = civDoc.GetPipeNetworkIds();
                        if (ids.Count != 0)
                        {
                            foreach (ObjectId id in ids)
                            {
                                Autodesk.Civil.DatabaseServices.Network network = null;
                                try
                                {

                                    network = tr2.GetObject(id, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Network;
                                }
                                catch (Autodesk.Civil.CivilException ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                                // Throws if a network could not be opened and network stayed null.
                                foreach (ObjectId pipe2Id in network.GetPipeIds())
                                {
                                    pnIds.Add(pipe2Id);
                                }
                            }
                            var stationElementDict = new Dictionary<double, double>();

                            for (int i = 0; i < pnIds.Count; i++)
                            {
                                Autodesk.Civil.DatabaseServices.Pipe pipe = null;
                                try
                                {
                                    pipe = tr2.GetObject(pnIds[i], OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Pipe;
                                }
                                catch (Autodesk.Civil.CivilException ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                                // Keeps only pipes whose list of displaying profile views contains
                                // the selected view's id.
                                if (pipe.GetProfileViewsDisplayingMe().Contains(viewHandle))
                                {

                                    if (pipe != null)
                                    {
                                        try
                                        {

                                            hasPressurePipeNetworkinProfileView = true;
                                            // Gravity inverts use the end point's Z minus half of
                                            // InnerDiameterOrWidth. Example: Z 98.40 with width
                                            // 0.60 gives 98.10. A station already in the map is
                                            // overwritten, as in the pressure pass.
                                            stationElementDict[pipe.StartStation] = pipe.StartPoint.Z - pipe.InnerDiameterOrWidth / 2;
                                            stationElementDict[pipe.EndStation] = pipe.EndPoint.Z - pipe.InnerDiameterOrWidth / 2;
                                        }
                                        catch (Autodesk.Civil.CivilException ex)
                                        {
                                            // Any failure reading a pipe clears the flag and stops
                                            // the pipe loop. The flag gates the band and the outer
                                            // commit, so one failing pipe discards all of this
                                            // command's changes, including those from the pressure
                                            // pass.
                                            if (ex.Message.Contains("Retrieve attribute failed"))
                                            {
                                                System.Windows.Forms.MessageBox.Show("ReferenceAlignmentName Not Found!", "SOLTENIX Utility", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                hasPressurePipeNetworkinProfileView = false;
                                                break;
                                            }
                                            else
                                            {
                                                System.Windows.Forms.MessageBox.Show("Stations Data not found!", "SOLTENIX Utility", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                hasPressurePipeNetworkinProfileView = false;
                                                break;
                                            }
                                        }
                                        catch
                                        {
                                            System.Windows.Forms.MessageBox.Show("Stations Data not found!", "SOLTENIX Utility", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            hasPressurePipeNetworkinProfileView = false;
                                            break;
                                        }
                                    }
                                }
                            }

                            var orderedStationElementDict = new Dictionary<double, double>();
                            // Uses the same descending rebuild as the pressure pass. It also runs
                            // when no gravity pipe matched, giving an empty map.
                            foreach (KeyValuePair<double, double> item2 in stationElementDict.OrderByDescending(x => x.Key))
                            {
                                orderedStationElementDict.Add(item2.Key, item2.Value);
                            }
                            ObjectId profileStyleId = ObjectId.Null;
                            try
                            {
                                profileStyleId = civDoc.Styles.ProfileStyles[0];
                            }
                            catch (Autodesk.Civil.CivilException ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            ObjectId profileLabelSetStyleId = ObjectId.Null;
                            try
                            {
                                profileLabelSetStyleId = civDoc.Styles.LabelSetStyles.ProfileLabelSetStyles[0];
                            }
                            catch (Autodesk.Civil.CivilException ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            // default(ObjectId) equals ObjectId.Null, so the check after the scan
                            // still sees "not found" when no profile has the name.
                            ObjectId newInvertLevelProfileId = default(ObjectId);

                            Alignment profileAlign2 = null;
                            Autodesk.Civil.DatabaseServices.Profile prof = null;
                            try
                            {
                                try
                                {

                                    profileAlign2 = tr2.GetObject(profileView.AlignmentId, OpenMode.ForWrite) as Alignment;
                                }
                                catch (Autodesk.Civil.CivilException ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                                ObjectIdCollection ids3 = profileAlign2.GetProfileIds();
                                #region Gets or Creates Profile "Invert Level Profile".

                                foreach (ObjectId pId in ids3)
                                {
                                    try
                                    {

                                        prof = tr2.GetObject(pId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Profile;
                                    }
                                    catch (Autodesk.Civil.CivilException ex)
                                    {
                                        MessageBox.Show(ex.Message);
                                    }

                                    if (prof.Name == "Invert Level Profile")
                                    {
                                        newInvertLevelProfileId = pId;
                                    }

                                }
                                if (newInvertLevelProfileId == ObjectId.Null)
                                {
                                    newInvertLevelProfileId = Autodesk.Civil.DatabaseServices.Profile.CreateByLayout("Invert Level Profile", profileView.AlignmentId, profileView.LayerId, profileStyleId, profileLabelSetStyleId);
                                }
                                #endregion
                            }
                            catch (Autodesk.Civil.CivilException ex)
                            {
                                MessageBox.Show(ex.Message);
                            }

                            Autodesk.Civil.DatabaseServices.Profile nProf2 = null;
                            try
                            {
                                nProf2 = tr2.GetObject(newInvertLevelProfileId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Profile;
                                newProf = nProf2;
                            }
                            catch (Autodesk.Civil.CivilException ex)
                            {
                                MessageBox.Show(ex.Message);
                            }

                            // When the pressure pass already filled the profile, it has PVIs and
                            // no gravity stations are added. When the profile was just created and
                            // the map is empty, it stays without PVIs.
                            if (nProf2.PVIs.Count == 0)
                            {
                                //Creates PVI's from Dictironary in reverse
                                for (int i = orderedStationElementDict.Count - 1; i >= 0; i--)
                                {
                                    try
                                    {
                                        nProf2.PVIs.AddPVI(orderedStationElementDict.ElementAt(i).Key, orderedStationElementDict.ElementAt(i).Value);
                                    }
                                    catch (Autodesk.Civil.CivilException ex)
                                    {
                                        MessageBox.Show(ex.Message);
                                    }

                                }
                            }
                        }
                        // Commits tr2 into the outer transaction only. Nothing is final until tr
                        // commits.
                        tr2.Commit();
                    }
                    
                    #region Displays surface Profile in Bottom Band

                    ObjectId dtiBandID = ObjectId.Null;
                    // The band is added, and tr commits, only when some pipe contributed stations
                    // and no gravity pipe failed.
                    if (hasPressurePipeNetworkinProfileView)
                    {

                        using (Autodesk.AutoCAD.DatabaseServices.Transaction tr3 = db.TransactionManager.StartTransaction()) //Starts Transaction
                        {
                            try
                            {
                                // The view's bottom band items are edited as a collection. They
                                // reach the view only through SetBottomBandItems below.
                                ProfileViewBandItemCollection profileViewBandItems = profileView.Bands.GetBottomBandItems();
                                BandStyleCollection bandStyles = civDoc.Styles.BandStyles.ProfileViewProfileDataBandStyles;
                                ObjectId surfaceProfileId = ObjectId.Null;
                                // Finds the band style by name among profile data band styles, so
                                // createBand must already have run in this drawing. A valid
                                // newProf is also required, since it becomes Profile2.
                                for (int i = 0; i < bandStyles.Count; i++)
                                {
                                    Autodesk.Civil.DatabaseServices.Styles.BandStyle bs = null;
                                    try
                                    {
                                        bs = bandStyles[i].GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.BandStyle;
                                    }
                                    catch (Autodesk.Civil.CivilException ex)
                                    {
                                        MessageBox.Show(ex.Message);
                                    }
                                    if (bs.Name == "Depth To Invert"&&newProf!=null)
                                    {
                                        //Prompts For Surface Alignment To Be Added
                                        PromptEntityOptions pe = new PromptEntityOptions("\n Select a Surface Profile : ");
                                        pe.SetRejectMessage("\n Not a Surface Profile");
                                        // Any Profile entity can be picked. The picked one becomes
                                        // Profile1, the profile whose elevation the band's labels
                                        // subtract from.
                                        pe.AddAllowedClass(typeof(Autodesk.Civil.DatabaseServices.Profile), true);
                                        PromptEntityResult per = aeditor.GetEntity(pe);
                                        if (per.Status != PromptStatus.OK)
                                        {
                                            // Cancelling here leaves without committing tr3 or tr.
                                            // The invert profile and its PVIs created earlier in
                                            // this command are rolled back with them.
                                            return;
                                        }
                                        surfaceProfileId = per.ObjectId;

                                        dtiBandID = bs.Id;
                                        Autodesk.Civil.DatabaseServices.Profile surfaceProfile = null;

                                        try
                                        {
                                            surfaceProfile = tr3.GetObject(surfaceProfileId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Profile;
                                        }
                                        catch (Autodesk.Civil.CivilException ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }

                                        double s = surfaceProfile.StartingStation;

                                        double e = surfaceProfile.EndingStation;


                                        // Add appends an item for the "Depth To Invert" style, so
                                        // Last() below is that new item.
                                        profileViewBandItems.Add(dtiBandID);


                                        profileViewBandItems.Last().Gap = 0.000;
                                        profileViewBandItems.Last().ShowLabels = true;     // show station labels
                                        // Station labels appear every 100 units for major ticks
                                        // and every 10 for minor ticks. The label styles set up by
                                        // changeLabel print the depth at those positions.
                                        profileViewBandItems.Last().MajorInterval = 100;   // set station labels spacing
                                        profileViewBandItems.Last().MinorInterval = 10;   // set station labels spacing
                                        // This pairing gives the label expression "Profile1 minus
                                        // Profile2" the meaning surface elevation minus invert
                                        // elevation.
                                        profileViewBandItems.Last().Profile1Id = surfaceProfile.ObjectId;
                                        profileViewBandItems.Last().Profile2Id = newProf.ObjectId;
                                        profileView.Bands.SetBottomBandItems(profileViewBandItems);
                                        // Stops after one band is added, even if more band styles
                                        // carry the same name.
                                        break;
                                    }
                                }
                            }
                            catch (Autodesk.Civil.CivilException ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            tr3.Commit();
                        }

                        #endregion
                        // Makes every nested commit permanent. When the flag is false, tr is
                        // disposed instead and all edits of this run are undone.
                        tr.Commit();
                    }
                }
            }
            catch (Autodesk.Civil.CivilException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Rewrites the elevations of the existing "Invert Level Profile" PVIs from the pipes shown
        /// in a picked view. It does a pressure pass and a gravity pass, each in its own nested
        /// transaction, with a regen after each. The outer transaction commits at the end. PVI
        /// stations never change; elevations are paired with pipe stations by position.
        /// </summary>
        [CommandMethod("UpdateProfile")]
        public void UpdateProfile()
        {
            try
            {
                CivilDocument civDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                Editor aeditor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                PromptEntityResult pepr = null;
                ObjectId viewHandle = ObjectId.Null;
                ObjectId newInvertLevelProfileId = ObjectId.Null;

                // With no active civil document, nothing is prompted and only a message is
                // written.
                if (civDoc != null)
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction()) //Starts Transaction
                    {
                        //Prompts For Profile View
                        PromptEntityOptions peo = new PromptEntityOptions("\n Select a ProfileView : ");
                        peo.SetRejectMessage("\n Not a ProfileView");
                        peo.AddAllowedClass(typeof(Autodesk.Civil.DatabaseServices.ProfileView), true);
                        pepr = aeditor.GetEntity(peo);
                        if (pepr.Status != PromptStatus.OK)
                        {
                            return;
                        }
                        viewHandle = pepr.ObjectId;
                        try
                        {
                            profileView = pepr.ObjectId.GetObject(OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.ProfileView;
                        }
                        catch (Autodesk.Civil.CivilException ex)
                        {
                            MessageBox.Show(ex.Message);
                        }

                        if (profileView != null)
                        {

                            try
                            {
                                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr2 = db.TransactionManager.StartTransaction())
                                {
                                    
                                    try
                                    {
                                        profileView = tr2.GetObject(profileView.Id, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.ProfileView;
                                    }
                                    catch (Autodesk.Civil.CivilException ex)
                                    {
                                        MessageBox.Show(ex.Message);
                                    }

                                    ObjectIdCollection pInViewsId = profileView.GetPressureNetworkPartsInGraph();
                                    // The pressure pass edits nothing when the view shows no
                                    // pressure parts. In that case tr2 is disposed without a
                                    // commit.
                                    if (pInViewsId.Count != 0)
                                    {

                                        var stationElementDict = new Dictionary<double, double>();
                                        for (int i = 0; i < pInViewsId.Count; i++)
                                        {
                                            Autodesk.Civil.DatabaseServices.ProfileViewPressurePart pvppTemp = null;
                                            try
                                            {
                                                pvppTemp = tr2.GetObject(pInViewsId[i], OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.ProfileViewPressurePart;
                                            }
                                            catch (Autodesk.Civil.CivilException ex)
                                            {
                                                MessageBox.Show(ex.Message);
                                            }
                                            Autodesk.Civil.DatabaseServices.PressurePipe pP2 = null;
                                            try
                                            {

                                                pP2 = tr2.GetObject(pvppTemp.ModelPartId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.PressurePipe;
                                            }
                                            catch (Autodesk.Civil.CivilException ex)
                                            {
                                                MessageBox.Show(ex.Message);
                                            }
                                            if (pP2 != null)
                                            {
                                                try
                                                {
                                                    // Uses the same invert formula as
                                                    // InsertDepthToInvertBand. A failure shows a message
                                                    // and stops collecting, and the update below goes on
                                                    // with the stations gathered so far.
                                                    stationElementDict[pP2.StartStation] = pP2.StartElevation - pP2.InnerDiameter / 2;
                                                    stationElementDict[pP2.EndStation] = pP2.EndElevation - pP2.InnerDiameter / 2;
    
                                                }
                                                catch (Autodesk.Civil.CivilException ex)
                                                {
                                                    if (ex.Message.Contains("Retrieve attribute failed"))
                                                    {
                                                        System.Windows.Forms.MessageBox.Show("ReferenceAlignmentName Not Found!", "SOLTENIX Utility", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        System.Windows.Forms.MessageBox.Show("Stations Data not found!", "SOLTENIX Utility", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        break;
                                                    }
                                                }
                                                catch
                                                {
                                                    System.Windows.Forms.MessageBox.Show("Stations Data not found!", "SOLTENIX Utility", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    break;
                                                }
                                                
                                            }
                                        }
                                        var orderedStationElementDict = new Dictionary<double, double>();
                                        foreach (KeyValuePair<double, double> item in stationElementDict.OrderByDescending(x => x.Key))
                                        {
                                            orderedStationElementDict.Add(item.Key, item.Value);
                                        }
                                        #region UpdatingInnvertLevelProfile
                                        ObjectIdCollection ids3 = null;
                                        try
                                        {
                                            Alignment profileAlign2 = null;

                                            ObjectId profileStyleId = ObjectId.Null;
                                            ObjectId profileLabelSetStyleId = ObjectId.Null;

                                            try
                                            {

                                                profileAlign2 = tr2.GetObject(profileView.AlignmentId, OpenMode.ForWrite) as Alignment;
                                            }
                                            catch (Autodesk.Civil.CivilException ex)
                                            {
                                                MessageBox.Show(ex.Message);
                                            }
                                            ids3 = profileAlign2.GetProfileIds();
                                            try
                                            {
                                                profileStyleId = civDoc.Styles.ProfileStyles[0];
                                            }
                                            catch (Autodesk.Civil.CivilException ex)
                                            {
                                                MessageBox.Show(ex.Message);
                                            }
                                            try
                                            {
                                                profileLabelSetStyleId = civDoc.Styles.LabelSetStyles.ProfileLabelSetStyles[0];
                                            }
                                            catch (Autodesk.Civil.CivilException ex)
                                            {
                                                MessageBox.Show(ex.Message);
                                            }
                                            Autodesk.Civil.DatabaseServices.Profile prof = null;

                                            foreach (ObjectId pId in ids3)
                                            {
                                                try
                                                {
                                                    prof = tr2.GetObject(pId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Profile;
                                                }
                                                catch (Autodesk.Civil.CivilException ex)
                                                {
                                                    MessageBox.Show(ex.Message);
                                                }
                                                if (prof.Name == "Invert Level Profile")
                                                {
                                                    newInvertLevelProfileId = pId;
                                                }
                                            }
                                            // A profile created here has no PVIs, so the elevation
                                            // loop below changes nothing for it in this run.
                                            if (newInvertLevelProfileId == ObjectId.Null)
                                            {
                                                newInvertLevelProfileId = Autodesk.Civil.DatabaseServices.Profile.CreateByLayout("Invert Level Profile", profileView.AlignmentId, profileView.LayerId, profileStyleId, profileLabelSetStyleId);
                                            }
                                        }
                                        catch (Autodesk.Civil.CivilException ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }

                                        Autodesk.Civil.DatabaseServices.Profile nProf = null;
                                        try
                                        {
                                            nProf = tr2.GetObject(newInvertLevelProfileId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Profile;
                                            newProf = nProf;
                                        }
                                        catch (Autodesk.Civil.CivilException ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }

                                        // Pairs PVIs with stored elevations by position, not by
                                        // station. The first PVI gets the lowest station's value,
                                        // the next the second lowest, and so on. Example: the map
                                        // {50:99.0, 25:99.5, 0:100.0} with three PVIs sets 100.0,
                                        // 99.5, then 99.0. PVIs beyond the map's count keep their
                                        // elevation, and extra map entries are unused.
                                        ProfilePVICollection pvic = newProf.PVIs;
                                        int dictCount = orderedStationElementDict.Count;
                                        foreach (var p in pvic)
                                        {
                                            dictCount = dictCount - 1;


                                            //Creates PVI's from Dictironary in reverse
                                            while (dictCount >= 0)
                                            {
                                                p.Elevation = orderedStationElementDict.Values.ElementAt(dictCount);
                                                break;
                                            }
                                        }

                                        #endregion
                                        tr2.Commit();
                                    }
                                }
                            }
                            catch (Autodesk.Civil.CivilException ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            // Redraws the drawing so the pressure-pass elevations show before the
                            // gravity pass starts.
                            aeditor.Regen();
                            try
                            {
                                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr2 = db.TransactionManager.StartTransaction())
                                {

                                    try
                                    {
                                        profileView = tr2.GetObject(profileView.Id, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.ProfileView;
                                    }
                                    catch (Autodesk.Civil.CivilException ex)
                                    {
                                        MessageBox.Show(ex.Message);
                                    }
                                    ObjectIdCollection pnIds = new ObjectIdCollection();
                                    ObjectIdCollection ids = civDoc.GetPipeNetworkIds();
                                    // Lets a failure inside the pipe loop also stop the outer loop
                                    // over networks.
                                    bool loop = true;
                                    if (ids.Count != 0)
                                    {
                                        var stationElementDict = new Dictionary<double, double>();
                                        foreach (ObjectId id in ids)
                                        {
                                            Autodesk.Civil.DatabaseServices.Network network = null;
                                            try
                                            {

                                                network = tr2.GetObject(id, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Network;
                                            }
                                            catch (Autodesk.Civil.CivilException ex)
                                            {
                                                MessageBox.Show(ex.Message);
                                            }
                                            // Opens pipes here without a try block. Only pipes
                                            // shown in the selected view contribute stations.
                                            ObjectIdCollection gravityPipeIds = network.GetPipeIds();
                                            Autodesk.Civil.DatabaseServices.Pipe pipe = null;
                                            for (int i = 0; i < gravityPipeIds.Count; i++)
                                            {
                                                pipe = tr2.GetObject(gravityPipeIds[i], OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Pipe;
                                                if (pipe.GetProfileViewsDisplayingMe().Contains(viewHandle))
                                                {
                                                    try
                                                    {

                                                        stationElementDict[pipe.StartStation] = pipe.StartPoint.Z - pipe.InnerDiameterOrWidth / 2;
                                                        stationElementDict[pipe.EndStation] = pipe.EndPoint.Z - pipe.InnerDiameterOrWidth / 2;
                                                    }
                                                    catch (Autodesk.Civil.CivilException ex)
                                                    {
                                                        if (ex.Message.Contains("Retrieve attribute failed"))
                                                        {
                                                            System.Windows.Forms.MessageBox.Show("ReferenceAlignmentName Not Found!", "SOLTENIX Utility", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                            loop = false;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            System.Windows.Forms.MessageBox.Show("Stations Data not found!", "SOLTENIX Utility", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                            loop = false;
                                                            break;
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        System.Windows.Forms.MessageBox.Show("Stations Data not found!", "SOLTENIX Utility", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        loop = false;

                                                        break;
                                                    }
                                                    
                                                }

                                                
                                            }
                                            // Leaves the network loop when the pipe loop stopped
                                            // on a failure, so collection ends for all networks.
                                            if (!loop)
                                            {
                                                break;
                                            }

                                        }
                                        var orderedStationElementDict = new Dictionary<double, double>();
                                        // Uses the same descending rebuild as the other passes, so
                                        // the positional pairing below starts from the lowest
                                        // station.
                                        foreach (KeyValuePair<double, double> item2 in stationElementDict.OrderByDescending(x => x.Key))
                                        {
                                            orderedStationElementDict.Add(item2.Key, item2.Value);
                                        }
                                        #region UpdatingInnvertLevelProfile

                                        Alignment profileAlign2 = null;
                                        ObjectId profileStyleId = ObjectId.Null;
                                        ObjectId profileLabelSetStyleId = ObjectId.Null;

                                        try
                                        {
                                            try
                                            {
                                                profileAlign2 = tr2.GetObject(profileView.AlignmentId, OpenMode.ForWrite) as Alignment;
                                            }
                                            catch (Autodesk.Civil.CivilException ex)
                                            {
                                                MessageBox.Show(ex.Message);
                                            }
                                            ObjectIdCollection ids3 = profileAlign2.GetProfileIds();
                                            try
                                            {
                                                profileStyleId = civDoc.Styles.ProfileStyles[0];
                                            }
                                            catch (Autodesk.Civil.CivilException ex)
                                            {
                                                MessageBox.Show(ex.Message);
                                            }
                                            try
                                            {
                                                profileLabelSetStyleId = civDoc.Styles.LabelSetStyles.ProfileLabelSetStyles[0];
                                            }
                                            catch (Autodesk.Civil.CivilException ex)
                                            {
                                                MessageBox.Show(ex.Message);
                                            }
                                            Autodesk.Civil.DatabaseServices.Profile prof = null;

                                            foreach (ObjectId pId in ids3)
                                            {
                                                try
                                                {
                                                    prof = tr2.GetObject(pId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Profile;
                                                }
                                                catch (Autodesk.Civil.CivilException ex)
                                                {
                                                    MessageBox.Show(ex.Message);
                                                }
                                                if (prof.Name == "Invert Level Profile")
                                                {
                                                    newInvertLevelProfileId = pId;
                                                }
                                            }
                                            if (newInvertLevelProfileId == ObjectId.Null)
                                            {
                                                newInvertLevelProfileId = Autodesk.Civil.DatabaseServices.Profile.CreateByLayout("Invert Level Profile", profileView.AlignmentId, profileView.LayerId, profileStyleId, profileLabelSetStyleId);
                                            }
                                        }
                                        catch (Autodesk.Civil.CivilException ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }

                                        Autodesk.Civil.DatabaseServices.Profile nProf2 = null;
                                        try
                                        {
                                            nProf2 = tr2.GetObject(newInvertLevelProfileId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Profile;
                                            newProf = nProf2;
                                        }
                                        catch (Autodesk.Civil.CivilException ex)
                                        {
                                            MessageBox.Show(ex.Message);
                                        }

                                        // Runs after the pressure pass. In a view with both kinds
                                        // of pipe, the gravity values overwrite by position the
                                        // elevations the pressure pass just set.
                                        ProfilePVICollection pvic = newProf.PVIs;
                                        int dictCount = orderedStationElementDict.Count;
                                        foreach (var p in pvic)
                                        {
                                            double s = p.Station;
                                            double b = p.Elevation;
                                            dictCount = dictCount - 1;


                                            //Creates PVI's from Dictironary in reverse
                                            while (dictCount >= 0)
                                            {
                                                p.Elevation = orderedStationElementDict.Values.ElementAt(dictCount);
                                                break;
                                            }
                                        }
                                    }


                                    // This commit sits outside the network check, so tr2 commits
                                    // even when the drawing has no pipe networks.
                                    tr2.Commit();
                                    #endregion
                                }
                            }
                            catch (Autodesk.Civil.CivilException ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            // Redraws again so the gravity-pass elevations and the band values
                            // that depend on them appear.
                            aeditor.Regen();
                        }
                        else
                        {
                            aeditor.WriteMessage("Drawing does not contains Network");
                        }
                        // Commits the outer transaction, making both nested passes' changes
                        // permanent.
                        tr.Commit();
                    }
                }
                else
                {
                    // Reached when no civil document is active, before any prompt.
                    aeditor.WriteMessage("Document is empty.");
                }
            }
            catch (Autodesk.Civil.CivilException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
