/*
 * Defines a contract for dovetail tenon cuts that carry two points and an orientation.
 */
using Autodesk.Revit.DB;
using RalnoDor.Geometry;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    public interface IDovetailTenonBaseCut
    {
        XYZ Point { get; set; }
        XYZ PointOposite { get; set; }
        VectorDirection Orientation { get; set; }
    }
}
