namespace RalnoDor.GeometryAnalyzer.Models
{
    /// <summary>
    /// The side of a profile's outline a curve lies on, or None.
    /// </summary>
    public enum PositionSide
    {
        None,
        LeftSide,
        RightSide,
        BottomSide,
        TopSide
    }
}
