/*
 * Holds a two-coordinate point in doubles, built from coordinates (zero by default), from another
 * DoublePoint, or from an IntPoint whose X and Y are copied across.
 */
namespace RalnoDor.GeometryAnalyzer.ClipperLib
{
    public struct DoublePoint
    {
        public double X;
        public double Y;
        public DoublePoint(double x = 0, double y = 0)
        {
            this.X = x; this.Y = y;
        }
        public DoublePoint(DoublePoint dp)
        {
            this.X = dp.X; this.Y = dp.Y;
        }
        public DoublePoint(IntPoint ip)
        {
            this.X = ip.X; this.Y = ip.Y;
        }
    }
}
