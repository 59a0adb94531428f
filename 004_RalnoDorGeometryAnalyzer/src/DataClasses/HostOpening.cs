/*
 * Wraps a Revit opening, door, window or generic insert, or a bare curve profile, as an outline
 * box, an orientation vector and optional profile curves. CreateOpening picks the Opening or
 * FamilyInstance constructor, rejects results without a usable outline, and assigns a category
 * from the element's built-in category. ApplyTransform then moves the outline, orientation and
 * profile into another coordinate system and stores the transform for LocationPointTransformed.
 * The width methods measure how far the profile or outline extends along a given line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Utilities;
using RalnoDor.Geometry.Comparers;

namespace RalnoDor.GeometryAnalyzer.DataClasses
{
    public class HostOpening
    {

        private Element _opening;
        private Outline _openingOutline;
        private XYZ _orientation;
        /// <summary>
        /// Element-based constructors keep this default unless DefineCategory finds a matching
        /// built-in category.
        /// </summary>
        private InsertCategory _category = InsertCategory.Undifiend;
        private List<Curve> _profileCurves;

        public Element Opening { get => _opening; set => _opening = value; }
        public  InsertCategory Category { get => _category; set => _category = value; }
        public  Transform AppliedTransform { get; set; }
        public  Outline OpeningOutline { get => _openingOutline; set => _openingOutline = value; }
        public  XYZ Orientation { get => _orientation; set => _orientation = value; }

        public List<Curve> ProfileCurves { get => _profileCurves; set => _profileCurves = value; }

        /// <summary>
        /// Returns the element's location point mapped through AppliedTransform when one is set,
        /// and null when there is no element or it is not point-located.
        /// </summary>
        public XYZ LocationPointTransformed
        {
            get
            {
                if (Opening != null && Opening.Location is LocationPoint)
                {
                    var locationPoint = Opening.GetLocationPointPoint();

                    if (AppliedTransform != null)
                    {
                        locationPoint = AppliedTransform.OfPoint(locationPoint);
                    }

                    return locationPoint;
                }

                return null;
            }
        }

        public HostOpening(Element opening)
        {
            _opening = opening;
        }


        /// <summary>
        /// Builds a profile-only opening with no element; the outline is derived from the curves
        /// and the category defaults to System.
        /// </summary>
        public HostOpening(XYZ orientation, List<Curve> curves, InsertCategory category = InsertCategory.System)
        {
            _category = category;
            _orientation = orientation;
            _profileCurves = curves;
            _openingOutline = curves.GetOutline();
        }

        /// <summary>
        /// Copies references to the element, transform, outline and orientation, but gives the copy
        /// its own curve list, so adding or removing curves does not affect the source; the Curve
        /// objects in it are still shared.
        /// </summary>
        public HostOpening(HostOpening ho)
        {
            Category = ho.Category;
            AppliedTransform = ho.AppliedTransform;
            Opening = ho.Opening;
            OpeningOutline = ho.OpeningOutline;
            Orientation = ho.Orientation;
            ProfileCurves = ho.ProfileCurves != null ? new List<Curve>(ho.ProfileCurves) : null;
        }


        public HostOpening(Autodesk.Revit.DB.Opening opening) : this(opening as Element)
        {
            // A rectangular boundary supplies its two corner points directly, while other openings
            // take the outline enclosing their boundary curves.
            if (opening.IsRectBoundary)
            {
                var curveLoop = opening.BoundaryRect;
                var minPoint = opening.BoundaryRect[0];
                var maxPoint = opening.BoundaryRect[1];

                _openingOutline = new Outline(minPoint,maxPoint);

            }
            else
            {
                _openingOutline =opening.BoundaryCurves.GetOutline();
            }

            if (_openingOutline != null)
            {
                var curves = opening.BoundaryCurves.ToList();

                Curve c1 = null;
                Curve c2 = null;

                // The normal comes from two boundary curves that meet: crossing their vectors
                // pointing away from the shared point gives the opening's plane normal.
                curves.FindConnectedCurves(curves, ref c1, ref c2);

                if (c1 != null && c2 != null)
                {

                    XYZ connectPoint = c1.GetConnectionPoint(c2);
                    XYZ v1 = c1.GetVectorFromPoint(connectPoint);
                    XYZ v2 = c2.GetVectorFromPoint(connectPoint);
                    XYZ normalNew = v1.GetCrossProduct(v2).Normalize();
                    _orientation = normalNew;
                }
                else
                {
                    // Without two connected curves there is no orientation, so the outline is
                    // cleared and CreateOpening will reject this opening.
                    _openingOutline = null;
                }
            }
        }

        public HostOpening(Autodesk.Revit.DB.FamilyInstance fi) : this(fi as Element)
        {
            // The bounding box is requested without a view, so it is in model coordinates, and the
            // orientation is the instance's local Z axis.
            var bb = fi.get_BoundingBox(null);

            if (bb != null)
            {
                _openingOutline = new Outline(bb.Min, bb.Max);
                this.Orientation = fi.GetTransform().BasisZ;
            }
        }

        public XYZ GetMiddlePointOfOutline()
        {
            if (OpeningOutline != null)
            {
                return (OpeningOutline.MinimumPoint + OpeningOutline.MaximumPoint) / 2;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the element yields no outline, when the outline's diagonal is not
        /// longer than the application's short curve tolerance, or when any step throws, which
        /// includes elements that are neither Opening nor FamilyInstance.
        /// </summary>
        public static HostOpening CreateOpening(Autodesk.Revit.DB.Element opening)
        {
            try
            {
                HostOpening ho = null;
                if (opening is Autodesk.Revit.DB.Opening)
                {
                    ho = new HostOpening(opening as Opening);
                }
                else if (opening is Autodesk.Revit.DB.FamilyInstance)
                {
                    ho = new HostOpening(opening as FamilyInstance);
                }

                if (ho.OpeningOutline != null && ho.OpeningOutline.GetDiagonalLength() > opening.Document.Application.ShortCurveTolerance)
                {
                    ho.DefineCategory();
                    return ho;
                }
                
            }
            catch
            {

            }

            return null;
        }

        /// <summary>
        /// Maps the element's built-in category to Door, Window, Opening or Generic; any other
        /// category leaves the current value untouched.
        /// </summary>
        private void DefineCategory()
        {
            try
            {
                if (_opening != null && _opening.Category != null)
                {
                    var catid = (BuiltInCategory)_opening.Category.Id.IntegerValue;
                    if (catid == BuiltInCategory.OST_Doors)
                        _category = InsertCategory.Door;
                    else if (catid == BuiltInCategory.OST_Windows)
                        _category = InsertCategory.Window;
                    else if (catid == BuiltInCategory.OST_ArcWallRectOpening || catid == BuiltInCategory.OST_SWallRectOpening || catid == BuiltInCategory.OST_ShaftOpening || catid == BuiltInCategory.OST_CeilingOpening || catid == BuiltInCategory.OST_FloorOpening || catid == BuiltInCategory.OST_RoofOpening)
                        _category = InsertCategory.Opening;
                    else if (catid == BuiltInCategory.OST_GenericModel)
                        _category = InsertCategory.Generic;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Transforms the outline corners as points and the orientation as a vector, so a
        /// translation moves the outline but not the orientation: a shift by (10,0,0) turns min
        /// corner (0,0,0) into (10,0,0) while orientation (0,0,1) stays (0,0,1). Profile curves are
        /// transformed too, and the transform is stored.
        /// </summary>
        public void ApplyTransform(Transform linkedTransfom)
        {
            this.AppliedTransform = linkedTransfom;

            if (this._openingOutline != null)
            {
                _openingOutline = new Outline(linkedTransfom.OfPoint(this._openingOutline.MinimumPoint), linkedTransfom.OfPoint(this._openingOutline.MaximumPoint));

            }

            if (_orientation != null)
            {
                _orientation = linkedTransfom.OfVector(_orientation);
            }

            if (!CollectionUtils.IsNullOrEmptyIList(_profileCurves))
            {
                _profileCurves = _profileCurves.GetCurvesTransformed(linkedTransfom);
            }


        }

        /// <summary>
        /// Applies the stored AppliedTransform to the profile curves on every call, so it suits
        /// curves that ApplyTransform has not already moved.
        /// </summary>
        public void ApplyTransformForProfile()
        {
            if (this.AppliedTransform != null && !CollectionUtils.IsNullOrEmptyIList(_profileCurves))
            {
                _profileCurves = _profileCurves.GetCurvesTransformed(AppliedTransform);
            }
        }


        /// <summary>
        /// Projects the profile's curve points onto the unbounded location line, drops nulls and
        /// duplicates, sorts them along the line direction and measures first to last: projections
        /// at 0, 1.2 and 3 units along the line give 3. Returns 0 when no points remain or any step
        /// throws.
        /// </summary>
        public double GetWidthByProfileInRegardToLine(Line locationLine)
        {
            try
            {
                var comparer = new XYZ_ByDirectionComparer(locationLine.Direction);

                var points = _profileCurves.GetPointsOfCurves(true, false, true, false);

                if (!CollectionUtils.IsNullOrEmptyIList(points))
                {

                    var projectedOnLine = ProjectionUtils.GetPointsProjectedPerpendicular(locationLine.MakeLineUnbound(), points);
                    if (!CollectionUtils.IsNullOrEmptyIList(projectedOnLine))
                    {
                        projectedOnLine.RemoveAll(p => p == null);

                        if (!CollectionUtils.IsNullOrEmptyIList(projectedOnLine))
                        {
                            projectedOnLine = projectedOnLine.GetDistinctPoints();
                            if (!CollectionUtils.IsNullOrEmptyIList(projectedOnLine))
                            {
                                projectedOnLine.Sort(comparer);

                                var p1Res = projectedOnLine.FirstOrDefault();
                                var p2Res = projectedOnLine.LastOrDefault();
                                var width = p1Res.NewLineBound(p2Res).Length;
                                return width;
                            }
                        }
                    }
                }
            }
            catch
            {

            }

            return 0;
        }

        /// <summary>
        /// Measures the distance between the outline's min and max corners projected onto the
        /// unbounded line: for a line along X, corners (0,0,0) and (2,1,3) project two units apart,
        /// giving 2. A null outline or other failure returns 0.
        /// </summary>
        public double GetWidthByOutlineInRegardToLine(Line locationLine)
        {
            try
            {
                var line = locationLine.MakeLineUnbound();
                var point1 = ProjectionUtils.GetPointProjectedPerpendicular(line, this._openingOutline.MinimumPoint);
                var point2 = ProjectionUtils.GetPointProjectedPerpendicular(line, this._openingOutline.MaximumPoint);
                var width = point1.NewLineBound(point2).Length;
                return width;
            }
            catch
            {

            }

            return 0;

        }

    }
}
