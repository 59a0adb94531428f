/*
 * Defines a contract that returns solids for an element and transform, with the extraction
 * function supplied as a delegate.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface ISolidExtractor
    {
        List<Solid> Get(Element e, Transform t, Func<Element, Transform, List<Solid>> solidExtractor);
    }
    
}
