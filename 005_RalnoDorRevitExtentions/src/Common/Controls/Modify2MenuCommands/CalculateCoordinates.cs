/*
 * Computes where Revit elements sit vertically and in plan, in three frames: internal project
 * coordinates, shared coordinates and heights relative to a level. Most elevation entry points
 * route column family instances to level-and-offset math. All other elements go through a bounding
 * box, either the model box or one the caller supplies. Shared values come from reading the
 * ProjectPosition at the internal origin and either adding its Elevation or rotating and
 * offsetting the point through the CalculateSharedCoordinates overloads. A project-information
 * length parameter can be created in the constructor and later used as a formatter, turning raw X
 * and Y into display strings in CalculateCoordinatess.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.ElementUtils;
using RalnoDor.Utilities;
using RalnoDor.Geometry;
using RalnoDor.Revit.Extentions.Utilities;
using RalnoDor.ElementExtentions;

namespace RalnoDor.Revit.Extentions.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Holds one UIApplication and one flag recording whether the temporary length parameter
    /// exists; every other method works only from its arguments, the element's document or the
    /// active document.
    /// </summary>
    public class CalculateCoordinates
    {


        /// <summary>
        /// Source of ActiveUIDocument for parameter creation and formatting, and for the
        /// CalculateSharedCoordinates overloads that take no document; those use the active
        /// document even when the point came from an element in another document.
        /// </summary>
        private UIApplication _application;
        /// <summary>
        /// Written only by the constructor; while false, CalculateCoordinatess skips formatting and
        /// returns an empty string.
        /// </summary>
        private bool _isSetTmpLengthParameter = false;
        /// <summary>
        /// Project-information parameter that SetTmpLengthParameter looks up or creates and that
        /// CalculateCoordinatess writes coordinates into so they can be read back as formatted
        /// text.
        /// </summary>
        private string _tmpLengthParameterName = "BID_Tmp_Length";
        /// <summary>
        /// Built-in parameter given as a raw cast integer; it is read only in the Element overload
        /// of CalculateSharedCoordinates, as a check for structural columns.
        /// </summary>
        private const BuiltInParameter LevelCheckParameter = (BuiltInParameter)(-1007102);

       
        /// <summary>
        /// Only when setLengthParameter is true does this touch the document; that path needs an
        /// active UI document, and any failure there leaves the flag false instead of throwing.
        /// </summary>
        public CalculateCoordinates(UIApplication revitApplication, bool setLengthParameter = false)
        {
            _application = revitApplication;

            if (setLengthParameter)
            {
                _isSetTmpLengthParameter = SetTmpLengthParameter();
            }
        }


        /// <summary>
        /// Shared-coordinate elevation of the bounding box bottom: internal Min.Z plus the
        /// Elevation of the project position at the origin.
        /// </summary>
        public double CalculateSharedElevationBottomBoundingBox(Element element, BoundingBoxXYZ precalculatedBBox)
        {
            // The model bounding box is fetched even when a precalculated box is passed; the
            // passed box then replaces it, so a caller-supplied box always wins.
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (precalculatedBBox != null)
            {
                bb = precalculatedBBox;
            }
            if (bb != null)
            {
                XYZ xyz1 = new XYZ(0, 0, 0);
                ProjectPosition pp = LocationUtils.GetProjectPositionForPoint(element.Document, xyz1);
                // Example: Min.Z = 3 and a project-position Elevation of 100 give 103.
                return pp.Elevation + bb.Min.Z;
            }
            // A missing box yields 0, which callers cannot tell apart from a real zero elevation.
            return 0;
        }
        /// <summary>
        /// Same steps as the bottom variant but uses Max.Z, so Max.Z = 12 with Elevation 100
        /// returns 112.
        /// </summary>
        public double CalculateSharedElevationTopBoundingBox(Element element, BoundingBoxXYZ precalculatedBBox)
        {
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (precalculatedBBox != null)
            {
                bb = precalculatedBBox;
            }
            if (bb!=null)
            {
                XYZ xyz1 = new XYZ(0, 0, 0);
                ProjectPosition pp = LocationUtils.GetProjectPositionForPoint(element.Document, xyz1);
                return pp.Elevation + bb.Max.Z;
            }
            return 0;
        }
        /// <summary>
        /// Dispatches by element kind. A FamilyInstance in the structural or architectural column
        /// category uses its top level plus top offset. Every other element, including columns that
        /// are not FamilyInstance, uses the bounding box top.
        /// </summary>
        public double CalculateSharedElevationTop(Element element, BoundingBoxXYZ precalculatedBBox)
        {
            if (element is FamilyInstance)
            {
                if (element.Category != null)
                {
                    if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                    {
                        return CalculateSharedElevationTopColumns(element);
                    }
                }
            }
            return CalculateSharedElevationTopBoundingBox(element, precalculatedBBox);
        }
        /// <summary>
        /// Same dispatch as CalculateSharedElevationTop, but for the vertical midpoint; the column
        /// branch ignores precalculatedBBox.
        /// </summary>
        public double CalculateSharedElevationCenter(Element element, BoundingBoxXYZ precalculatedBBox)
        {
            if (element is FamilyInstance)
            {
                if (element.Category != null)
                {
                    if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                    {
                        return CalculateSharedElevationCenterColumns(element);
                    }
                }
            }
            return CalculateSharedElevationCenterBoundingBox(element, precalculatedBBox);
        }
        /// <summary>
        /// Adds the origin's project-position Elevation to the level-based column centre from
        /// CalculateProjectElevationCenterColumns.
        /// </summary>
        public double CalculateSharedElevationCenterColumns(Element element)
        {
            XYZ xyz1 = new XYZ(0, 0, 0);
            ProjectPosition pp = LocationUtils.GetProjectPositionForPoint(element.Document, xyz1);
            return CalculateProjectElevationCenterColumns(element) + pp.Elevation;
        }
        /// <summary>
        /// Midpoint between the column base and top, each taken as level elevation plus offset.
        /// Example: base level 0, top level 10, base offset 1, top offset -1 give (0+10)/2 +
        /// (1-1)/2 = 5.
        /// </summary>
        public double CalculateProjectElevationCenterColumns(Element element)
        {
            try
            {
                ElementId id = element.GetParameterValueAsElementId(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                Level baseLevel = CollectorUtils.GetElement(element.Document, id) as Level;
                ElementId idTop = element.GetParameterValueAsElementId(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                Level topLevel = CollectorUtils.GetElement(element.Document, idTop) as Level;
                double baseOffset = element.GetParameterValueAsDoubleNotNullable(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
                double topOffset = element.GetParameterValueAsDoubleNotNullable(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);
                // If either id does not resolve to a Level, the as-cast gives null, the Elevation
                // access throws, and the catch below turns that into 0.
                return (baseLevel.Elevation + topLevel.Elevation)/2+ (baseOffset+topOffset)/2;
            }
            catch (Exception)
            { }
            return 0;
        }

        /// <summary>
        /// Bounding-box midpoint in shared coordinates; for a box from Z 2 to Z 6 and Elevation 100
        /// this returns 104.
        /// </summary>
        public double CalculateSharedElevationCenterBoundingBox(Element element, BoundingBoxXYZ precalculatedBBox)
        {
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (precalculatedBBox != null)
            {
                bb = precalculatedBBox;
            }
            if (bb != null)
            {
                XYZ xyz1 = new XYZ(0, 0, 0);
                ProjectPosition pp = LocationUtils.GetProjectPositionForPoint(element.Document, xyz1);
                return pp.Elevation + ((bb.Max.Z + bb.Min.Z)/2);
            }
            return 0;
        }

        /// <summary>
        /// Column base in shared coordinates: base level elevation plus base offset, then plus the
        /// origin's project-position Elevation.
        /// </summary>
        public double CalculateSharedElevationBottomColumns(Element element)
        {
            XYZ xyz1 = new XYZ(0, 0, 0);
            ProjectPosition pp = LocationUtils.GetProjectPositionForPoint(element.Document, xyz1);
            return CalculateProjectElevationBottomColumns(element) + pp.Elevation;
        }
        /// <summary>
        /// Column top in shared coordinates: top level elevation plus top offset, then plus the
        /// origin's project-position Elevation.
        /// </summary>
        public double CalculateSharedElevationTopColumns(Element element)
        {
            XYZ xyz1 = new XYZ(0, 0, 0);
            ProjectPosition pp = LocationUtils.GetProjectPositionForPoint(element.Document, xyz1);
            return CalculateProjectElevationTopColumns(element) + pp.Elevation;
        }

        /// <summary>
        /// Shared elevation of the element's insertion point. It falls back to the model bounding
        /// box bottom when the location is not a point, for example for curve-based elements.
        /// </summary>
        public double CalculateSharedElevationBottomByLocationPoint(Element element)
        {
            XYZ xyz1 = new XYZ(0, 0, 0);
            ProjectPosition pp = LocationUtils.GetProjectPositionForPoint(element.Document, xyz1);
            double elevation = pp.Elevation;
            XYZ location = null;
            LocationPoint lp = element.Location as LocationPoint;
            if (lp == null)
            {
                // There is no try here, so an element with neither a location point nor a bounding
                // box throws to the caller.
                location = element.get_BoundingBox(null).Min;
            }
            else
            {
                location = lp.Point;
            }
            return elevation + location.Z;
        }

        /// <summary>
        /// Same column-versus-box dispatch as the other shared entry points, but the column branch
        /// yields base level plus base offset.
        /// </summary>
        public double CalculateSharedElevationBottom(Element element, BoundingBoxXYZ precalculatedBBox)
        {
            if (element is FamilyInstance)
            {
                if (element.Category != null)
                {
                    if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns | element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                    {
                        return CalculateSharedElevationBottomColumns(element);
                    }
                }
            }
            return CalculateSharedElevationBottomBoundingBox(element, precalculatedBBox);
        }

        /// <summary>
        /// Top of an element taken as its bottom plus a section height. The bottom comes from
        /// CalculateProjectElevationBottom, so columns use their base level and other elements use
        /// the box bottom.
        /// </summary>
        public double CalculateProjectElevationTopByLocationPoint(Element element, BoundingBoxXYZ precalculatedBBox = null)
        {
            double height2 = 0;
            double baseHeight = CalculateProjectElevationBottom(element, precalculatedBBox);
            double width2 = 0;
            if (element is FamilyInstance)
            {
                // BeamUtils fills width2 and height2 through ref; for non-FamilyInstance elements
                // height2 stays 0 and the result equals the bottom.
                BeamUtils.GetWidthAndHeight(element as FamilyInstance, ref width2, ref height2);
                // A height under 0.001 internal units counts as not found, so the model box top is
                // used instead of adding a near-zero height.
                if (Math.Abs(height2) < 0.001)
                {
                    BoundingBoxXYZ bb = element.get_BoundingBox(null);
                    if (bb != null)
                    {
                        // This returns the model box Max.Z directly; precalculatedBBox and
                        // baseHeight are not used on this path, and a null box falls through to
                        // baseHeight + 0.
                        return bb.Max.Z;
                    }
                }
            }
            // Example: bottom 2.0 and section height 0.5 give 2.5.
            return baseHeight + height2;
        }

        /// <summary>
        /// Project (internal) elevation of the top, with the same dispatch as the shared version
        /// but without adding the project-position Elevation.
        /// </summary>
        public double CalculateProjectElevationTop(Element element, BoundingBoxXYZ precalculatedBBox)
        {
            if (element is FamilyInstance)
            {
                if (element.Category != null)
                {
                    if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns | element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                    {
                        return CalculateProjectElevationTopColumns(element);
                    }
                }
            }
            return CalculateProjectElevationTopBoundingBox(element, precalculatedBBox);
        }
        /// <summary>
        /// Project-frame centre: columns use the level-based midpoint, and everything else uses the
        /// box midpoint.
        /// </summary>
        public double CalculateProjectElevationCenter(Element element, BoundingBoxXYZ precalculatedBBox)
        {
            if (element is FamilyInstance)
            {
                if (element.Category != null)
                {
                    if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns | element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                    {
                        return CalculateProjectElevationCenterColumns(element);
                    }
                }
            }
            return CalculateProjectElevationCenterBoundingBox(element, precalculatedBBox);
        }
        /// <summary>
        /// Internal Z midpoint of the box; for Z 2 to Z 6 this returns 4, or 0 when there is no
        /// box.
        /// </summary>
        public double CalculateProjectElevationCenterBoundingBox(Element element, BoundingBoxXYZ precalculatedBBox)
        {
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (precalculatedBBox != null)
            {
                bb = precalculatedBBox;
            }
            if (bb != null)
            {
                return (bb.Max.Z + bb.Min.Z) / 2;
            }
            return 0;
        }


        /// <summary>
        /// Internal elevation of a column base as base level elevation plus base offset; any
        /// failure, including a base id that is not a Level, returns 0.
        /// </summary>
        public double CalculateProjectElevationBottomColumns(Element element)
        {
            try
            {
                ElementId id = element.GetParameterValueAsElementId(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                Level baseLevel = CollectorUtils.GetElement(element.Document, id) as Level;
                double baseOffset = element.GetParameterValueAsDoubleNotNullable(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
                return baseLevel.Elevation + baseOffset;
            }
            catch (Exception)
            { }
            return 0;
        }
        /// <summary>
        /// Static twin of CalculateProjectElevationBottomColumns for callers without an instance or
        /// UIApplication; it gives the same result for the same element.
        /// </summary>
        public static double CalculateProjectElevationBottomColumnsS(Element element)
        {
            try
            {
                ElementId id = element.GetParameterValueAsElementId(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                Level baseLevel = CollectorUtils.GetElement(element.Document, id) as Level;
                double baseOffset = element.GetParameterValueAsDoubleNotNullable(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
                return baseLevel.Elevation + baseOffset;
            }
            catch (Exception)
            { }
            return 0;
        }
        /// <summary>
        /// Returns the column's plan position with Z replaced by its base level elevation plus base
        /// offset. Example: point (5, 7, 0), level 3, offset 0.5 give (5, 7, 3.5). Any element
        /// without a location point, or any lookup failure, gives null.
        /// </summary>
        public XYZ CalculateProjectCoordinatesColumns(Element element)
        {
            try
            {
                if(element.Location != null)
                {
                    if (element.Location is LocationPoint)
                    {
                        XYZ point = (element.Location as LocationPoint).Point;
                        ElementId id = element.GetParameterValueAsElementId(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                        Level baseLevel = CollectorUtils.GetElement(element.Document, id) as Level;
                        double baseOffset = element.GetParameterValueAsDoubleNotNullable(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
                        double elevation = baseLevel.Elevation + baseOffset;
                        return new XYZ(point.X, point.Y, elevation);
                    }
                }
            }
            catch (Exception)
            { }
            return null;
        }
        /// <summary>
        /// Internal elevation of a column top as top level elevation plus top offset, with 0 on any
        /// failure.
        /// </summary>
        public double CalculateProjectElevationTopColumns(Element element)
        {
            try
            {
                ElementId id = element.GetParameterValueAsElementId(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                Level topLevel = CollectorUtils.GetElement(element.Document, id) as Level;
                double topOffset = element.GetParameterValueAsDoubleNotNullable(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);
                return topLevel.Elevation + topOffset;
            }
            catch (Exception)
            { }
            return 0;
        }
        /// <summary>
        /// Static twin of CalculateProjectElevationTopColumns with identical computation.
        /// </summary>
        public static double CalculateProjectElevationTopColumnsS(Element element)
        {
            try
            {
                ElementId id = element.GetParameterValueAsElementId(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                Level topLevel = CollectorUtils.GetElement(element.Document, id) as Level;
                double topOffset = element.GetParameterValueAsDoubleNotNullable(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);
                return topLevel.Elevation + topOffset;
            }
            catch (Exception)
            { }
            return 0;
        }

        /// <summary>
        /// Internal Z of the location point, or of the model box bottom when the location is not a
        /// point; projectElevation is fixed at 0, so no offset is added.
        /// </summary>
        public double CalculateProjectElevationBottomByLocationPoint(Element element)
        {
            XYZ xyz1 = new XYZ(0, 0, 0);
            double projectElevation = 0;
            XYZ location = null;
            LocationPoint lp = element.Location as LocationPoint;
            if (lp == null)
            {
                location = element.get_BoundingBox(null).Min;
            }
            else
            {
                location = lp.Point;
            }
            return projectElevation + location.Z;
        }

        /// <summary>
        /// Project-frame bottom: columns use base level plus offset, and other elements use box
        /// Min.Z.
        /// </summary>
        public double CalculateProjectElevationBottom(Element element, BoundingBoxXYZ precalculatedBBox)
        {
            if (element is FamilyInstance)
            {
                if (element.Category != null)
                {
                    if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns | element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                    {
                        return CalculateProjectElevationBottomColumns(element);                       
                    }
                }
            }
            return CalculateProjectElevationBottomBoundingBox(element, precalculatedBBox);
        }

        /// <summary>
        /// Internal Min.Z of the supplied box or model box, and 0 when neither exists.
        /// </summary>
        public double CalculateProjectElevationBottomBoundingBox(Element element, BoundingBoxXYZ precalculatedBBox)
        {
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (precalculatedBBox != null)
            {
                bb = precalculatedBBox;
            }
            if (bb != null)
            {
                return bb.Min.Z;
            }
            return 0;
        }
        /// <summary>
        /// Internal Max.Z of the supplied box or model box, and 0 when neither exists.
        /// </summary>
        public double CalculateProjectElevationTopBoundingBox(Element element, BoundingBoxXYZ precalculatedBBox)
        {
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (precalculatedBBox != null)
            {
                bb = precalculatedBBox;
            }
            if (bb != null)
            {
                return bb.Max.Z;
            }
            return 0;
        }
        /// <summary>
        /// Height of the box bottom above a reference level. The reference is the passed level, or
        /// else the one GetLevelByElementInfoCS finds for the element. A null element, a missing
        /// box or no level returns 0.
        /// </summary>
        public double CalculateLevelElevationBottomBoundingBox(Element element, Level levelForReference = null, bool useProjectElevationPropertyOnLevel= false, BoundingBoxXYZ precalculatedBBox = null)
        {
            if (element != null)
            {
                BoundingBoxXYZ bb = element.get_BoundingBox(null);
                if (precalculatedBBox != null)
                {
                    bb = precalculatedBBox;
                }
                if (bb != null)
                {
                    Level level = levelForReference == null ? element.GetLevelByElementInfoCS() : levelForReference;
                    if (level != null)
                    {
                        // The corner is moved into the survey-point frame first, so the subtracted
                        // level elevation must be in the same frame; the flag picks how the level
                        // side is obtained.
                        XYZ min = RalnoDor.ElementUtils.ProjectBasePointUtils.GetTransformedByProjectSurveyPoint(element.Document, bb.Min);
                        if (!useProjectElevationPropertyOnLevel)
                        {
                            // Default path: the level elevation is converted with the same
                            // survey-point helper. Example: transformed Min.Z 10 and converted
                            // level 7 give 3.
                            return min.Z - RalnoDor.ElementUtils.ProjectBasePointUtils.GetElevationByProjectSurveyPoint(element.Document, level.Elevation);
                        }
                        else
                        {
                            // Alternative path: subtracts Level.ProjectElevation directly, so the
                            // level side is not converted by the survey-point helper.
                            return min.Z - level.ProjectElevation;
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Same as the bottom variant but measures from the box top (Max.Z) to the reference level.
        /// </summary>
        public double CalculateLevelElevationTopBoundingBox(Element element, Level levelForReference = null, bool useProjectElevationPropertyOnLevel = false, BoundingBoxXYZ precalculatedBBox = null)
        {
            if (element != null)
            {
                BoundingBoxXYZ bb = element.get_BoundingBox(null);
                if (precalculatedBBox != null)
                {
                    bb = precalculatedBBox;
                }
                if (bb != null)
                {
                    Level level = levelForReference == null ? element.GetLevelByElementInfoCS() : levelForReference;
                    if (level != null)
                    {
                        XYZ max = RalnoDor.ElementUtils.ProjectBasePointUtils.GetTransformedByProjectSurveyPoint(element.Document, bb.Max);
                        if (!useProjectElevationPropertyOnLevel)
                        {
                            return max.Z - RalnoDor.ElementUtils.ProjectBasePointUtils.GetElevationByProjectSurveyPoint(element.Document, level.Elevation);
                        }
                        else
                        {
                            return max.Z - level.ProjectElevation;
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Both corners are transformed and averaged before the level is subtracted; transformed Z
        /// values 4 and 10 with level 5 give 2.
        /// </summary>
        public double CalculateLevelElevationCenterBoundingBox(Element element, Level levelForReference = null, bool useProjectElevationPropertyOnLevel = false, BoundingBoxXYZ precalculatedBBox = null)
        {
            if (element != null)
            {
                BoundingBoxXYZ bb = element.get_BoundingBox(null);
                if (precalculatedBBox != null)
                {
                    bb = precalculatedBBox;
                }
                if (bb != null)
                {
                    Level level = levelForReference == null ? element.GetLevelByElementInfoCS() : levelForReference;
                    if (level != null)
                    {
                        XYZ max = RalnoDor.ElementUtils.ProjectBasePointUtils.GetTransformedByProjectSurveyPoint(element.Document, bb.Max);
                        XYZ min = RalnoDor.ElementUtils.ProjectBasePointUtils.GetTransformedByProjectSurveyPoint(element.Document, bb.Min);
                        if (!useProjectElevationPropertyOnLevel)
                        {
                            return ((max.Z + min.Z) / 2) - RalnoDor.ElementUtils.ProjectBasePointUtils.GetElevationByProjectSurveyPoint(element.Document, level.Elevation);
                        }
                        else
                        {
                            return ((max.Z + min.Z) / 2) - level.ProjectElevation;
                        }
                    }
                }
            }
            return 0;
        }


        /// <summary>
        /// Like the level-relative bottom, but with no explicit level it uses
        /// LevelUtils.GetLevelAbove on the element's level; an explicit level is used as given and
        /// not moved up.
        /// </summary>
        public double CalculateLevelAboveElevationBottomBoundingBox(Element element, Level levelForReference = null, bool useProjectElevationPropertyOnLevel = false, BoundingBoxXYZ precalculatedBBox = null)
        {
            if (element != null)
            {
                BoundingBoxXYZ bb = element.get_BoundingBox(null);
                if (precalculatedBBox != null)
                {
                    bb = precalculatedBBox;
                }
                if (bb != null)
                {
                    Level level = levelForReference == null ? LevelUtils.GetLevelAbove(element.GetLevelByElementInfoCS()) : levelForReference;
                    if (level != null)
                    {
                        XYZ min = RalnoDor.ElementUtils.ProjectBasePointUtils.GetTransformedByProjectSurveyPoint(element.Document, bb.Min);
                        if (!useProjectElevationPropertyOnLevel)
                        {
                            // Point minus level: a box bottom below the level above gives a
                            // negative number on this path.
                            return min.Z - RalnoDor.ElementUtils.ProjectBasePointUtils.GetElevationByProjectSurveyPoint(element.Document, level.Elevation);
                        }
                        else
                        {
                            // Level minus point: with level ProjectElevation 12 and transformed
                            // Min.Z 9, this returns 3, the opposite sign from the default path.
                            return level.ProjectElevation - min.Z;
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Box-top counterpart of CalculateLevelAboveElevationBottomBoundingBox, with the same
        /// level choice and the same sign on each branch.
        /// </summary>
        public double CalculateLevelAboveElevationTopBoundingBox(Element element, Level levelForReference = null, bool useProjectElevationPropertyOnLevel = false, BoundingBoxXYZ precalculatedBBox = null)
        {
            if (element != null)
            {
                BoundingBoxXYZ bb = element.get_BoundingBox(null);
                if (precalculatedBBox != null)
                {
                    bb = precalculatedBBox;
                }
                if (bb != null)
                {
                    Level level = levelForReference == null ? LevelUtils.GetLevelAbove(element.GetLevelByElementInfoCS()) : levelForReference;
                    if (level != null)
                    {
                        XYZ max = RalnoDor.ElementUtils.ProjectBasePointUtils.GetTransformedByProjectSurveyPoint(element.Document, bb.Max);
                        if (!useProjectElevationPropertyOnLevel)
                        {
                            return max.Z - RalnoDor.ElementUtils.ProjectBasePointUtils.GetElevationByProjectSurveyPoint(element.Document, level.Elevation);
                        }
                        else
                        {
                            return level.ProjectElevation - max.Z;
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Box-midpoint counterpart of the level-above methods; the midpoint is taken after both
        /// corners are transformed.
        /// </summary>
        public double CalculateLevelAboveElevationCenterBoundingBox(Element element, Level levelForReference = null, bool useProjectElevationPropertyOnLevel = false, BoundingBoxXYZ precalculatedBBox = null)
        {
            if (element != null)
            {
                BoundingBoxXYZ bb = element.get_BoundingBox(null);
                if (precalculatedBBox != null)
                {
                    bb = precalculatedBBox;
                }
                if (bb != null)
                {
                    Level level = levelForReference == null ? LevelUtils.GetLevelAbove(element.GetLevelByElementInfoCS()) : levelForReference;
                    if (level != null)
                    {
                        XYZ max = RalnoDor.ElementUtils.ProjectBasePointUtils.GetTransformedByProjectSurveyPoint(element.Document, bb.Max);
                        XYZ min = RalnoDor.ElementUtils.ProjectBasePointUtils.GetTransformedByProjectSurveyPoint(element.Document, bb.Min);
                        double elevation = (max.Z + min.Z) / 2;
                        if (!useProjectElevationPropertyOnLevel)
                        {
                            return elevation - RalnoDor.ElementUtils.ProjectBasePointUtils.GetElevationByProjectSurveyPoint(element.Document, level.Elevation);
                        }
                        else
                        {

                            // Level minus midpoint on this branch: ProjectElevation 12 and
                            // midpoint 8 give 4.
                            return level.ProjectElevation - elevation;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Picks one internal-coordinate point from the element's location, which is then passed to
        /// shared-coordinate conversion or formatting.
        /// </summary>
        private XYZ GetPointAtProject(Element element, CurveCalculationtype pointType)
        {
            XYZ point = null;

            if (element.Location != null)
            {
                Location loc = (Location)element.Location;
                if (loc != null)
                {
                    if (loc is LocationPoint)
                    {
                        // A point-based element returns its insertion point for every pointType,
                        // including Undefined.
                        return (element.Location as LocationPoint).Point;
                    }
                    else if (loc is LocationCurve)
                    {
                        // For curve locations the point is chosen on the curve's normalized
                        // parameter. Undefined matches no case, so testPoint stays null.
                        Curve crv = (loc as LocationCurve).Curve;
                        XYZ testPoint = null;
                        switch (pointType)
                        {
                            case CurveCalculationtype.SharedStartPoint:
                            case CurveCalculationtype.ProjectStartPoint:
                                {
                                    // With normalized evaluation, 0 is the curve start, 0.5 is its
                                    // parameter midpoint and 1 is its end.
                                    testPoint = crv.Evaluate(0, true);
                                }
                                break;
                            case CurveCalculationtype.SharedMiddlePoint:
                            case CurveCalculationtype.ProjectMiddlePoint:
                                {
                                    testPoint = crv.Evaluate(0.5, true);
                                }
                                break;
                            case CurveCalculationtype.SharedEndPoint:
                            case CurveCalculationtype.ProjectEndPoint:
                                {
                                    testPoint = crv.Evaluate(1, true);
                                }
                                break;

                            default:
                                break;
                        }
                        return testPoint;
                    }
                }
            }
            // Elements without a point or curve location yield null.
            return point;
        }

        /// <summary>
        /// Tens digit picks the frame (1 shared, 2 project) and units digit picks the curve point
        /// (1 start, 2 middle, 3 end). GetPointAtProject ignores the frame, and only
        /// CalculateCoordinatess acts on it.
        /// </summary>
        public enum CurveCalculationtype
        {
            Undefined = 0,
            SharedStartPoint = 11,
            SharedMiddlePoint = 12,
            SharedEndPoint = 13,
            ProjectStartPoint = 21,
            ProjectMiddlePoint = 22,
            ProjectEndPoint = 23
        }


        /// <summary>
        /// Converts the chosen location point of an element to shared coordinates using the
        /// element's own document. A null point makes the conversion throw, and the catch returns
        /// null.
        /// </summary>
        public XYZ CalculateSharedCoordinates(Element element, CurveCalculationtype pointType)
        {
            try
            {
                XYZ xyz1 = new XYZ(0, 0, 0);
                ProjectPosition pp = LocationUtils.GetProjectPositionForPoint(element.Document, xyz1);
                double angle = pp.Angle;
                double eastWest = pp.EastWest;
                double northSouth =  pp.NorthSouth;
                double elevation = pp.Elevation;
                XYZ point = GetPointAtProject(element, pointType);
                return CalculateSharedCoordinates(point, eastWest, northSouth, elevation, angle);

            }
            catch (Exception)
            { }
            return null;
        }

        /// <summary>
        /// Element-based conversion that skips GetPointAtProject and needs a LocationPoint;
        /// curve-based elements get null.
        /// </summary>
        public XYZ CalculateSharedCoordinates(Element element, double eastWest,double northSouth, double elevation,double angle)
        {
            try
            {
                // For structural columns, reads LevelCheckParameter from the object
                // LevelUtils.Level returns; any exception there returns null before any math.
                if (element.Category.Id.IntegerValue == (int) BuiltInCategory.OST_StructuralColumns)
                {
                    LevelUtils.Level(element).GetParameter(LevelCheckParameter);
                }
            }
            catch (Exception)
            {
                return null;
            }
            LocationPoint lp = null;
            if (element.Location != null)
            {
                Location loc = (Location)element.Location;
                if (loc != null)
                {
                    if (loc is LocationPoint)
                    {
                        lp = element.Location as LocationPoint;
                    }
                }
            }
            if (lp != null)
            {
                XYZ xyz1 = new XYZ(eastWest, northSouth, elevation);
                // Plan distance of the point from the internal origin; it is kept while the
                // bearing is rotated.
                double length = Math.Sqrt(Math.Pow(lp.Point.X, 2) + Math.Pow(lp.Point.Y, 2));
                double aRadians = 0;
                if (lp.Point.X == 0)
                {
                    aRadians = Math.PI / 2;
                }
                else
                {
                    // Bearing from the +Y axis measured on absolute values. The sign of X times
                    // the sign of Y decides whether the rotation angle is subtracted or added in
                    // that quadrant.
                    aRadians = Math.Atan(Math.Abs(lp.Point.X) / Math.Abs(lp.Point.Y)) - (lp.Point.X / Math.Abs(lp.Point.X)) * (lp.Point.Y / Math.Abs(lp.Point.Y)) * angle;
                }
                double newX = 0;
                double newY = 0;
                // Z is only lifted by the elevation; the rotation affects X and Y alone.
                double newZ = elevation + lp.Point.Z;
                newX = length * Math.Sin(aRadians) * lp.Point.X / Math.Abs(lp.Point.X) + xyz1.X;
                newY = length * Math.Cos(aRadians) * lp.Point.Y / Math.Abs(lp.Point.Y) + xyz1.Y;

                return new XYZ(newX, newY, newZ);
            }
            return null;
        }


        /// <summary>
        /// Core shared-coordinate transform: rotate the plan point about the origin, then add
        /// eastWest and northSouth, and lift Z by elevation. Example: point (3, 4, 1), angle 0,
        /// offsets (10, 20, 5) give length 5 and bearing atan(0.75), so sin 0.6 and cos 0.8. The
        /// result is (13, 24, 6).
        /// </summary>
        public XYZ CalculateSharedCoordinates(XYZ point, double eastWest, double northSouth, double elevation, double angle)
        {
            XYZ xyz1 = new XYZ(eastWest, northSouth, elevation);
            double length = Math.Sqrt(Math.Pow(point.X, 2) + Math.Pow(point.Y, 2));
            double aRadians = 0;
            // When X is exactly zero, Atan(|X|/|Y|) is skipped and a bearing of 90 degrees is used.
            if (point.X == 0)
            {
                aRadians = Math.PI / 2;
            }
            else
            {
                aRadians = Math.Atan(Math.Abs(point.X) / Math.Abs(point.Y)) - (point.X / Math.Abs(point.X)) * (point.Y / Math.Abs(point.Y)) * angle;
            }

            double newX = 0;
            double newY = 0;
            double newZ = elevation + point.Z;
            // Multiplying by X/|X| and Y/|Y| puts the result back in the point's original quadrant
            // after the absolute-value bearing.
            newX = length * Math.Sin(aRadians) * point.X / Math.Abs(point.X) + xyz1.X;
            newY = length * Math.Cos(aRadians) * point.Y / Math.Abs(point.Y) + xyz1.Y;
            // A zero coordinate makes a sign factor 0/0 or a bearing from |X|/0, giving NaN; each
            // NaN axis then keeps the raw input value for that axis.
            if (double.IsNaN(newX))
            {
                newX = point.X;
            }
            if (double.IsNaN(newY))
            {
                newY = point.Y;
            }
            if (double.IsNaN(newZ))
            {
                newZ = point.Z;
            }
            return new XYZ(newX, newY, newZ);
        }

        /// <summary>
        /// Ensures the project-information length parameter exists, creating it as a shared
        /// parameter when missing. It returns true if the parameter is found or creation was
        /// attempted, and false on any exception.
        /// </summary>
        private bool SetTmpLengthParameter()
        {
            try
            {
                // An existing parameter is accepted by name alone; its data type is checked later
                // in CalculateCoordinatess.
                Parameter p = _application.ActiveUIDocument.Document.ProjectInformation.GetParameter(_tmpLengthParameterName);
                if (p != null)
                {
                    return true;
                }

                // The definition map is keyed by parameter name and binds the parameter to the
                // Project Information category only.
                Dictionary<string, SharedParameters.Definition> dic = new Dictionary<string, SharedParameters.Definition>();
                Category category = _application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation);
                CategorySet categorySet = _application.Application.Create.NewCategorySet();
                categorySet.Insert(category);
                if (_application.ActiveUIDocument.Document.ProjectInformation.GetParameter(_tmpLengthParameterName) == null)
                {
                    dic[_tmpLengthParameterName] = new SharedParameters.Definition(_tmpLengthParameterName, SpecTypeId.Length, categorySet, false);
                }
                if (dic.Count > 0)
                {
                    // SharedParameters.CreateSharedParameters receives the file name, group name
                    // and definition map. True is returned after this call without re-checking
                    // that the parameter now exists.
                    SharedParameters.CreateSharedParameters(_application, "BID_Coordinates.txt", "BID_Coordinates", dic, null, false);
                    Parameter parameter = _application.ActiveUIDocument.Document.ProjectInformation.GetParameter(_tmpLengthParameterName);
                    return true;
                }
            }
            catch (Exception)
            { }
            return false;
        }

        /// <summary>
        /// Returns "X;Y" text for the element's chosen point, formatted by the document's length
        /// display settings through the temporary parameter. An empty string is returned when the
        /// flag is false, there is no point, the type is Undefined, the parameter is not a length,
        /// or anything throws.
        /// </summary>
        public string CalculateCoordinatess(Element element, CurveCalculationtype pointType)
        {
            try
            {
                XYZ point = GetPointAtProject(element, pointType);
                if (point != null)
                {
                    if (_isSetTmpLengthParameter)
                    {
                        Parameter p = null;
                        switch (pointType)
                        {
                            case CurveCalculationtype.SharedStartPoint:
                            case CurveCalculationtype.SharedMiddlePoint:
                            case CurveCalculationtype.SharedEndPoint:
                                {
                                    // Shared types go through the active document's project
                                    // position with the angle as stored (reverseAngle false);
                                    // project types use the raw internal point.
                                    XYZ sharedCoordinates = CalculateSharedCoordinates(point, false);
                                    if (sharedCoordinates != null)
                                    {
                                        p = _application.ActiveUIDocument.Document.ProjectInformation.GetParameter(_tmpLengthParameterName);
                                        // AsValueString renders the stored internal value in
                                        // display units, which is why each coordinate is written
                                        // into the parameter and read back.
                                        if (p.Definition.GetDataType() == SpecTypeId.Length)
                                        {
                                            // Writing the parameter changes the document, so in
                                            // Revit this needs an open transaction; without one,
                                            // Set throws and the catch returns an empty string.
                                            p.Set(sharedCoordinates.X);
                                            string xx =  p.AsValueString();
                                            p.Set(sharedCoordinates.Y);
                                            string yy =  p.AsValueString();
                                            // Only X and Y are formatted, separated by a
                                            // semicolon; Z is dropped.
                                            return xx + ";" + yy;
                                        }
                                    }
                                }
                                break;
                            case CurveCalculationtype.ProjectStartPoint:
                            case CurveCalculationtype.ProjectMiddlePoint:
                            case CurveCalculationtype.ProjectEndPoint:
                                {
                                    p = _application.ActiveUIDocument.Document.ProjectInformation.GetParameter(_tmpLengthParameterName);
                                    if (p.Definition.GetDataType() == SpecTypeId.Length)
                                    {
                                        p.Set(point.X);
                                        string xx = p.AsValueString();
                                        p.Set(point.Y);
                                        string yy = p.AsValueString();
                                        return xx + ";" + yy;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }

                }
            }
            catch (Exception)
            { }
            return "";
        }

        /// <summary>
        /// Shared coordinates of an internal point using the active document's project position at
        /// the origin. reverseAngle negates the rotation, for example 0.3 becomes -0.3.
        /// </summary>
        public XYZ CalculateSharedCoordinates(XYZ coordinatesPoint, bool reverseAngle = false)
        {
            try
            {
                XYZ xyz1 = new XYZ(0, 0, 0);
                ProjectPosition pp = LocationUtils.GetProjectPositionForPoint(_application.ActiveUIDocument.Document, xyz1);
                double angle = pp.Angle;
                if (reverseAngle)
                {
                    angle = -angle;
                }
                double eastWest = pp.EastWest;
                double northSouth = pp.NorthSouth;
                double elevation = pp.Elevation;
                return CalculateSharedCoordinates(coordinatesPoint, eastWest, northSouth, elevation, angle);

            }
            catch (Exception)
            { }
            return null;
        }

        /// <summary>
        /// Same conversion without angle negation; the project-position angle is also written to
        /// the caller's ref variable before the transform runs.
        /// </summary>
        public XYZ CalculateSharedCoordinates(XYZ coordinatesPoint, ref double angle)
        {
            try
            {
                XYZ xyz1 = new XYZ(0, 0, 0);
                ProjectPosition pp = LocationUtils.GetProjectPositionForPoint(_application.ActiveUIDocument.Document, xyz1);
                angle = pp.Angle;
                double eastWest = pp.EastWest;
                double northSouth = pp.NorthSouth;
                double elevation = pp.Elevation;
                return CalculateSharedCoordinates(coordinatesPoint, eastWest, northSouth, elevation, angle);

            }
            catch (Exception)
            { }
            return null;
        }

        /// <summary>
        /// Conversion against an explicit document. angleToMinus is subtracted before the optional
        /// negation: angle 0.5, angleToMinus 0.2 and reversedAngle true give a rotation of -0.3.
        /// </summary>
        public XYZ CalculateSharedCoordinates(XYZ coordinatesPoint, Document document, double angleToMinus, bool reversedAngle = false)
        {
            try
            {
                XYZ xyz1 = new XYZ(0, 0, 0);
                ProjectPosition pp = LocationUtils.GetProjectPositionForPoint(document, xyz1);
                double angle = pp.Angle;
                angle -= angleToMinus;
                if (reversedAngle)
                {
                    angle = -angle;
                }
                double eastWest = pp.EastWest;
                double northSouth = pp.NorthSouth;
                double elevation = pp.Elevation;
                return CalculateSharedCoordinates(coordinatesPoint, eastWest, northSouth, elevation, angle);

            }
            catch (Exception)
            { }
            return null;
        }


    }
}
