/*
 * Defines a contract that returns face data for an element hosted on a parsed element, given a
 * transform t.
 */
using System.Collections.Generic;

using RalnoDor.GeometryAnalyzer.Models;
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces.CuttingDetailFacesParsers
{
    public interface ICuttingDetailFacesParser
    {
        List<FaceInfo> AnalyzeDetailForFaces(IParsedElement parsedElement, Element hosted, Transform t);

    }

}
