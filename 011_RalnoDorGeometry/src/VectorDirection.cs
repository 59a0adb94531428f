namespace RalnoDor.Geometry
{
    /// <summary>
    /// Which way along a member a thing points: to its left or right end.
    /// </summary>
    public enum VectorDirection
    {
        Left,
        Right,

        /// <summary>
        /// The same as Right: the member's end.
        /// </summary>
        End = Right
    }
}
