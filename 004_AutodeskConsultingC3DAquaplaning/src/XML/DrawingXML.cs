namespace Autodesk.Consulting.C3D.Aquaplaning.XML
{
  /// <summary>
  /// One drawing's entry in the XML settings file: the form's inputs last used with it, keyed on
  /// the drawing's file name.
  /// </summary>
  public class DrawingXML
  {
    public string DrawingName { get; set; }
    public string XCoord { get; set; }
    public string YCoord { get; set; }
    public string Terminator { get; set; }
    public string Intersection { get; set; }
    public string TextureDepth { get; set; }
    public string Intensity { get; set; }
    public string DesignSpeed { get; set; }
    public bool Friction { get; set; }
    public string Limit { get; set; }
  }
}
