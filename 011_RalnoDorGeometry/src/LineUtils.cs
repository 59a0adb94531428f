using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Creating, moving and comparing lines.
    /// </summary>
    public static class LineUtils
    {
        /// <summary>
        /// Lines are equal when their ends are, in the same order.
        /// </summary>
        public static bool AreLinesEqual(Line line1, Line line2)
        {
            return line1.GetEndPoint(0).IsAlmostEqualTo(line2.GetEndPoint(0)) && line1.GetEndPoint(1).IsAlmostEqualTo(line2.GetEndPoint(1));
        }

        public static XYZ GetCenter(Line line)
        {
            return line.Evaluate(0.5, true);
        }

        /// <summary>
        /// A copy of the line moved by the vector; the line itself stays.
        /// </summary>
        public static Line MoveLine(Line line, XYZ vector)
        {
            return (Line)line.CreateTransformed(Transform.CreateTranslation(vector));
        }

        /// <summary>
        /// The bound line between the points: see NewLineBound.
        /// </summary>
        public static Line NewLine(XYZ start, XYZ end) => NewLineBound(start, end);

        public static Line NewLineBound(XYZ start, XYZ end)
        {
            return Line.CreateBound(start, end);
        }

        /// <summary>
        /// The line seen in plan: its ends at Z = 0.
        /// </summary>
        public static Line GetHorizontalLineZ0(this Line line)
        {
            return NewLineBound(line.GetEndPoint(0).GetXYZWithZ(0), line.GetEndPoint(1).GetXYZWithZ(0));
        }

        /// <summary>
        /// The line run the other way: a bound line from its end to its start, an unbound one along the opposite
        /// direction.
        /// </summary>
        public static Line ReverseLine(this Line line)
        {
            return line.IsBound ? NewLineBound(line.GetEndPoint(1), line.GetEndPoint(0)) : NewLineUnbound(line.Origin, line.Direction.Negate());
        }

        public static Line NewLineUnbound(XYZ origin, XYZ direction)
        {
            return Line.CreateUnbound(origin, direction);
        }
    }
}
