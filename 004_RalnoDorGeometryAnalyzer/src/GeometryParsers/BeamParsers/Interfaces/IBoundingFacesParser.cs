/*
 * Defines the contract for deriving a beam's bounding faces from its position vectors, bounding
 * planes and collected faces. ExtractStartEndBoundingFaces is a replaceable delegate exposed as a
 * property.
 */
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IBoundingFacesParser
    {
        //just an delegate 
        Func<Plane, BoundingPlanes, List<FaceInfo>, List<FaceInfo>> ExtractStartEndBoundingFaces { get; set; }
        //main method
        BoundingFaces Parse(PositionVectors pv, BoundingPlanes bp, List<FaceInfo> referenceData);
    }
    
}
