using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Consulting.C3D.Barriers.Data
{
    /// <summary>
    /// Reads the drawing's alignments for the barrier process and the Barriers dialog.
    /// </summary>
    internal class DataReader
    {
        public readonly List<Alignment> _alignmentList = new List<Alignment>();

        /// <summary>
        /// Fills _alignmentList with the drawing's alignments, opened for read in the caller's
        /// transaction, and returns this reader. A drawing without alignments adds an Error.
        /// </summary>
        public DataReader Extract(Database database, Validations validations)
        {
            foreach (var id in CivilApplication.GetCivilDocument(database).GetAlignmentIds())
            {
                _alignmentList.Add((Alignment)database.TransactionManager.GetObject(id, OpenMode.ForRead));
            }

            if (_alignmentList.Count == 0)
            {
                validations.Add("The drawing has no alignments.", ErrorLevel.Error);
            }

            return this;
        }
    }
}
