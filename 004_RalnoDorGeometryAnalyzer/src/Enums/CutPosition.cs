using System;

namespace RalnoDor.GeometryAnalyzer.Enums
{
    /// <summary>
    /// Flags values, so one cut may combine positions such as Left | TopSide.
    /// </summary>
    [Flags]
    public enum CutPosition
    {
        None = 0,
        Left = 1,
        Right = 2,
        TopSide = 4,
        TableSide = 8,
        FenceSide = 16,
        FenceOpSide = 32,
        /// <summary>
        /// All the sides and ends together.
        /// </summary>
        Total = Left | Right | TopSide | TableSide | FenceSide | FenceOpSide,
    }
}
