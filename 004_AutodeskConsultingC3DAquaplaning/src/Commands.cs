using Autodesk.AutoCAD.Runtime;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.Consulting.C3D.Aquaplaning
{
  public class Commands
  {
    /// <summary>
    /// 1 while the form is open, so the command opens only one; frmDrip_FormClosing sets it back
    /// to 0.
    /// </summary>
    public static int counter = 0;

    [CommandMethod("Aquaplaning")]
    public void Aquaplaning()
    {
      if (counter != 0)
        return;
      frmDrip form = new frmDrip();
      counter = 1;
      // Modeless, so the user can pick in the drawing while the form is open.
      AcApp.ShowModelessDialog(form);
    }
  }
}
