namespace RalnoDor.GeometryAnalyzer.ClipperLib
{
    /// <summary>
    /// A point with integer coordinates, as the clipper computes on.
    /// </summary>
    public struct IntPoint
    {
        public long X;
        public long Y;
    }
}
