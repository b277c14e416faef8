using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Consulting.C3D.Aquaplaning.Utils
{
  public static class SelectionUtils
  {
    /// <summary>The last terminator picked: the feature line or corridor, and the point picked on it.</summary>
    public static PromptEntityResult resFL;

    /// <summary>Asks for a site feature line or a corridor; true when one was picked.</summary>
    public static bool SelectValidFeatureLine()
    {
      PromptEntityOptions peo = new PromptEntityOptions("\nSelect the terminator (a feature line or a corridor): ");
      peo.SetRejectMessage("\nMust be a feature line or a corridor.");
      peo.AddAllowedClass(typeof(FeatureLine), true);
      peo.AddAllowedClass(typeof(Corridor), true);
      resFL = frmDrip.ed.GetEntity(peo);
      return resFL.Status == PromptStatus.OK;
    }
  }
}
