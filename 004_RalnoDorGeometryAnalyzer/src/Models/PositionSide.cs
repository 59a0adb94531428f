namespace RalnoDor.GeometryAnalyzer.Models
{
    /// <summary>
    /// The side of a profile's outline a curve lies on, or the side of a member a face looks to, or None.
    /// </summary>
    public enum PositionSide
    {
        None,
        LeftSide,
        RightSide,
        BottomSide,
        TopSide,
        Front,
        Back,
        Top,
        Bottom
    }
}
