using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Consulting.C3D.Barriers.Data
{
    /// <summary>
    /// The settings of one barrier, one row of the Barriers dialog. They are kept on the alignment
    /// as "Key:value" XData strings, which BarrierData.GetBarrierData reads back.
    /// </summary>
    public class Barrier
    {
        public string Alignment { get; set; }
        public bool IsBarrier { get; set; }
        public BarrierType Type { get; set; }
        public string Post { get; set; }
        public double PostSpacing { get; set; }
        public string TerminalLead { get; set; }
        public string TerminalTrail { get; set; }
        public string Layer { get; set; }

        /// <summary>
        /// Set from the alignment's start bearing each time the barrier is built, so it is not saved.
        /// </summary>
        public bool FlipProfile { get; set; }

        /// <summary>
        /// Writes the settings to the alignment, replacing the ones an earlier run wrote. Values are
        /// written in the current culture, as GetBarrierData's Convert calls read them.
        /// </summary>
        public void UpdateEntityXData(Alignment alignment)
        {
            XData.AddXDataToObject(alignment, XData.XDataAppName, "Align:" + Alignment, "IsBarrier:" + IsBarrier,
                "Type:" + Type, "Post:" + Post, "PostSpacing:" + PostSpacing, "TerminalLead:" + TerminalLead,
                "TerminalTrail:" + TerminalTrail, "Layer:" + Layer);
        }
    }
}
