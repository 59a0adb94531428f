// ParsedBeamExtentionMethods.cs
namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers
{
    using RalnoDor.CollectionExtensions;
    using RalnoDor.ElementUtils;
    using RalnoDor.ElementExtentions.StorageClasses.CNC;
    using RalnoDor.Geometry;
    using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
    using RalnoDor.GeometryAnalyzer.Models;
    using RalnoDor.GeometryAnalyzer.ValueObjects;
    using RalnoDor.Utilities;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Extension methods on IParsedElement that read beam parameters and geometry through E,
    /// LC_by_Solids and BP, and keep per-element results in the AdditionalCachedProperties
    /// dictionary under fixed string keys. Each cached value has a getter and setter pair sharing
    /// one key, so a getter only returns data after its setter has run. Getters tolerate a null
    /// dictionary through the null-conditional check and fall back to null or a fresh empty list,
    /// while setters index the dictionary directly and need it to exist.
    /// FindElementsByBeamBoundingBox gathers nearby document elements from a padded box, and
    /// FindElementsByLocationPointInsideBoundary narrows those to elements whose location point
    /// lies inside BP.
    /// </summary>
    public static class ParsedBeamExtentionMethods
    {
        public static double b(this IParsedElement parsedElement) => BeamUtils.GetB(parsedElement.E);
        public static double h(this IParsedElement parsedElement) => BeamUtils.GetBeamD(parsedElement.E);
        /// <summary>
        /// The direction comes from GetVectorOfCurve on the solid-derived location curve, so it
        /// follows that curve's start-to-end orientation.
        /// </summary>
        public static XYZ LoctionLineDirection(this IParsedElement parsedElement) => parsedElement.LC_by_Solids.GetVectorOfCurve();

        /// <summary>
        /// Endpoint index 0 is the curve start and index 1, used by End_P_by_Solids, is its end.
        /// </summary>
        public static XYZ Start_P_by_Solids(this IParsedElement parsedElement) => CurveUtils.GetEndPoint(parsedElement.LC_by_Solids, 0);

        public static XYZ End_P_by_Solids(this IParsedElement parsedElement) => CurveUtils.GetEndPoint(parsedElement.LC_by_Solids, 1);

        public static string BeamCNCPartNameOrId(this IParsedElement parsedElement) => parsedElement.E.GetCNCPartNameOrId();

        public static string BeamCNCPartNumberOrId(this IParsedElement parsedElement) => parsedElement.E.GetCNCPartNumberOrId();

        public static string BeamCNCPartNumber(this IParsedElement parsedElement) => parsedElement.E.GetParameterValueString("CNC Part Number");

        /// <summary>
        /// Starts from the element id and only replaces it when the parameter parses as an integer,
        /// e.g. "12" gives 12, while "A7", blank text or any exception gives the id.
        /// </summary>
        public static int BeamCNCPartNumberOrIdInteger(this IParsedElement parsedElement)
        {
            try
            {
                int result = parsedElement.E.Id.IntegerValue;
                string number = parsedElement.E.GetParameterValueString("CNC Part Number");
                // int.TryParse writes 0 into result when it fails, so the id must be put back here
                // or an unparsable number would come out as 0.
                if (!string.IsNullOrWhiteSpace(number) && !int.TryParse(number, out result))
                    result = parsedElement.E.Id.IntegerValue;
                return result;
            }
            catch { return parsedElement.E.Id.IntegerValue; }
        }

        /// <summary>
        /// Unlike BeamCNCPartNumberOrIdInteger, a blank parameter or an exception gives -1, but
        /// text that fails to parse still gives the element id, e.g. "A7" gives the id and "" gives
        /// -1.
        /// </summary>
        public static int BeamCNCPartNumberAsInt(this IParsedElement parsedElement)
        {
            try
            {
                int result = -1;
                string number = parsedElement.E.GetParameterValueString("CNC Part Number");
                if (!string.IsNullOrWhiteSpace(number) && !int.TryParse(number, out result))
                    result = parsedElement.E.Id.IntegerValue;
                return result;
            }
            catch
            {
                return -1;
            }
        }

        public static string FramingMemberType(this IParsedElement parsedElement) => parsedElement.E.GetParameterValueString("Framing Member Type");

        public static string FramingMember(this IParsedElement parsedElement) => parsedElement.E.GetParameterValueString("Framing Member");

        public static string HostMark(this IParsedElement parsedElement)
        {

            // The parameter is first read through a BuiltInParameter cast from a number, and the
            // named "FM HostMemberSortMark" parameter is used only when that value is null, empty
            // or whitespace.
            var value = parsedElement.E.GetParameterValueString((BuiltInParameter)(-1150420));

            if (string.IsNullOrWhiteSpace(value))
                value = parsedElement.E.GetParameterValueString("FM HostMemberSortMark");

            return value;
        }


        public static List<MarkingInfo> BeamMarkings(this IParsedElement parsedElement)
        {
            // Returns the stored list object itself, so changes a caller makes to it also change
            // the cached value; a stored null or a value of another type comes back as null.
            if (parsedElement.AdditionalCachedProperties?.ContainsKey("Markings") == true)

                return parsedElement.AdditionalCachedProperties["Markings"] as List<MarkingInfo>;

            return new List<RalnoDor.GeometryAnalyzer.Models.MarkingInfo>();
        }

        public static void BeamMarkings(this IParsedElement parsedElement, List<MarkingInfo> markings)
        {

            // Replacing null with an empty list means lists stored through this setter never read
            // back as null.
            if (markings == null)

                markings = new List<RalnoDor.GeometryAnalyzer.Models.MarkingInfo>();

            parsedElement.AdditionalCachedProperties["Markings"] = markings;
        }

        public static FrameVectorBase FrameVectors(this IParsedElement parsedElement)
        {
            // Both a missing key and a stored null give null, and so does a stored value that is
            // not a FrameVectorBase.
            if (parsedElement.AdditionalCachedProperties?.ContainsKey("FrameVectors") == true && parsedElement.AdditionalCachedProperties["FrameVectors"] != null)

                return parsedElement.AdditionalCachedProperties["FrameVectors"] as FrameVectorBase;

            return null;
        }

        public static void FrameVectors(this IParsedElement parsedElement, FrameVectorBase frameVectors)
        {
            parsedElement.AdditionalCachedProperties["FrameVectors"] = frameVectors;
        }

        public static BoundaryPointsByFrame CornerPoints(this IParsedElement parsedElement)
        {
            if (parsedElement.AdditionalCachedProperties?.ContainsKey("CornerPoints") == true && parsedElement.AdditionalCachedProperties["CornerPoints"] != null)

                return parsedElement.AdditionalCachedProperties["CornerPoints"] as BoundaryPointsByFrame;

            return null;
        }

        public static void CornerPoints(this IParsedElement parsedElement, BoundaryPointsByFrame boundaryPoints)
        {
            parsedElement.AdditionalCachedProperties["CornerPoints"] = boundaryPoints;
        }

        /// <summary>
        /// When nothing is stored, a new empty list is returned on each call and is not cached, so
        /// items added to it are lost unless passed to the matching setter.
        /// </summary>
        public static List<Element> DetailsOnStart(this IParsedElement parsedElement)
        {
            if (parsedElement.AdditionalCachedProperties?.ContainsKey("StructuralConnectorsOnStart") == true && parsedElement.AdditionalCachedProperties["StructuralConnectorsOnStart"] != null)

                return parsedElement.AdditionalCachedProperties["StructuralConnectorsOnStart"] as List<Element>;

            return new List<Element>();
        }

        public static List<Element> DetailsOnEnd(this IParsedElement parsedElement)
        {
            if (parsedElement.AdditionalCachedProperties?.ContainsKey("StructuralConnectorsOnEnd") == true && parsedElement.AdditionalCachedProperties["StructuralConnectorsOnEnd"] != null)

                return parsedElement.AdditionalCachedProperties["StructuralConnectorsOnEnd"] as List<Element>;

            return new List<Element>();
        }

        /// <summary>
        /// Overwrites any earlier list for the key, and null may be stored, which the getter then
        /// reports as an empty list.
        /// </summary>
        public static void DetailsOnStart(this IParsedElement parsedElement, List<Element> structuralConnectors)
        {
            parsedElement.AdditionalCachedProperties["StructuralConnectorsOnStart"] = structuralConnectors;
        }

        public static void DetailsOnEnd(this IParsedElement parsedElement, List<Element> structuralConnectors)
        {
            parsedElement.AdditionalCachedProperties["StructuralConnectorsOnEnd"] = structuralConnectors;
        }

        public static List<Element> DetailsOnBeam(this IParsedElement parsedElement)
        {
            if (parsedElement.AdditionalCachedProperties?.ContainsKey("StructuralConnectorsOnBeam") == true && parsedElement.AdditionalCachedProperties["StructuralConnectorsOnBeam"] != null)

                return parsedElement.AdditionalCachedProperties["StructuralConnectorsOnBeam"] as List<Element>;

            return new List<Element>();
        }

        public static void DetailsOnBeam(this IParsedElement parsedElement, List<Element> structuralConnectorsOnEnds)
        {
            parsedElement.AdditionalCachedProperties["StructuralConnectorsOnBeam"] = structuralConnectorsOnEnds;
        }

        public static List<Element> FindElementsByBeamBoundingBox(this IParsedElement parsedElement)
        {
            try
            {
                // The larger cross-section size pads the box on both sides, e.g. H_by_Solids 0.3
                // and W_by_Solids 0.5 shift both corners by 0.5 along the side normals.
                var width = new List<double> { parsedElement.H_by_Solids, parsedElement.W_by_Solids }.Max();
                // Get the start and end points of the line
                XYZ p0 = CurveUtils.GetEndPoint(parsedElement.BP.TableFenceL, 0) + (parsedElement.BP.Left.Normal * width);
                // The first corner comes from the start of TableFenceL and the second from the end
                // of BoardTopOpositeFenceL, pushed out along the Left and Right normals of BP.
                XYZ p1 = CurveUtils.GetEndPoint(parsedElement.BP.BoardTopOpositeFenceL, 1) + (parsedElement.BP.Right.Normal * width);
                // The points are passed by reference before the Outline is built, because Outline
                // takes a minimum and a maximum corner and the shifted points may not already be
                // in that order.
                BoundingBoxUtils.FixBBoxMinMax(ref p0, ref p1);
                BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(new Outline(p0, p1));
                // The search covers the whole document of E, and E's own id is excluded so the
                // beam never finds itself.
                return new FilteredElementCollector(parsedElement.E.Document).WherePasses(filter)
                     .Excluding(new List<ElementId>() { parsedElement.E.Id })
                    .ToElements().ToList();
            }
            catch { }
           
            // Any exception while building the box or collecting is swallowed and yields an empty
            // list.
            return new List<Element>();
        }

        public static List<Element> FindElementsByLocationPointInsideBoundary(this IParsedElement parsedElement)
        {
            try
            {
                // Reuses the bounding-box candidates, keeping only those whose location point
                // passes BP.IsPointInside with the PlaneUtils.TRESHOLD tolerance.
                List<Element> elements = parsedElement.FindElementsByBeamBoundingBox();
                if (!elements.IsNullOrEmptyIList())
                    return elements.FindAll(e => parsedElement.BP.IsPointInside(e.GetLocationPointPoint(), true, RalnoDor.Geometry.PlaneUtils.TRESHOLD));
            }
            catch { }
            // If any step, including reading a candidate's location point, throws, the whole
            // result is dropped and an empty list is returned.
            return new List<Element>();
        }
    }
}
