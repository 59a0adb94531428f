using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;

namespace RalnoDor.GeometryAnalyzer.Analyzers
{
    /// <summary>
    /// Traces a profile by vectors out of loose curves on a plane, by the steps of ContourAnalyzerByVectors: bounding
    /// planes of the curves, the outer contour and the inner loops, the contour's sides.
    /// </summary>
    public static class ProfileByVectorsAnalyzer
    {
        /// <summary>
        /// Null when no contour is found. With checkForOnlyOnSideBoundingPlanes, a profile is given only when every
        /// curve of the contour's sides lies on a bounding plane.
        /// </summary>
        public static ProfileByVectors GetProfileByVectors(List<Curve> curves, Plane plane, PositionVectors pv, bool joinCollinearCurves, Document doc, bool checkForOnlyOnSideBoundingPlanes = false, double curvesTolerance = 0.0001)
        {
            var analyzer = ContourAnalyzerByVectors.CreateContourAnalyzer(doc, plane, curves.ToList(), pv.Right, pv.Top);
            analyzer.DefineGeneralBoundings();
            if (analyzer.BP == null || !analyzer.CalculateProfileFromCurves(joinCollinearCurves))
            {
                return null;
            }
            var profile = new ProfileByVectors
            {
                ContourLoop = analyzer.ContourLoop,
                LeftSide = analyzer.LeftSide,
                RightSide = analyzer.RightSide,
                BottomSide = analyzer.BottomSide,
                TopSide = analyzer.TopSide,
                InnerLoops = analyzer.InnerLoops.Concat(analyzer.RoundLoops).Concat(analyzer.HermiteSplineLoops).ToList()
            };
            if (checkForOnlyOnSideBoundingPlanes && !profile.LeftSide.Concat(profile.RightSide).Concat(profile.BottomSide).Concat(profile.TopSide).All(c => analyzer.BP.LiesOnAnyPlane(c, curvesTolerance)))
            {
                return null;
            }
            return profile;
        }

        /// <summary>
        /// Puts the contour and each inner loop in a chain, each curve starting where the one before ends (see
        /// CurveUtils.GetContiguosCurves; with closed each must close); a loop that makes no such chain stays as it is.
        /// </summary>
        public static void MakeCurvesContiguous(ProfileByVectors profile, bool closed)
        {
            profile.ContourLoop = profile.ContourLoop.GetContiguosCurves(closed) ?? profile.ContourLoop;
            profile.InnerLoops = profile.InnerLoops.Select(x => x.GetContiguosCurves(closed) ?? x).ToList();
        }
    }
}
