using System;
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
            return CurveUtils.GetMiddlePointOfCurve(line);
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

        /// <summary>
        /// Bound: the line from start to the second point; unbound: the endless line through start along the second, a
        /// direction (as all callers give it).
        /// </summary>
        public static Line NewLine(XYZ start, XYZ endOrDirection, bool bound)
        {
            return bound ? NewLineBound(start, endOrDirection) : NewLineUnbound(start, endOrDirection);
        }

        /// <summary>
        /// The endless line the line lies on.
        /// </summary>
        public static Line MakeLineUnbound(this Line line)
        {
            return NewLineUnbound(line.Origin, line.Direction);
        }

        /// <summary>
        /// The line stretched so that the point, taken onto its endless line, is within its ends: the end nearer the point
        /// moves to it. A point already within the ends leaves the line as it is.
        /// </summary>
        public static Line LengthenLineToPoint(this Line line, XYZ point)
        {
            var onLine = MakeLineUnbound(line).Project(point).XYZPoint;
            var start = line.GetEndPoint(0);
            var end = line.GetEndPoint(1);
            if (Math.Abs(start.DistanceTo(onLine) + onLine.DistanceTo(end) - line.Length) < CurveUtils.Tolerance)
                return line;
            return start.DistanceTo(onLine) < end.DistanceTo(onLine) ? NewLineBound(onLine, end) : NewLineBound(start, onLine);
        }

        public static Line NewLineBound(this XYZ start, XYZ end)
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

        /// <summary>
        /// The foot of the perpendicular from the point to the endless line.
        /// </summary>
        public static XYZ GetPointProjectedPerpendicular(this Line line, XYZ point)
        {
            return line.Origin + line.Direction * (point - line.Origin).DotProduct(line.Direction);
        }

        /// <summary>
        /// The vector from the point to the end of the line further from it; with normalize, of unit length.
        /// </summary>
        public static XYZ GetVectorFromPoint(this Line line, XYZ point, bool normalize)
        {
            var end = point.DistanceTo(line.GetEndPoint(0)) > point.DistanceTo(line.GetEndPoint(1)) ? line.GetEndPoint(0) : line.GetEndPoint(1);
            return normalize ? (end - point).Normalize() : end - point;
        }

        public static Line NewLineUnbound(XYZ origin, XYZ direction)
        {
            return Line.CreateUnbound(origin, direction);
        }
    }
}
