/*
 * Declares an AutoCAD extension application with empty load and unload hooks, plus a helper that
 * formats an integer as a prefix, a plus sign and zero-padded digits.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.GraphicsInterface;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Microsoft.Win32;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.Aec;
using Autodesk.Aec.Geometry;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;


namespace SectionViewLabel_Table
{
    public class SectionLabelPlugin : IExtensionApplication
    {

        /// <summary>
        /// AutoCAD calls this when the assembly loads; nothing is set up here.
        /// </summary>
        public void Initialize()
        {
        }

        public string FormatNumber(int number)
        {
            // D3 pads to at least three digits (45 gives "045") but never truncates longer values.
            string suffix = number.ToString("D3");
            // The prefix is 1 from 1000 upward, otherwise 0, so 45 returns "0+045".
            int hundreds = number >= 1000 ? 1 : 0;
            return $"{hundreds}+{suffix}";
        }

        public void Terminate()
        {
        }

    }
}
