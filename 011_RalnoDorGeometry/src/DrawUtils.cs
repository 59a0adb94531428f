using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry.Extensions;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Draws geometry into the model as model lines, to see it.
    /// </summary>
    public static class DrawUtils
    {
        /// <summary>
        /// Draws the curve on a sketch plane that holds it: an arc's own plane, or a plane along a line.
        /// </summary>
        public static ModelCurve DrawCurve(Document doc, Curve curve)
        {
            Plane plane;
            if (curve is Arc arc)
            {
                plane = Plane.CreateByOriginAndBasis(arc.Center, arc.XDirection, arc.YDirection);
            }
            else
            {
                var direction = VectorUtils.GetVectorOfCurve(curve);
                var axis = direction.IsParallel(XYZ.BasisZ) ? XYZ.BasisX : XYZ.BasisZ;
                plane = PlaneUtils.NewPlane(direction.CrossProduct(axis), curve.GetEndPoint(0));
            }
            return doc.Create.NewModelCurve(curve, SketchPlane.Create(doc, plane));
        }

        /// <summary>
        /// Draws the vector as a line from the origin, or from offset times the vector further.
        /// </summary>
        public static ModelLine DrawVector(Document doc, XYZ origin, XYZ vector, double offset = 0)
        {
            var start = origin + vector * offset;
            return (ModelLine)DrawCurve(doc, start.NewLine(start + vector));
        }

        /// <summary>
        /// Draws the straight edges of the face, and with drawNormal its normal from its centre, normalLength long.
        /// </summary>
        public static List<ModelLine> DrawFaceEadges(Document doc, Face face, bool drawNormal, double normalLength)
        {
            var lines = face.GetEdgesAsCurves().Select(x => DrawCurve(doc, x)).OfType<ModelLine>().ToList();
            if (drawNormal)
            {
                lines.Add(DrawVector(doc, FaceUtils.GetFaceCenter(face, null), FaceUtils.GetNormal(face) * normalLength));
            }
            return lines;
        }
    }
}
