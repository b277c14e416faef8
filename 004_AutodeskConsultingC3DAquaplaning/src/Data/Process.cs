using System.Windows.Forms;

namespace Autodesk.Consulting.C3D.Aquaplaning.Data
{
  /// <summary>
  /// The form's controls, handed over in frmDrip_Load, through which the other classes write
  /// warnings and results and read inputs on the open form.
  /// </summary>
  public static class Process
  {
    public static Label lblWarnings;
    public static TextBox txtTerminator;
    public static TextBox txtIntersect;
    public static Label lblAquaplaningResult;
    public static Label lblAquaplaningCalcs1;
    public static Label lblAquaplaningCalcs2;
    public static TextBox txtTextureDepth;
    public static ComboBox cmbDesignSpeed;
    public static TextBox txtLimit;
  }
}
