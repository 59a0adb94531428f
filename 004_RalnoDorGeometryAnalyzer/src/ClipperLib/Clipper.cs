/*
 * Defines the enumerations that choose the clipping operation, fill rule, polygon role and offset
 * join and end styles. Direction and EdgeSide have no access modifier, so they are internal to
 * this assembly.
 */
namespace RalnoDor.GeometryAnalyzer.ClipperLib
{
    public enum ClipType
    {
        ctIntersection, ctUnion, ctDifference, ctXor
    };

    enum Direction { dRightToLeft, dLeftToRight };

    enum EdgeSide { esLeft, esRight };

    public enum EndType
    {
        etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound
    };

    public enum JoinType
    {
        jtSquare, jtRound, jtMiter
    };

    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };

    public enum PolyType
    {
        ptSubject,
        ptClip
    };
}
