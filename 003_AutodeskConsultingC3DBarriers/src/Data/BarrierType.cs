/*
 * Defines barrier kinds, including sided rail and thrie variants, plus one error level.
 */
namespace Autodesk.Consulting.C3D.Barriers.Data
{
    public enum BarrierType
    {
        None,
        WireRope,
        RailLeft,
        RailRight,
        ThrieLeft,
        ThrieRight,
    }

    public enum ErrorLevel
    {
        Error
    }
}
