using System.Windows.Forms;

namespace Autodesk.Consulting.C3D.Aquaplaning.Data
{
  /// <summary>
  /// Checks the inputs that Drip! parses, in the order they appear on the form. The first one that
  /// fails makes Valid false and puts the reason in the warnings label.
  /// </summary>
  public class Validations
  {
    public bool Valid { get; private set; }

    /// <summary>
    /// The form is handed in for the boxes that Process does not hold: the coordinates and the
    /// rainfall intensity.
    /// </summary>
    public Validations(frmDrip form)
    {
      Valid = IsNumber(Box(form, "txtCoordX"), "X coordinate", false)
        && IsNumber(Box(form, "txtCoordY"), "Y coordinate", false)
        && IsPicked()
        && IsIntersection()
        && IsNumber(Process.txtTextureDepth, "Texture depth", true)
        && IsNumber(Box(form, "txtIntensity"), "Rainfall intensity", true);
    }

    private static TextBox Box(frmDrip form, string name)
    {
      return (TextBox)form.Controls.Find(name, true)[0];
    }

    private static bool IsNumber(TextBox box, string name, bool positive)
    {
      if (!double.TryParse(box.Text, out double value))
        return Warn(name + " is missing or not a number.");
      if (positive && value <= 0)
        return Warn(name + " must be a positive number.");
      return true;
    }

    private static bool IsPicked()
    {
      if (string.IsNullOrEmpty(Process.txtTerminator.Text))
        return Warn("No terminator picked. Please pick one.");
      return true;
    }

    private static bool IsIntersection()
    {
      if (!int.TryParse(Process.txtIntersect.Text, out int number) || number < 1)
        return Warn("Intersection number must be a whole number of 1 or more.");
      return true;
    }

    private static bool Warn(string message)
    {
      Process.lblWarnings.Text = message;
      return false;
    }
  }
}
