namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    /// <summary>
    /// A point of a cut with the reference edge and face it is measured from; a beam with cuts
    /// keeps all of them.
    /// </summary>
    public class PointAndReferenceEdgeFaceInfo
    {
    }
}
