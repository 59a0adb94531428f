/*
 * Creates, repairs, inspects and compares Revit dimensions, and almost every method catches its
 * own exceptions and returns a fallback value. CreateDimension places a dimension, then sends it
 * through RemoveZeroSegments and FlipIfIsOrdinateAndFlipped; each of these can delete the
 * dimension it is given and hand back a replacement. RemoveZeroSegments uses HasZeroSegments,
 * which skips ordinate styles through IsDimensionOrdinate, to choose which dimensions to rebuild,
 * and swaps grid references through FixIfGridReference and GetLineWithReferenceFromGrid.
 * GetReferencesAndPoints turns the segments into reference–point pairs, which
 * RemoveOneOfPassedReferences and IsMostExtremeDimensionPointsCloserToFirstPlane sort along the
 * dimension line.
 */
using Autodesk.Revit.DB;
using ElementExtentions = RalnoDor.ElementUtils.ElementExtentions;

using System;
using System.Collections.Generic;
using System.Linq;

using RalnoDor.Revit.Extentions.Common;
using RalnoDor.Utilities;

using RalnoDor.ElementUtils;

using RalnoDor.Geometry;



using RalnoDor.Geometry;
using RalnoDor.Utilities;
using RalnoDor.Geometry.Comparers;
using Autodesk.Revit.UI;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Document = Autodesk.Revit.DB.Document;
using Line = Autodesk.Revit.DB.Line;
using Plane = Autodesk.Revit.DB.Plane;
using Point = Autodesk.Revit.DB.Point;
using Selection = Autodesk.Revit.UI.Selection.Selection;
using Transaction = Autodesk.Revit.DB.Transaction;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace RalnoDor.Revit.Extentions.Utilities
{
    /// <summary>
    /// make sure transaction is created outside of this method
    /// </summary>
    public class DimensionUtilities
    {
        /// <summary>
        /// This is needed to solve issue with dimension being setup as 'Ordinate' but electronically should work same as 'Linear'
        /// </summary>
        public static Dimension CreateDimension(View view, Line dimensionLine, ReferenceArray refArray, DimensionType dimensionType)
        {
            // The default creator uses the overload without a dimension type, so the document's
            // default type applies.
            Func<Dimension> method = () =>
            {
                var dim = view.Document.Create.NewDimension(view,
       dimensionLine,
       refArray);
                return dim;
            };

            // A non-null type replaces the creator with the typed overload; the call itself is
            // deferred so that one try block covers both cases.
            if (dimensionType != null)
            {
                method = () =>
                {
                    var dim = view.Document.Create.NewDimension(view,
           dimensionLine,
           refArray,
           dimensionType);
                    return dim;
                };
            }

            Dimension dimension = null;
            // Creation failures, for example references that cannot be dimensioned in this view,
            // are caught here rather than passed to the caller.
            try
            {
                dimension = method();
            }
            catch (Exception)
            {
                // Nothing was created when the call throws, so this returns null.
                return dimension;
            }


            if (dimension != null)
            {
                // The new dimension is wrapped in a one-item list because RemoveZeroSegments works
                // on lists; it may delete this dimension and return a rebuilt one, or return an
                // empty list if rebuilding fails, so the result is read back with FirstOrDefault.
                dimension = DimensionUtilities.RemoveZeroSegments(new List<Dimension>() { dimension }, view).FirstOrDefault();

                if (dimension != null)
                {
                    // The flip check runs after zero segments are removed, so any flip is applied
                    // to the already corrected dimension.
                    dimension = FlipIfIsOrdinateAndFlipped(dimension, view);
                }
            }
            return dimension;
        }

        /// <summary>
        /// Please note - this will recreate dimension
        /// </summary>
        private static Dimension FlipIfIsOrdinateAndFlipped(Dimension dimension, View view)
        {
            // Whether to flip depends only on the dimension type's name containing "Flipped";
            // matching is case-sensitive.
            if (dimension.DimensionType.Name.Contains("Flipped"))
            {
                var flippedDim = view.Document.Create.NewDimension(view,
                    (dimension.Curve as Line).ReverseLine(),
                    dimension.References,
                    dimension.DimensionType);

                // The original is deleted only after the reversed copy exists, so a failed
                // creation leaves the first dimension in place and returns it.
                if (flippedDim != null)
                {
                    dimension.DeleteElement();
                    dimension = flippedDim;
                }
            }
            return dimension;
        }

        /// <summary>
        /// Returns true when every segment has the same value within the default IsDoublesEqual
        /// tolerance, e.g. 2.0, 2.0, 2.0 gives true and 2.0, 3.0 gives false. It returns false for
        /// a null dimension or null Segments, and for any exception, such as reading a segment that
        /// has no value.
        /// </summary>
        public static bool AreDimesionSegmentsEqual(Dimension dimension)
        {
            try
            {
                if (dimension != null && dimension.Segments != null)
                {
                    // -1 marks "no reference value taken yet"; the first segment's value replaces
                    // it and is not compared with anything.
                    double value = -1;
                    foreach (DimensionSegment segment in dimension.Segments)
                    {
                        if (value == -1)
                        {
                            value = segment.Value.Value;
                            continue;
                        }
                        else if (!value.IsDoublesEqual(segment.Value.Value))
                        {
                            return false;
                        }
                    }
                    // This is also reached when the segment array is empty, so a dimension without
                    // segments counts as having equal segments.
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// only dims without segments not a part of this method, please check dimension for the second reference before reccurung to this logic('dim.NumberOfSegments !=0')
        /// </summary>
        public static int GetLastIndexOfNonZeroSegment(Dimension dim)
        {
            // 0 is the fallback for a null dimension, for all-zero segments and for exceptions, so
            // the result alone cannot tell these cases apart from a real non-zero first segment.
            int index = 0;
            try
            {
                if (dim != null)
                {
                    // Scans from the last segment back and stops at the first value that is not
                    // zero, e.g. values 1.2, 0.5, 0, 0 give 1.
                    for (int i = dim.Segments.Size - 1; i >= 0; i--)
                    {
                        if (!dim.Segments[i].Value.Value.IsDoublesEqual(0))
                        {
                            return i;
                        }
                    }
                }
            }
            catch { }
            return index;
        }

        /// <summary>
        /// Returns true only when the dimension refers to at least two elements and two of them
        /// that are next to each other in the list returned by GetElements are both found in the
        /// view's collector. A null view or dimension, or a single element, gives false; an
        /// exception gives true.
        /// </summary>
        public static bool IsDimensionVisibleInView(ViewSection view, Dimension dimension)
        {
            try
            {
                if (view == null || dimension == null)
                {
                    return false;
                }
                var dimensionElements = dimension.GetElements();
                if (dimensionElements.Count >= 2)
                {
                    //That means that the particular dimension is related to several elements 
                    //By checking elements related to the dimension with the help of filtering collector we can check is any of them is visible to the user
                    //If at least one of the dimension's elements is not visible, we will not take it into account
                    var visibleIds = new FilteredElementCollector(view.Document, view.Id).WhereElementIsNotElementType().ToElementIds();
                    // Each element becomes true or false depending on whether its id appears among
                    // the non-type elements collected for this view, keeping the order of
                    // GetElements.
                    var selection = dimensionElements.Select(element => visibleIds.Contains(element.Id)).ToList();
                    bool flagLastElementVisible = false;
                    // Only neighbouring pairs are tested: visibility true, false, true gives
                    // false, while false, true, true gives true.
                    for (int i = 0; i < selection.Count - 1; i++)
                    {
                        if (selection[i] && selection[i + 1]) { return true; }
                    }
                    return flagLastElementVisible;
                }
                else
                {
                    //If we find only one element attached to the dimension we won't take it into account 
                    return false;
                }
            }
            catch
            {
            }
            // An exception while collecting or comparing ends up here, so the dimension is treated
            // as visible.
            return true;
        }

        /// <summary>
        /// use to check segmets only, dimensions without segments will return false
        /// </summary>
        public static bool HasZeroSegments(Dimension dim)
        {
            // Any segment within 0.001 of zero counts, and the search stops at the first one
            // found. Dimensions with no segments, null dimensions and exceptions give false.
            try
            {
                if (dim != null)
                {
                    // Ordinate dimensions are never reported as having zero segments, so
                    // RemoveZeroSegments leaves them unchanged.
                    if (IsDimensionOrdinate(dim))
                    {
                        //that's prevents dimensions of ordinate (reference - flag)
                        return false;
                    }
                    for (int i = dim.Segments.Size - 1; i >= 0; i--)
                    {
                        if (dim.Segments[i].Value.Value.IsDoublesEqual(0, 0.001))
                        {
                            return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// The ordinate test reads the type's DIM_STYLE_BASED_ON parameter as an integer and
        /// compares it with 3; null dimensions and exceptions give false.
        /// </summary>
        public static bool IsDimensionOrdinate(Dimension dim)
        {
            bool isOrdinate = false;
            try
            {
                if (dim != null)
                {
                    isOrdinate = dim.DimensionType.GetParameterValueAsInteger(BuiltInParameter.DIM_STYLE_BASED_ON, -1) == 3;
                }
            }
            catch { }
            return isOrdinate;
        }

        /// <summary>
        /// Removes all zero segments. Will make attempt to recreate as few dimensions as possible. Returns list of corrected dimensions. WHATCH OUT- original will be deleted
        /// </summary>
        /// <returns>Returns list of corrected dimensions. WHATCH OUT- original will be deleted</returns>
        public static List<Dimension> RemoveZeroSegments(List<Dimension> dims, View v, bool reiterate = true)
        {
            // The output list holds the dimensions that passed through unchanged and the rebuilt
            // replacements, in input order. A dimension whose rebuild throws, or whose new
            // dimension comes back null, is left out of the output and is not deleted.
            List<Dimension> newDims = new List<Dimension>();
            try
            {
                foreach (Dimension dim in dims)
                {
                    try
                    {
                        // Only dimensions with at least two segments and a zero segment that is
                        // not ordinate are rebuilt; every other entry, including null entries,
                        // goes straight to the output.
                        if (dim != null && dim.Segments != null && dim.NumberOfSegments >= 2 && DimensionUtilities.HasZeroSegments(dim))
                        {
                            ReferenceArray refs = new ReferenceArray();

                            int lastNonZeroSegementIndex = DimensionUtilities.GetLastIndexOfNonZeroSegment(dim);
                            int numberOfRefs = dim.References.Size;

                            // The outer references are always kept, with grid references swapped
                            // for the grid's geometry reference so that the new dimension can be
                            // created.
                            refs.Append(FixIfGridReference(dim.References[0], dim.Document));// add firs ref
                            refs.Append(FixIfGridReference(dim.References[numberOfRefs - 1], dim.Document));// add last ref

                            // Reference i lies between segment i-1 and segment i. It is kept only
                            // when segment i-1 is not zero, which drops one of each pair of
                            // coinciding references. For segments 2, 0, 3 with references r0 to
                            // r3, the array becomes r0, r3, r1, and the new dimension measures 2
                            // and 3.
                            for (int i = 1; i < dim.Segments.Size; i++)//skip first ref, it is already added
                            {
                                if (!dim.Segments[i - 1].Value.Value.IsDoublesEqual(0, 0.001))
                                {
                                    //we do not want to add references that will produse 0 dim segments

                                    bool haveToServeExceptionalCase = true;
                                    try
                                    {
                                        bool isFirstIndex = i == 1;
                                        // When i is the last interior reference and the last
                                        // segment is zero, reference i coincides with the last
                                        // reference, which was already added, so it is skipped;
                                        // e.g. segments 2, 3, 0 give r0, r3, r1.
                                        if (dim.Segments.Size - 1 == i)
                                        {
                                            //Case when last segment is equal to 0
                                            if (dim.Segments[i].Value.Value.IsDoublesEqual(0, 0.001))
                                            {
                                                haveToServeExceptionalCase = false;
                                            }
                                        }
                                        if (isFirstIndex)
                                        {
                                            //case when first segment is 0
                                            if (dim.Segments[0].Value.Value.IsDoublesEqual(0, 0.001))
                                            {
                                                haveToServeExceptionalCase = false;
                                            }
                                        }
                                    }
                                    catch { }

                                    // The flag starts as true, so a reference is added unless one
                                    // of the end cases above has cleared it, including when those
                                    // checks throw.
                                    if (haveToServeExceptionalCase)
                                    {
                                        refs.Append(FixIfGridReference(dim.References[i], dim.Document));
                                    }
                                }
                            }
                            var l = dim.Curve as Line;
                            // The replacement reuses the original dimension line and, when there
                            // is one, the original type, so it stays in the same position with the
                            // same style.
                            if (refs.Size > 1)
                            {

                                Dimension newDim = null;
                                if (dim.DimensionType == null)
                                {
                                    newDim = v.Document.Create.NewDimension(v, l, refs);
                                }
                                else
                                {
                                    newDim = v.Document.Create.NewDimension(v, l, refs, dim.DimensionType);
                                }
                                // The original is deleted only after its replacement exists, and
                                // from then on the replacement is the only one of the two that
                                // callers see.
                                if (newDim != null)
                                {
                                    newDims.Add(newDim);
                                    dim.DeleteElement();
                                }
                            }
                        }
                        else
                        {
                            // Unchanged dimensions are passed through as the same instances.
                            newDims.Add(dim);
                        }
                    }
                    catch { }
                }
                // A second pass covers zero segments that are still there after one rebuild. It
                // runs with reiterate false, so there are never more than two passes.
                if (reiterate)
                {
                    if (newDims.Any(x => HasZeroSegments(x)))
                    {
                        newDims = RemoveZeroSegments(newDims, v, false);
                    }
                }
            }
            catch { }
            return newDims;
        }

        /// <summary>
        /// https://www.revitapidocs.com/2021/53ccfb68-a109-8c72-7db8-bd341215c47b.htm
        /// </summary>
        public static Reference FixIfGridReference(Reference r, Document doc)
        {
            // Returns the given reference unchanged unless its element is a Grid and a line
            // reference can be taken from the grid's geometry; failures also fall back to the
            // original reference.
            try
            {
                var asGrid = CollectorUtils.GetElement(doc, r.ElementId) as Grid;
                if (asGrid != null)
                {
                    var lineWithTransform = GetLineWithReferenceFromGrid(doc, asGrid);
                    if (lineWithTransform != null)
                    {
                        // The reference of the first line found in the grid's geometry replaces
                        // the grid element reference.
                        return lineWithTransform.L.Reference;
                    }
                }
            }
            catch { }
            return r;
        }

        /// <summary>
        /// Reads the grid's geometry with references computed, taking the document's active view as
        /// context, and wraps the first line that has a reference together with an identity
        /// transform. Returns null when no such line exists or when reading the geometry throws.
        /// </summary>
        public static LineAndTransform GetLineWithReferenceFromGrid(Document doc, Element grid)
        {
            try
            {
                // The view set on these options is the document's active view, so the geometry
                // read depends on which view is open at the time.
                Options op = new Options();
                //https://arkance-systems.com/en/blog/revit-api-making-dimensioning-gridlines-work-2
                //The following two options help to have the references appropriately setup. This is what makes the magic possible, eventually.
                op.ComputeReferences = true;   // Include all references. Default = false
                op.IncludeNonVisibleObjects = true; //Include all geometry objects. Default = false
                                                    //The definition of visible are those elements that are displayed in the view. 
                                                    //If an element is part of the view then it will be included in the GeometryElement; 
                                                    //otherwise it will not. This does NOT include whether an element is temporarily hidden in the view, 
                                                    //they are still considered visible. /
                op.View = doc.ActiveView;

                // The arguments to GetGeometryElement include ViewDetailLevel.Fine;
                // GetFirstLineWithreference picks the line whose reference is used.
                var lineWithTransform = grid
                    .GetGeometryElement(op, true, false, ViewDetailLevel.Fine, null)
                    .GetFirstLineWithreference();

                if (lineWithTransform == null) { return null; }

                // An identity transform is attached because the line comes straight from the
                // grid's own geometry.
                return new LineAndTransform(lineWithTransform, Transform.Identity);
            }
            catch { }
            return null;
        }


        /// <summary>
        /// Returns false only for a non-null dimension with segments; null dimensions and
        /// exceptions give true.
        /// </summary>
        public static bool IsDimensionSingleSegment(Dimension dimension)
        {
            try
            {
                if (dimension != null && dimension.NumberOfSegments != 0)
                {
                    return false;
                }
            }
            catch { }
            return true;
        }

        /// <summary>
        /// The single dimension is wrapped in a temporary list, so it may be deleted from the
        /// document, but the caller's variable still points to it.
        /// </summary>
        public static void DeleteEqualDimensions(Dimension checkForDuplicatesInThis, List<Dimension> checkAgainst)
        {
            try
            {
                if (checkForDuplicatesInThis != null)
                {
                    DeleteEqualDimensions(new List<Dimension>() { checkForDuplicatesInThis }, checkAgainst);
                }
            }
            catch { }
        }

        /// <summary>
        /// Each dimension in the first list is deleted from the document and removed from that list
        /// when it matches any dimension in checkAgainst according to IsDimensionsEqual; the second
        /// list is not changed.
        /// </summary>
        public static void DeleteEqualDimensions(List<Dimension> checkForDuplicatesInThisList, List<Dimension> checkAgainst)
        {
            try
            {
                if (checkForDuplicatesInThisList != null && checkAgainst != null)
                {
                    //reversed was placed to prevent out of range exceptions
                    for (int i = checkForDuplicatesInThisList.Count - 1; i >= 0; i--)
                    {
                        // Removal happens inside the backward loop, so lower indices that have not
                        // been visited yet keep their positions.
                        foreach (var dimensionToCompareTo in checkAgainst)
                        {
                            if (DimensionUtilities.IsDimensionsEqual(checkForDuplicatesInThisList[i], dimensionToCompareTo))
                            {
                                // The break after removal stops index i from being used again in
                                // checkAgainst, where it would now point to a different entry or
                                // be out of range.
                                checkForDuplicatesInThisList[i].DeleteElement();
                                checkForDuplicatesInThisList[i] = null;
                                checkForDuplicatesInThisList.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// compares all segmet panes
        /// first segement is not compared. Starting form index1
        /// the lenths of each segmet is the plane difference, 2 segments = 1 plane
        /// </summary>
        public static bool IsDimensionsEqual(Dimension dim1, Dimension dim2)
        {
            // Only segment values are compared, not positions or references, so two dimensions in
            // different places with matching measurements count as equal.
            try
            {
                if (dim1 != null && dim2 != null)
                {
                    // Dimensions with different segment counts are never equal, so a dimension
                    // with one value and one with segments never match.
                    if (dim1.NumberOfSegments == dim2.NumberOfSegments)
                    {
                        // Single-segment dimensions have no segments, so their values are compared directly.
                        if (dim1.NumberOfSegments == 0)
                        {
                            if (dim1.Value.HasValue && dim2.Value.HasValue)
                            {
                                return dim1.Value.Value.IsDoublesEqual(dim2.Value.Value);
                            }
                            return dim1.Value.HasValue == dim2.Value.HasValue;
                        }
                        // Segment 0 is skipped, so values 5, 2, 3 and 9, 2, 3 count as equal.
                        for (int i = 1; i < dim1.Segments.Size; i++)
                        {
                            if (!IsSegmentsEqual(dim1.Segments[i], dim2.Segments[i]))
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Two segments are equal when both values exist and match within the IsDoublesEqual
        /// tolerance, or when neither has a value; all other cases, including null segments, give
        /// false.
        /// </summary>
        private static bool IsSegmentsEqual(DimensionSegment dimensionSegment1, DimensionSegment dimensionSegment2)
        {
            try
            {
                if (dimensionSegment1 != null && dimensionSegment2 != null)
                {
                    if (dimensionSegment1.Value.HasValue && dimensionSegment2.Value.HasValue)
                    {
                        if (dimensionSegment1.Value.Value.IsDoublesEqual(dimensionSegment2.Value.Value))
                        {
                            return true;
                        }
                    }
                    else if (dimensionSegment1.Value.HasValue == false)
                    {
                        if (dimensionSegment2.Value.HasValue == false)
                        {
                            return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        ///Use this method when need to remove one of references from dimension closer to the ends of that dimension
        /// for example dimension has 6 segments where each segment represent plane
        /// but some of these planes
        /// that means that first plane may match somehow last but remove it simple delete some of the planes is obviosue
        /// this method is intender to remove plane which is closer to ends of the dimension line
        /// this is usefull when used after MaterialsIntersectingWIthLineUsingMaterialBoundingBoxMethod 
        /// </summary>
        public static Dimension RemoveOneOfPassedReferences(Dimension dimension, Reference r1, Reference r2)
        {
            // The dimension needs at least two segments, a straight line curve and more than two
            // references, so that after one reference is removed at least two remain. Otherwise,
            // or if either reference is not found, the original is returned unchanged.
            try
            {
                if (dimension != null && dimension.Segments != null && dimension.NumberOfSegments >= 2)
                {
                    var curve = dimension.Curve as Line;
                    if (curve != null)
                    {
                        var v = curve.Direction;
                        var references = ReferenceArrayToList(dimension.References);
                        // Reference–point pairs are sorted along the line direction, so the first
                        // and last entries are the two ends of the dimension. Each segment adds
                        // two pairs, so each interior reference appears twice.
                        var listOfRefAndPoints = GetReferencesAndPoints(dimension, false)
                            .OrderBy(x => x.Point, new XYZ_ByDirectionComparer(v)).ToList();

                        if (references.Count > 2)
                        {
                            ReferenceAndPointInDimension refAndPoint1 = null;
                            ReferenceAndPointInDimension refAndPoint2 = null;

                            // References are matched through their stable representations because
                            // two Reference objects for the same geometry are not the same
                            // instance; Find returns the first match in sorted order.
                            if (r1 != null)
                            {
                                string r1StableRepresentation = r1.ConvertToStableRepresentation(dimension.Document);
                                refAndPoint1 = listOfRefAndPoints.Find(x => x.Reference.ConvertToStableRepresentation(dimension.Document) == r1StableRepresentation);
                            }
                            if (r2 != null)
                            {
                                string r2StableRepresentation = r2.ConvertToStableRepresentation(dimension.Document);
                                refAndPoint2 = listOfRefAndPoints.Find(x => x.Reference.ConvertToStableRepresentation(dimension.Document) == r2StableRepresentation);
                            }

                            if (refAndPoint1 != null && refAndPoint2 != null)
                            {
                                var distance_refAndPoint1_ToStart = listOfRefAndPoints.First().Point.GetDistance(refAndPoint1.Point, v);
                                var distance_refAndPoint1_ToEnd = listOfRefAndPoints.Last().Point.GetDistance(refAndPoint1.Point, v);
                                var distance_refAndPoint2_ToStart = listOfRefAndPoints.First().Point.GetDistance(refAndPoint2.Point, v);
                                var distance_refAndPoint2_ToEnd = listOfRefAndPoints.Last().Point.GetDistance(refAndPoint2.Point, v);

                                // Each passed reference is paired with its smaller distance to
                                // either end point of the dimension.
                                var r1_and_minDistanceToEnds = new Tuple<ReferenceAndPointInDimension, double>(refAndPoint1, DoubleUtilities.GetMin(new[] { distance_refAndPoint1_ToStart, distance_refAndPoint1_ToEnd }));
                                var r2_and_minDistanceToEnds = new Tuple<ReferenceAndPointInDimension, double>(refAndPoint2, DoubleUtilities.GetMin(new[] { distance_refAndPoint2_ToStart, distance_refAndPoint2_ToEnd }));

                                // On a tie the distances of r1 to the second sorted point and of
                                // r2 to the second-to-last point decide; r1 is removed when its
                                // distance is larger, otherwise r2 is removed.
                                if (r1_and_minDistanceToEnds.Item2.IsDoublesEqual(r2_and_minDistanceToEnds.Item2))
                                {
                                    if (refAndPoint1.Point.GetDistance(listOfRefAndPoints[1].Point, v) > refAndPoint2.Point.GetDistance(listOfRefAndPoints[listOfRefAndPoints.Count - 2].Point, v))
                                    {
                                        references.RemoveAll(x => x.ConvertToStableRepresentation(dimension.Document) == r1_and_minDistanceToEnds.Item1.Reference.ConvertToStableRepresentation(dimension.Document));
                                    }
                                    else
                                    {
                                        references.RemoveAll(x => x.ConvertToStableRepresentation(dimension.Document) == r2_and_minDistanceToEnds.Item1.Reference.ConvertToStableRepresentation(dimension.Document));
                                    }
                                }
                                else if (r1_and_minDistanceToEnds.Item2 < r2_and_minDistanceToEnds.Item2)
                                {
                                    references.RemoveAll(x => x.ConvertToStableRepresentation(dimension.Document) == r1_and_minDistanceToEnds.Item1.Reference.ConvertToStableRepresentation(dimension.Document));
                                }
                                else
                                {
                                    references.RemoveAll(x => x.ConvertToStableRepresentation(dimension.Document) == r2_and_minDistanceToEnds.Item1.Reference.ConvertToStableRepresentation(dimension.Document));
                                }

                                // The rebuilt dimension keeps the original line and type, so only
                                // the set of references changes.
                                var newRefAray = DimensionUtilities.ToRefreneceArray(references);
                                Dimension newDim = null;
                                if (dimension.DimensionType == null)
                                {
                                    newDim = dimension.Document.Create.NewDimension(dimension.View, curve, newRefAray);
                                }
                                else
                                {
                                    newDim = dimension.Document.Create.NewDimension(dimension.View, curve, newRefAray, dimension.DimensionType);
                                }

                                // The original is deleted only after the new dimension exists, and
                                // the new one is returned in its place.
                                if (newDim != null)
                                {
                                    dimension.Document.DeleteElement(dimension);
                                    return newDim;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // Any failure, including an exception, returns the original dimension untouched.
            return dimension;
        }

        /// <summary>
        /// int he dimension we need to have first reference closest to plane1 and last closest to plane2
        /// id directions are wrong this method will return false; set default to true in order to pass invalid dimensions
        /// </summary>
        public static bool IsMostExtremeDimensionPointsCloserToFirstPlane(Dimension dimension, Plane firstPlane, Plane secondPlane, bool includeStartEndPointsWhenNoSegments)
        {
            // Returns true when the extreme points of the dimension are strictly nearer to
            // firstPlane than to secondPlane. Equal distances, an empty point list and exceptions
            // give false.
            try
            {
                // Sorting along the curve vector makes the first and last entries the two
                // outermost reference points.
                var listOfRefAndPoints = DimensionUtilities.GetReferencesAndPoints(dimension, includeStartEndPointsWhenNoSegments)
                        .OrderBy(x => x.Point, new XYZ_ByDirectionComparer(dimension.Curve.GetVectorOfCurve()))
                        .ToList();

                ReferenceAndPointInDimension firstRef = listOfRefAndPoints.FirstOrDefault();
                ReferenceAndPointInDimension lastRef = listOfRefAndPoints.LastOrDefault();

                // For each plane, the smaller of the distances from the two extreme points is
                // used; e.g. extreme distances 0.1 and 3 to firstPlane and 2.9 and 0.2 to
                // secondPlane give 0.1 against 0.2, so the result is true.
                if (firstRef != null && lastRef != null)
                {
                    // The distance to a plane is measured from the point to its projection on that
                    // plane.
                    var distancePlane1_To_FirstRef = firstPlane.PointProjectionOnPlane(firstRef.Point).DistanceTo(firstRef.Point);
                    var distancePlane1_To_SecondRef = firstPlane.PointProjectionOnPlane(lastRef.Point).DistanceTo(lastRef.Point);

                    var numbers = new[] { distancePlane1_To_FirstRef, distancePlane1_To_SecondRef };
                    var minDimensionFirstPlanePointDistance = DoubleUtilities.GetMin(numbers);


                    var plane2ToFirstReference = secondPlane.PointProjectionOnPlane(firstRef.Point).DistanceTo(firstRef.Point);
                    var plane2ToSecondReference = secondPlane.PointProjectionOnPlane(lastRef.Point).DistanceTo(lastRef.Point);

                    var numbers2 = new[] { plane2ToFirstReference, plane2ToSecondReference };
                    var minDimensionSecondPlanePointDistance = DoubleUtilities.GetMin(numbers2);


                    if (minDimensionFirstPlanePointDistance < minDimensionSecondPlanePointDistance)
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns two reference–point pairs per segment that has a value, in segment order.
        /// Segments without a value, or that throw, are skipped, and a null dimension or a curve
        /// that is not a line gives an empty list.
        /// </summary>
        public static List<ReferenceAndPointInDimension> GetReferencesAndPoints(Dimension dimension, bool includeStartEndPointsWhenNoSegments = false)
        {
            List<ReferenceAndPointInDimension> listOfTuples = new List<ReferenceAndPointInDimension>();
            try
            {
                if (dimension?.Segments != null)
                {
                    if (dimension.NumberOfSegments > 0)
                    {
                        // MoveElementToRefresh is called on the dimension before its curve and
                        // segment origins are read, which makes this method change the model, so
                        // it needs the caller's open transaction.
                        dimension.MoveElementToRefresh();

                        var curveAsLine = dimension.Curve as Line;
                        if (curveAsLine != null)
                        {
                            XYZ dimensionDirection = curveAsLine.Direction;

                            // Segment i is measured between reference i and reference i+1, so
                            // interior references get one point from each of their neighbouring
                            // segments.
                            for (int i = 0; i < dimension.Segments.Size; i++)
                            {
                                var segment = dimension.Segments.get_Item(i);
                                try
                                {
                                    if (segment.Value.HasValue)
                                    {
                                        var origin = segment.Origin;
                                        // The end points lie half the segment value from the
                                        // segment origin in each direction; e.g. origin (5,0,0),
                                        // direction X and value 4 give (3,0,0) and (7,0,0).
                                        var firstPoint = origin + dimensionDirection.Negate() * segment.Value.Value / 2.0;
                                        var secondPoint = origin + dimensionDirection * segment.Value.Value / 2.0;

                                        ReferenceAndPointInDimension firstReference = new ReferenceAndPointInDimension(dimension.References[i], firstPoint);
                                        ReferenceAndPointInDimension secondReference = new ReferenceAndPointInDimension(dimension.References[i + 1], secondPoint);

                                        listOfTuples.Add(firstReference);
                                        listOfTuples.Add(secondReference);
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    else if (includeStartEndPointsWhenNoSegments && dimension.References.Size >= 2)
                    {
                        // A dimension without segments has no segment origins, so its first two
                        // references get points one unit before and after the dimension origin
                        // along the curve vector, and only when the caller asks for them.
                        ReferenceAndPointInDimension first = new ReferenceAndPointInDimension(dimension.References[0], dimension.Origin + dimension.Curve.GetVectorOfCurve().Negate() * 1);
                        ReferenceAndPointInDimension second = new ReferenceAndPointInDimension(dimension.References[1], dimension.Origin + dimension.Curve.GetVectorOfCurve() * 1);
                        //https://forums.autodesk.com/t5/revit-api-forum/dimension-without-references/td-p/9977435
                        listOfTuples.Add(first);
                        listOfTuples.Add(second);
                    }
                }
            }
            catch { }
            // Failures inside the body are swallowed, so callers get whatever pairs were gathered
            // before the exception, possibly none.
            return listOfTuples;
        }

        /// <summary>
        /// Copies the list into a new ReferenceArray in the same order; a null or empty list gives
        /// a new empty array.
        /// </summary>
        public static ReferenceArray ToRefreneceArray(List<Reference> referenceList)
        {
            if (referenceList != null)
            {
                if (referenceList.Any())
                {
                    ReferenceArray ra = new ReferenceArray();
                    for (int i = 0; i < referenceList.Count; i++)
                    {
                        ra.Append(referenceList[i]);
                    }
                    return ra;
                }
            }
            return new ReferenceArray();
        }

        /// <summary>
        /// A null or empty array gives an empty list, never null.
        /// </summary>
        public static List<Reference> ReferenceArrayToList(ReferenceArray ra)
        {
            List<Reference> list = new List<Reference>();
            if (ra != null && ra.Size > 0)
            {
                foreach (Reference item in ra)
                {
                    list.Add(item);
                }
            }
            return list;
        }
        /// <summary>
        /// Builds a new array in reverse order and leaves the input array unchanged; null input is
        /// returned as null.
        /// </summary>
        public static ReferenceArray ReverseReferenceArray(ReferenceArray references)
        {
            if (references != null)
            {
                var referencesList = DimensionUtilities.ReferenceArrayToList(references);
                referencesList.Reverse();
                return ToRefreneceArray(referencesList);
            }
            return references;
        }
    }

    /// <summary>
    /// Pairs a dimension reference with a point on the dimension line where that reference is
    /// measured, as produced by GetReferencesAndPoints.
    /// </summary>
    public class ReferenceAndPointInDimension
    {
        public Reference Reference { get; set; }
        public XYZ Point { get; set; }

        public ReferenceAndPointInDimension(Reference reference, XYZ point)
        {
            Reference = reference;
            Point = point;
        }
    }
}
