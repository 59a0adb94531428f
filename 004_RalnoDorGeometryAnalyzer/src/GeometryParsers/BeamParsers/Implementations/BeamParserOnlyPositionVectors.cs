/*
 * Produces a lightweight parsed beam that holds only position vectors and six bounding planes
 * derived from them, without collecting any faces. Position vectors come from a calculator chosen
 * for each element and use the given transform. The planes are built from the ends of the
 * element's location curve and from the directions of the vectors. A null vector result gives
 * null.
 */
using System;
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using System.Collections.Generic;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts;
using RalnoDor.Geometry;
using RalnoDor.Utilities;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    public class BeamParserOnlyPositionVectors : IBeamParserWithMarkingCollector
    {
        public Func<Element, Transform, List<Solid>> SolidExtractionFunc { get; set; } = SolidUtilities.GetVisibleSolids;  
        public IValueProvider<Element, IPositionVectorsCalculator> PositionVectorsCalculatorProvider { get; set; }
        public ISolidExtractor SolidsExtractor { get; set; }
        public IValueProvider<List<Solid>, List<FaceInfo>> BeamFacesCollector { get; set; }
        public IBoundingPlanesParser BoundaryPlanesParser { get; set; }
        public IValueProvider<Element, IBoundingFacesParser> BoundaryFacesParserProvider { get; set; }
        public ICutsPrecollector InitialCutsCollector { get; set; }
        public IMarkingInfoCollector MarkingCollector { get; set; }

        public IParsedBeam Parse(Element beam, Transform t)
        {
            PositionVectors pV = PositionVectorsCalculatorProvider.Provide(beam).Calculate(beam, t);
           
            if(pV != null)
            {
                var parsedElement = new ParsedBeam(beam) { PV = pV };
                // LC_by_Solids is read through the IParsedElement interface after PV is set; its
                // endpoints at indices 0 and 1 give the beam's two ends.
                var startPoint = CurveUtils.GetEndPoint(((IParsedElement)parsedElement).LC_by_Solids, 0);
                var endPoint = CurveUtils.GetEndPoint(((IParsedElement)parsedElement).LC_by_Solids, 1);
                // The Left and Right planes use dX with opposite signs at the two ends, so their
                // normals point in opposite directions along the beam axis.
                XYZ dX = startPoint.GetVector(endPoint);
                // f is the midpoint, so ends at (0,0,0) and (10,0,0) give (5,0,0). The four side
                // planes all pass through it, each oriented by the matching position vector.
                XYZ f = PointUtils.GetMeanPoint(new List<XYZ>() { startPoint, endPoint });
                BoundingPlanes bP = new BoundingPlanes()
                {
                    Left = PlaneUtils.NewPlane(dX.Negate(), startPoint),
                    Right = PlaneUtils.NewPlane(dX, endPoint),
                    Front = PlaneUtils.NewPlane(pV.Front, f),
                    Back = PlaneUtils.NewPlane(pV.Back, f),
                    Bottom = PlaneUtils.NewPlane(pV.Bottom, f),
                    Top = PlaneUtils.NewPlane(pV.Top, f)
                };
                ((IParsedElement)parsedElement).BP = bP;
                return parsedElement;
            }       
            return null;
        }      
    }
}
