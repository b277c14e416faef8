using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Autodesk.Consulting.C3D.Aquaplaning.XML
{
  /// <summary>
  /// The XML settings file: a list of DrawingXML, one entry for each drawing, kept in dwgs; dwg is
  /// the entry of the drawing the form works on.
  /// </summary>
  public static class XMLUtils
  {
    public static string xmlFileName = Path.Combine(
      Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName,
      "Aquaplaning.xml");

    public static List<DrawingXML> dwgs = new List<DrawingXML>();
    public static DrawingXML dwg;

    /// <summary>
    /// The first entry whose property, named by matchProperty, has the value matchAttribute, or
    /// null.
    /// </summary>
    public static DrawingXML Select_XMLNode(ref List<DrawingXML> drawings, string matchProperty, string matchAttribute)
    {
      var property = typeof(DrawingXML).GetProperty(matchProperty);
      foreach (DrawingXML drawing in drawings)
      {
        if (Convert.ToString(property.GetValue(drawing, null)) == matchAttribute)
          return drawing;
      }
      return null;
    }

    /// <summary>
    /// Makes a new entry for the active drawing, holding the form's defaults, adds it to dwgs and
    /// makes it dwg. The file is not written here.
    /// </summary>
    public static void InitialiseObject()
    {
      dwg = new DrawingXML
      {
        DrawingName = frmDrip.acDoc.Name,
        XCoord = "",
        YCoord = "",
        Terminator = "",
        Intersection = "1",
        TextureDepth = "1.5",
        Intensity = "50",
        DesignSpeed = "100",
        Friction = false,
        Limit = "4"
      };
      dwgs.Add(dwg);
    }

    /// <summary>
    /// Writes the whole list to the file. The entry is dwg, which is already in the list, so the
    /// changes made to it are written with it.
    /// </summary>
    public static void UpdateXMLFileContents(DrawingXML drawing)
    {
      XmlSerializer writer = new XmlSerializer(typeof(List<DrawingXML>));
      using (StreamWriter file = new StreamWriter(xmlFileName))
        writer.Serialize(file, dwgs);
    }
  }
}
