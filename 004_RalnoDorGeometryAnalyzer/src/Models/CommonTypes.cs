/*
 * Two shared enums naming marking kinds and curve connection categories.
 */
namespace RalnoDor.GeometryAnalyzer.Models
{
    public enum MarkingInfoType
    {
        Beam,
        Dummy
    }

    public enum CurvesConnectionType
    {
        None,
        AreEqual,
        Common
    }
}
