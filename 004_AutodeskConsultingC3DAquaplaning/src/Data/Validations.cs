using System.Windows.Forms;

namespace Autodesk.Consulting.C3D.Aquaplaning.Data
{
  /// <summary>
  /// Checks the inputs that Drip! converts, in the order they appear on the form. The first one that
  /// fails makes Valid false and puts the reason in the warnings label.
  /// </summary>
  public class Validations
  {
    public bool Valid { get; private set; }

    /// <summary>
    /// The form is handed in for the box that Process does not hold: the rainfall intensity.
    /// </summary>
    public Validations(frmDrip form)
    {
      Valid = IsIntersection()
        && IsNumber(Process.txtTextureDepth, "Texture depth")
        && IsNumber(Box(form, "txtIntensity"), "Rainfall intensity");
    }

    private static TextBox Box(frmDrip form, string name)
    {
      return (TextBox)form.Controls.Find(name, true)[0];
    }

    private static bool IsNumber(TextBox box, string name)
    {
      if (!double.TryParse(box.Text, out double value))
        return Warn(name + " is missing or not a number.");
      if (value <= 0)
        return Warn(name + " must be a positive number.");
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
