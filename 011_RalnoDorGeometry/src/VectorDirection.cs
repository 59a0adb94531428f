namespace RalnoDor.Geometry
{
    /// <summary>
    /// Which way a thing points: to a member's left or right end, or up or down.
    /// </summary>
    public enum VectorDirection
    {
        Left,
        Right,
        Up,
        Down,

        /// <summary>
        /// The same as Right: the member's end.
        /// </summary>
        End = Right
    }
}
