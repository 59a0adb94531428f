/*
 * Names the six bounding planes of a beam. The values skip 3, so integer casts cannot assume a
 * continuous range.
 */
namespace RalnoDor.GeometryAnalyzer.Enums
{
    public enum BoundingPlanePosition
    {
        None = 0,

        Left = 1,
        Right = 2,

        Bottom = 4,
        Top = 5,

        Back = 6,
        Front = 7
    }

    
}
