/*
 * Extension helpers for Revit lines: endpoints, center, moving bound and unbound lines, plane
 * crossing, position along a line, point-on-line testing and drawing. Most work is passed to
 * LineUtils, PlaneUtils and DrawUtils; the only shared state is one static tolerance comparer.
 */
using Autodesk.Revit.DB;
using RalnoDor.Utilities.Comparers;
using System.Collections.Generic;


namespace RalnoDor.Geometry.Extensions
{
    public static class LineExtensions
    {
        /// <summary>
        /// Built once in the static constructor and used by IsPointLine to compare a distance with
        /// zero.
        /// </summary>
        private static readonly IEqualityComparer<double> _doubleEqualityComparer;
        static LineExtensions()
        {
            _doubleEqualityComparer = new DoubleEqualityComparerWithTolerance();
        }
        public static IEnumerable<XYZ> GetEnds(this Line line)
        {
            // A null line yields an empty sequence instead of throwing.
            if (line == null)
            {
                yield break;
            }
            yield return line.GetEndPoint(0);
            yield return line.GetEndPoint(1);
        }

        public static XYZ Center(this Line line)
        {
            return LineUtils.GetCenter(line);
        }
        public static Line MoveTo(this Line line, XYZ point)
        {
            XYZ vector;
            // An unbound line has no center, so it is shifted by its Origin and rebuilt with
            // CreateUnbound.
            if (line.IsBound)
            {
                vector = point - Center(line);
                return MoveBy(line, vector);
            }
            else
            {
                vector = point - line.Origin;
                return MoveUnboundBy(line, vector);
            }
        }


        public static Line MoveBy(this Line line, XYZ vector)
        {
            return LineUtils.MoveLine(line, vector);
        }

        public static Line MoveUnboundBy(this Line line, XYZ vector)
        {
            return Line.CreateUnbound(line.Origin + vector, line.Direction);
        }
        public static bool IsIntersectingPlane(this Line line, Plane plane)
        {
            int StartSide = PlaneUtils.PointSideOfPlane(plane, line.GetEndPoint(0));
            int EndSide = PlaneUtils.PointSideOfPlane(plane, line.GetEndPoint(1));
            // True when the endpoints get different side values from PlaneUtils.
            return !(StartSide == EndSide);
        }

        public static double EvaluatePoint(this Line line, XYZ point)
        {
            // Unsigned ratio: a point 3 units from the start of a 10-unit line gives 0.3.
            return (point - line.GetEndPoint(0)).GetLength() / line.Length;
        }

        public static bool IsPointLine(this Line line, XYZ point)
        {
            return _doubleEqualityComparer.Equals(line.Distance(point), 0);
        }

        /// <summary>
        /// Draws multiple lines.
        /// </summary>
        /// <param name="curves">The lines to draw.</param>
        public static void DrawLines(this List<Line> curves, Document doc)
        {
            foreach (var l in curves)
            {
                l.DrawCurve(doc, false);
            }
        }


    }
}
