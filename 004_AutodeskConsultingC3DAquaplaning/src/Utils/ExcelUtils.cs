/*
 * Builds a report workbook from the form's inputs and the Aquaplane's segments and verdict, then
 * saves it in the drawing's folder. All the work happens in the constructor, which fills one sheet
 * top to bottom, moving a row counter down the sheet. Row writes each value into its own cell
 * across a row. Once the workbook is saved, the warnings label shows the file's path.
 */
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Consulting.C3D.Aquaplaning.Data;
using ClosedXML.Excel;

namespace Autodesk.Consulting.C3D.Aquaplaning.Utils
{
  /// <summary>
  /// Writes the calculation to an Excel workbook beside the drawing, named after it: the inputs,
  /// the table of segments and the result. The warnings label says where.
  /// </summary>
  public class ExcelUtils
  {
    public ExcelUtils(frmDrip form, Aquaplane aquaplane, Document doc)
    {
      // For example, a drawing named road.dwg gives road_Aquaplaning.xlsx in the same folder.
      string fileName = Path.Combine(Path.GetDirectoryName(doc.Name), Path.GetFileNameWithoutExtension(doc.Name) + "_Aquaplaning.xlsx");
      using (XLWorkbook workbook = new XLWorkbook())
      {
        IXLWorksheet sheet = workbook.Worksheets.Add("Aquaplaning");
        int row = 1;
        Row(sheet, row++, "Aquaplaning calculation", doc.Name);
        // Each bare increment leaves a blank row between the header, inputs, segment table and
        // result blocks.
        row++;
        Row(sheet, row++, "Start point X", form.XCoord);
        Row(sheet, row++, "Start point Y", form.YCoord);
        Row(sheet, row++, "Terminator", form.Terminator);
        Row(sheet, row++, "Intersection number", form.Intersection);
        Row(sheet, row++, "Texture depth (mm)", form.TextureDepth);
        Row(sheet, row++, "Rainfall intensity (mm/h)", form.Intensity);
        Row(sheet, row++, "Design speed (km/h)", form.DesignSpeed);
        Row(sheet, row++, "Friction demand high", form.Friction ? "Yes" : "No");
        Row(sheet, row++, "Aquaplaning limit (mm)", form.Limit);
        row++;
        Row(sheet, row++, "Segment", "Start X", "Start Y", "Start Z", "End X", "End Y", "End Z",
          "Length (m)", "Flow path length (m)", "Slope (%)", "Depth (mm)");
        // Segments are numbered from 1 in path order, from the start point to the cut at the
        // terminator.
        int number = 1;
        foreach (AquaplaneSegment s in aquaplane.AquaplaneSegments)
        {
          Row(sheet, row++, number++, s.StartPoint.X, s.StartPoint.Y, s.StartPoint.Z, s.EndPoint.X, s.EndPoint.Y, s.EndPoint.Z,
            s.Length, s.FlowPathLength, s.Slope, s.Depth);
        }
        row++;
        Row(sheet, row++, "Result", aquaplane.Result);
        Row(sheet, row++, "", aquaplane.Calcs1);
        Row(sheet, row++, "", aquaplane.Calcs2);
        sheet.Columns().AdjustToContents();
        workbook.SaveAs(fileName);
      }
      // This runs only after SaveAs returns, so a save that throws leaves the label unchanged.
      Process.lblWarnings.Text = "Report written to " + fileName;
    }

    /// <summary>Writes the values across the row; text that reads as a number goes in as one.</summary>
    private static void Row(IXLWorksheet sheet, int row, params object[] values)
    {
      for (int i = 0; i < values.Length; i++)
      {
        // Form text such as a limit of "4" is stored as the number 4, so the cell holds a number
        // rather than text; any other text stays as it is.
        object value = values[i] is string text && double.TryParse(text, out double number) ? number : values[i];
        sheet.Cell(row, i + 1).Value = XLCellValue.FromObject(value);
      }
    }
  }
}
