/*
 * Holds the six bounding planes of a box (Left, Right, Top, Bottom, Front, Back) and answers
 * geometric questions against them: which plane a normal, face, curve or point belongs to, where a
 * curve crosses them, and whether a point lies inside. The static Create methods build the planes
 * from points and frame vectors. ApplyTransform, TransformPlanes and OffsetPlane then replace
 * plane objects in place. CalculateBoundingSideLines derives four edge lines and two center lines
 * lazily and caches them in private fields, and the projections of CenterL are cached the same
 * way. Most lookups walk the planes in a fixed order, so ties and duplicate normals resolve by
 * that order.
 */
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;
using RalnoDor.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using GeometryExtensions = RalnoDor.Geometry.Extensions;
namespace RalnoDor.GeometryAnalyzer.ValueObjects
{
    public class BoundingPlanes
	{
		/// <summary>
		/// Backing field for StartPlaneForDistance. While it is null, the getter returns whatever
		/// Left holds at read time, so the fallback follows later changes to Left while an explicit
		/// value does not. Assigning null restores the fallback.
		/// </summary>
		Plane _startPlaneForDistance;
		public Plane StartPlaneForDistance
		{
			get
			{
				if (_startPlaneForDistance == null) return Left;
				return _startPlaneForDistance;
			}
			set
			{
				_startPlaneForDistance = value;
			}
		}

		/// <summary>
		/// Same pattern as the start plane: while unset, or set back to null, the getter returns
		/// the current Right plane.
		/// </summary>
		Plane _endPlaneForDistance;
		public Plane EndPlaneForDistance
		{
			get
			{
				if (_endPlaneForDistance == null) return Right;
				return _endPlaneForDistance;
			}
			set
			{
				_endPlaneForDistance = value;
			}
		}

		public Plane Left { get; set; }
		public Plane Right { get; set; }
		public Plane Top { get; set; }
		public Plane Bottom { get; set; }
		public Plane Front { get; set; }
		public Plane Back { get; set; }

		/// <summary>
		/// These four named sides return the same Plane objects as Top, Bottom, Front and Back. The
		/// CutPosition mapping used throughout the class (FenceSide to Top, FenceOpSide to Bottom,
		/// TopSide to Front, TableSide to Back) matches them.
		/// </summary>
		public Plane FenceSide
		{
			get
			{
				return Top;
			}
		}

		public Plane FenceSideOp
		{
			get
			{
				return Bottom;
			}
		}

		public Plane TopSide
		{
			get
			{
				return Front;
			}
		}

		public Plane TableSide
		{
			get
			{
				return Back;
			}
		}		

		public XYZ BLP { get; set; }
		public XYZ BRP { get; set; }
		public XYZ TLP { get; set; }
		public XYZ TRP { get; set; }
		/// <summary>
		/// When true, FindLeftRightSidePlanesForCutPossition replaces the plane it would pick as
		/// right with the plane facing the opposite way, so the left and right results trade
		/// places.
		/// </summary>
		public bool LeftRightPlanesByLeftSidePosition { get; set; }

		/// <summary>
		/// Only ApplyTransform sets this, to the last transform it was given; TransformPlanes and
		/// OffsetPlane leave it unchanged.
		/// </summary>
		public Transform AppliedTransform { get; set; }

		/// <summary>
		/// Builds a new list on every read, in the fixed order Left, Right, Top, Bottom, Front,
		/// Back, skipping null planes. IsPointInside, FindPointInsideBoundary,
		/// FindNearestPlaneToPoint and FindNearestParallelPlaneToPlane iterate it, so a missing
		/// plane simply drops out of those checks.
		/// </summary>
		public List<Plane> AllPlanes
		{ 
			get
			{
				var allPlanes = new List<Plane>();
				if (Left != null) allPlanes.Add(Left);
				if (Right != null) allPlanes.Add(Right);
				if (Top != null) allPlanes.Add(Top);
				if (Bottom != null) allPlanes.Add(Bottom);
				if (Front != null) allPlanes.Add(Front);
				if (Back != null) allPlanes.Add(Back);
				return allPlanes;
			}
		}

		/// <summary>
		/// Same as AllPlanes but without Left and Right, in the order Top, Bottom, Front, Back: the
		/// four planes that the Left-to-Right edge lines lie on.
		/// </summary>
		public List<Plane> SidePlanes
		{
			get
			{
				var sidePlanes = new List<Plane>();
				if (Top != null) sidePlanes.Add(Top);
				if (Bottom != null) sidePlanes.Add(Bottom);
				if (Front != null) sidePlanes.Add(Front);
				if (Back != null) sidePlanes.Add(Back);
				return sidePlanes;
			}
		}

		/// <summary>
		/// Only the Top/Bottom pair, with nulls skipped.
		/// </summary>
		public List<Plane> FenceSidePlanes
		{
			get
			{
				var fenceSidePlanes = new List<Plane>();
				if (Top != null) fenceSidePlanes.Add(Top);
				if (Bottom != null) fenceSidePlanes.Add(Bottom);
				return fenceSidePlanes;
			}
		}

		/// <summary>
		/// Only the Front/Back pair, with nulls skipped.
		/// </summary>
		public List<Plane> TableSidePlanes
		{
			get
			{
				var tableSidePlanes = new List<Plane>();
				if (Front != null) tableSidePlanes.Add(Front);
				if (Back != null) tableSidePlanes.Add(Back);
				return tableSidePlanes;
			}
		}

		/// <summary>
		/// Cached edge where Back meets Top, bounded by Left and Right. The getter runs
		/// CalculateBoundingSideLines while the field is null, so a failed calculation is retried
		/// on every read and the property can still return null. Once set, the line is kept even if
		/// the planes are later transformed or offset.
		/// </summary>
		Line _tableFenceL;
		public Line TableFenceL
		{
			get
			{
				if (_tableFenceL == null)
				{
					CalculateBoundingSideLines();
				}
				return _tableFenceL;
			}
			private set
			{
				_tableFenceL = value;
			}
		}

		/// <summary>
		/// Cached Back/Bottom edge, filled by the same calculation.
		/// </summary>
		Line _tableFenceOpositeL;
		public Line TableFenceOpositeL
		{
			get
			{
				if (_tableFenceOpositeL == null)
				{
					CalculateBoundingSideLines();
				}
				return _tableFenceOpositeL;
			}
			private set
			{
				_tableFenceOpositeL = value;
			}
		}

		/// <summary>
		/// Cached Front/Top edge, filled by the same calculation.
		/// </summary>
		Line _boardTopFenceL;
		public Line BoardTopFenceL
		{
			get
			{
				if (_boardTopFenceL == null)
				{
					CalculateBoundingSideLines();
				}
				return _boardTopFenceL;
			}
			private set
			{
				_boardTopFenceL = value;
			}
		}

		/// <summary>
		/// Cached Front/Bottom edge, filled by the same calculation.
		/// </summary>
		Line _boardTopOpositeFenceL;
		public Line BoardTopOpositeFenceL
		{
			get
			{
				if (_boardTopOpositeFenceL == null)
				{
					CalculateBoundingSideLines();
				}
				return _boardTopOpositeFenceL;
			}
			private set
			{
				_boardTopOpositeFenceL = value;
			}
		}

		/// <summary>
		/// Cached line from the mean of the four edge end points on Left to the mean of the four on
		/// Right, which runs through the middle of the box from Left to Right.
		/// </summary>
		Curve _centerL;
		public Curve CenterL
		{
			get
			{
				if (_centerL == null)
				{
					CalculateBoundingSideLines();
				}
				return _centerL;
			}
			private set
			{
				_centerL = value;
			}
		}

		/// <summary>
		/// Cached line from the center of the two Top edges to the center of the two Bottom edges;
		/// see CalculateBoundingSideLines for a worked example.
		/// </summary>
		Curve _centerH;
		public Curve CenterH
		{
			get
			{
				if (_centerH == null)
				{
					CalculateBoundingSideLines();
				}
				return _centerH;
			}
			private set
			{
				_centerH = value;
			}
		}

		/// <summary>
		/// Projection of CenterL onto the Top plane, computed on first read and then cached;
		/// reading CenterL here may itself trigger CalculateBoundingSideLines.
		/// </summary>
		Curve _centerLOnFence;
		public Curve CenterLOnFence
		{
			get
			{
				if (_centerLOnFence == null)
				{
					_centerLOnFence = ProjectionUtils.CurveProjectionOnPlane(CenterL, FenceSide);
				}
				return _centerLOnFence;
			}
			private set
			{
				_centerLOnFence = value;
			}
		}

		/// <summary>
		/// Projection of CenterL onto Bottom, cached the same way.
		/// </summary>
		Curve _centerLOnFenceOp;
		public Curve CenterLOnFenceOp
		{
			get
			{
				if (_centerLOnFenceOp == null)
				{
					_centerLOnFenceOp = ProjectionUtils.CurveProjectionOnPlane(CenterL, FenceSideOp);
				}
				return _centerLOnFenceOp;
			}
			private set
			{
				_centerLOnFenceOp = value;
			}
		}

		/// <summary>
		/// Projection of CenterL onto Back, cached the same way.
		/// </summary>
		Curve _centerLOnTable;
		public Curve CenterLOnTable
		{
			get
			{
				if (_centerLOnTable == null)
				{
					_centerLOnTable = ProjectionUtils.CurveProjectionOnPlane(CenterL, TableSide);
				}
				return _centerLOnTable;
			}
			private set
			{
				_centerLOnTable = value;
			}
		}
		
		/// <summary>
		/// Projection of CenterL onto Front, cached the same way.
		/// </summary>
		Curve _centerLOnTop;
		public Curve CenterLOnTop
		{
			get
			{
				if (_centerLOnTop == null)
				{
					_centerLOnTop = ProjectionUtils.CurveProjectionOnPlane(CenterL, TopSide);
				}
				return _centerLOnTop;
			}
			private set
			{
				_centerLOnTop = value;
			}
		}

		/// <summary>
		/// Returns the four edges in the order Back/Top, Back/Bottom, Front/Top, Front/Bottom.
		/// Reading the properties in the condition already triggers the lazy calculation, so the
		/// explicit call runs again only when all four stayed null. Entries in the returned list
		/// can be null.
		/// </summary>
		public List<Curve> BeamUncutedLines
		{
			get
			{
				if (TableFenceL == null && TableFenceOpositeL == null && BoardTopFenceL == null && BoardTopOpositeFenceL == null) CalculateBoundingSideLines();

				return new List<Curve>() { TableFenceL, TableFenceOpositeL, BoardTopFenceL, BoardTopOpositeFenceL };
			}
		}

		/// <summary>
		/// True only when all six planes are set. DrawPlanes, LiesOnAnyPlane, TransformPlanes and
		/// CreateRotationTranformByLeftLowerCorner read planes without null checks.
		/// </summary>
		public bool NotEmpty
		{
			get 
			{ 
				if (Left != null)
				{
					if (Right != null)
					{
						if (Top != null)
						{
							if (Bottom != null)
							{
								if (Front != null)
								{
									if (Back != null)
									{
										return true;
									}
								}
							}
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Leaves every plane null, so NotEmpty stays false until all six are assigned.
		/// </summary>
		public BoundingPlanes()
		{

		}

		/// <summary>
		/// Stores the arguments in order as Left, Right, Top, Bottom, Front, Back, with no checks
		/// on null or orientation.
		/// </summary>
		public BoundingPlanes(Plane left, Plane right, Plane top, Plane bottom, Plane front, Plane back)
		{
			Left = left;
			Right = right;
			Top = top;
			Bottom = bottom;
			Front = front;
			Back = back;
		}

		/// <summary>
		/// Calculates the 4 edge lines running from the Left to the Right plane
		/// and the center lines of the bounding box.
		/// </summary>
		public void CalculateBoundingSideLines()
		{
			try
			{
				// Each pair of adjacent planes meets in a line; these four lines are the box edges
				// before they are bounded. If any of the four results is null, nothing is computed
				// and all six cached curves keep their previous values.
				var backTopIntersection = IntersectionUtils.PlanePlaneIntersection(Back, Top);
				var backBottomIntersection = IntersectionUtils.PlanePlaneIntersection(Back, Bottom);
				var frontTopIntersection = IntersectionUtils.PlanePlaneIntersection(Front, Top);
				var frontBottomIntersection = IntersectionUtils.PlanePlaneIntersection(Front, Bottom);

				if (backTopIntersection != null && backBottomIntersection != null && frontTopIntersection != null && frontBottomIntersection != null)
				{
					#region fence L lines
					// Each edge line is cut by Left and Right. l1ptN is the end on Left and l2ptN
					// the end on Right, and the center-line means below reuse the numbering 1 to
					// 4.
					var l1pt1 = IntersectionUtils.CurvePlaneIntersection(backTopIntersection, Left, true);
					var l2pt1 = IntersectionUtils.CurvePlaneIntersection(backTopIntersection, Right, true);
					_tableFenceL = LineUtils.NewLineBound(l1pt1, l2pt1);


					var l1pt2 = IntersectionUtils.CurvePlaneIntersection(backBottomIntersection, Left, true);
					var l2pt2 = IntersectionUtils.CurvePlaneIntersection(backBottomIntersection, Right, true);
					_tableFenceOpositeL = LineUtils.NewLineBound(l1pt2, l2pt2);

					var l1pt3 = IntersectionUtils.CurvePlaneIntersection(frontTopIntersection, Left, true);
					var l2pt3 = IntersectionUtils.CurvePlaneIntersection(frontTopIntersection, Right, true);
					_boardTopFenceL = LineUtils.NewLineBound(l1pt3, l2pt3);

					var l1pt4 = IntersectionUtils.CurvePlaneIntersection(frontBottomIntersection, Left, true);
					var l2pt4 = IntersectionUtils.CurvePlaneIntersection(frontBottomIntersection, Right, true);
					_boardTopOpositeFenceL = LineUtils.NewLineBound(l1pt4, l2pt4);
					#endregion

					#region center line

					#region centerL
					// Example: with Left at x=0, Right at x=10 and the four edges at (y,z) =
					// (0,0), (0,2), (4,0), (4,2), both means land at y=2, z=1, giving a center
					// line from (0,2,1) to (10,2,1).
					var c1Point1 = PointUtils.GetMeanPoint(new List<XYZ>() { l1pt1, l1pt2, l1pt3, l1pt4 });
					var c1Point2 = PointUtils.GetMeanPoint(new List<XYZ>() { l2pt1, l2pt2, l2pt3, l2pt4 });
					_centerL = LineUtils.NewLineBound(c1Point1, c1Point2);
					#endregion

					#region centerH
					// Points 1 and 3 come from the edges on Top and points 2 and 4 from those on
					// Bottom, so this line joins the center of the Top face to the center of the
					// Bottom face. In the example above, if Top is the z=2 side, it runs from
					// (5,2,2) to (5,2,0).
					var c2Point1 = PointUtils.GetMeanPoint(new List<XYZ>() { l1pt1, l2pt1, l1pt3, l2pt3 });
					var c2Point2 = PointUtils.GetMeanPoint(new List<XYZ>() { l1pt2, l2pt2, l1pt4, l2pt4 });
					_centerH = LineUtils.NewLineBound(c2Point1, c2Point2);
					#endregion


					#endregion

				}
			}
			catch { }
		}

		/// <summary>
		/// Draws a vector at each plane's origin along its normal, then regenerates the document so
		/// the drawn elements appear. No plane is null-checked, so a missing plane throws.
		/// </summary>
		public void DrawPlanes(Document doc, double offset = 0)
		{
			DrawUtils.DrawVector(doc, Left.Origin, Left.Normal, offset);
			DrawUtils.DrawVector(doc, Right.Origin, Right.Normal, offset);										   	  
			DrawUtils.DrawVector(doc, Right.Origin, Right.Normal, offset);										   	  
			DrawUtils.DrawVector(doc, TableSide.Origin, TableSide.Normal, offset);								   	  
			DrawUtils.DrawVector(doc, TableSide.Origin, TableSide.Normal, offset);								   	  
			DrawUtils.DrawVector(doc, TableSide.Origin, TableSide.Normal, offset);								   	  
			DrawUtils.DrawVector(doc, TopSide.Origin, TopSide.Normal, offset);									   	  
			DrawUtils.DrawVector(doc, TopSide.Origin, TopSide.Normal, offset);									   	  
			DrawUtils.DrawVector(doc, TopSide.Origin, TopSide.Normal, offset);									   	  
			DrawUtils.DrawVector(doc, TopSide.Origin, TopSide.Normal, offset);									   	  
			DrawUtils.DrawVector(doc, FenceSideOp.Origin, FenceSideOp.Normal, offset);							   	  
			DrawUtils.DrawVector(doc, FenceSideOp.Origin, FenceSideOp.Normal, offset);							   	  
			DrawUtils.DrawVector(doc, FenceSideOp.Origin, FenceSideOp.Normal, offset);							   	  
			DrawUtils.DrawVector(doc, FenceSideOp.Origin, FenceSideOp.Normal, offset);							   	  
			DrawUtils.DrawVector(doc, FenceSideOp.Origin, FenceSideOp.Normal, offset);							   	  
			DrawUtils.DrawVector(doc, FenceSide.Origin, FenceSide.Normal, offset);								   	  
			DrawUtils.DrawVector(doc, FenceSide.Origin, FenceSide.Normal, offset);								   	  
			DrawUtils.DrawVector(doc, FenceSide.Origin, FenceSide.Normal, offset);								   	  
			DrawUtils.DrawVector(doc, FenceSide.Origin, FenceSide.Normal, offset);								   	  
			DrawUtils.DrawVector(doc, FenceSide.Origin, FenceSide.Normal, offset);								   	  
			DrawUtils.DrawVector(doc, FenceSide.Origin, FenceSide.Normal, offset);

			doc.Regenerate();
		}

		/// <summary>
		/// True if LineLiesOnThePlane holds for any of the six planes, checked Left, Right, Back,
		/// Front, Bottom, Top; evaluation stops at the first hit.
		/// </summary>
		public bool LiesOnAnyPlane(Curve c, double tolerance=0.001)
		{
			return PlaneUtils.LineLiesOnThePlane(Left, c, tolerance) || PlaneUtils.LineLiesOnThePlane(Right, c, tolerance) ||
				PlaneUtils.LineLiesOnThePlane(Back, c, tolerance) || PlaneUtils.LineLiesOnThePlane(Front, c, tolerance) ||
				PlaneUtils.LineLiesOnThePlane(Bottom, c, tolerance) || PlaneUtils.LineLiesOnThePlane(Top, c, tolerance);
		}

		/// <summary>
		/// Tests only Left, Right, Bottom and Top, with a fixed tolerance of 0.001; Front and Back
		/// are not tested.
		/// </summary>
		public bool LiesOnAnySidePlane(Curve c)
		{
			return PlaneUtils.LineLiesOnThePlane(Left, c, 0.001) || PlaneUtils.LineLiesOnThePlane(Right, c, 0.001) ||
				PlaneUtils.LineLiesOnThePlane(Bottom, c, 0.001) || PlaneUtils.LineLiesOnThePlane(Top, c, 0.001);
		}

		/// <summary>
		/// True when IsCurveOnPlaneByAtleasOneEndPoint holds for any of the six planes, in the
		/// order Left, Right, Back, Front, Bottom, Top.
		/// </summary>
		public bool LiesCompletely(Curve c, double tolerance = 0.001)
		{
			return PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(Left, c, tolerance) || PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(Right, c, tolerance) ||
				PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(Back, c, tolerance) || PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(Front, c, tolerance) ||
				PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(Bottom, c, tolerance) || PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(Top, c, tolerance);

		}

		/// <summary>
		/// Tests Left, Right, Bottom and Top with IsCurveOnPlane at TRESHOLD. Compare
		/// LineLiesOnSidePlane, which tests Back, Front, Bottom and Top instead.
		/// </summary>
		public bool LiesCompletelyOnSidePlane(Curve c)
		{
			return PlaneUtils.IsCurveOnPlane(Left, c, PlaneUtils.TRESHOLD) || PlaneUtils.IsCurveOnPlane(Right, c, PlaneUtils.TRESHOLD) || 
				PlaneUtils.IsCurveOnPlane(Bottom, c, PlaneUtils.TRESHOLD) || PlaneUtils.IsCurveOnPlane(Top, c, PlaneUtils.TRESHOLD);
		}

		/// <summary>
		/// Bounds line l between the two planes that flank onPlane (see
		/// FindLeftRightSidePlanesForCutPossition). Returns null when l is null, when either flank
		/// plane is not found, when either crossing is missing, when the crossings are no more than
		/// shortCurveTolerance apart, or when either crossing lies outside the box. An exception
		/// also yields null.
		/// </summary>
		public Line TrimCurveBySidePlanes(Line l, Plane onPlane, double shortCurveTolerance)
        {
			Line l1 = null;
			try
            {
                if (l != null)
				{
					Plane leftPlane = null;
					Plane rightPlane = null;
					FindLeftRightSidePlanesForCutPossition(onPlane, ref leftPlane, ref rightPlane);

					if(leftPlane != null && rightPlane != null)
					{
						// pt1 lies on the left flank plane and pt2 on the right, so the result
						// runs from left to right whatever the direction of l.
						var pt1 = IntersectionUtils.CurvePlaneIntersection(l, leftPlane, true);
						var pt2 = IntersectionUtils.CurvePlaneIntersection(l, rightPlane, true);


						if (pt1 != null && pt2 != null && pt1.DistanceTo(pt2) > shortCurveTolerance)
						{
							if (IsPointInside(pt1) && IsPointInside(pt2))
							{
								l1 = LineUtils.NewLineBound(pt1, pt2);
							}
						}
					}
				}
					
			}
			catch { }
			return l1;
        }


		/// <summary>
		/// Intersects the four corner edges (Left or Right with Bottom or Top) with mainPlane; with
		/// mainPlane = Back, for example, the result is the four corners of the Back face. Returns
		/// null if any edge or crossing is missing.
		/// </summary>
		public List<XYZ> GetCornerPointsOfPlanesIntersectingPlane(Plane mainPlane)
		{
			var lowerLeftCornerLine = IntersectionUtils.PlanePlaneIntersection(Left, Bottom);
			var lowerRightCornerLine = IntersectionUtils.PlanePlaneIntersection(Right, Bottom);
			var topLeftCornerLine = IntersectionUtils.PlanePlaneIntersection(Left, Top);
			var topRightCornerLine = IntersectionUtils.PlanePlaneIntersection(Right, Top);


			if (lowerLeftCornerLine != null && lowerRightCornerLine != null &&
				topLeftCornerLine != null && topRightCornerLine != null)
			{
				var lowerLeftCornerPoint = IntersectionUtils.CurvePlaneIntersection(lowerLeftCornerLine, mainPlane, true);
				var lowerRightCornerPoint = IntersectionUtils.CurvePlaneIntersection(lowerRightCornerLine, mainPlane, true);
				var topLeftCornerPoint = IntersectionUtils.CurvePlaneIntersection(topLeftCornerLine, mainPlane, true);
				var topRightCornerPoint = IntersectionUtils.CurvePlaneIntersection(topRightCornerLine, mainPlane, true);

				if (lowerLeftCornerPoint != null && lowerRightCornerPoint != null &&
					topLeftCornerPoint != null && topRightCornerPoint != null)
				{
					// The order goes round the rectangle: lower-left, top-left, top-right,
					// lower-right. CreateRotationTranformByLeftLowerCorner relies on index 0 being
					// lower-left.
					return new List<XYZ> { lowerLeftCornerPoint, topLeftCornerPoint, topRightCornerPoint, lowerRightCornerPoint };
				}
			}

			return null;
		}


		/// <summary>
		/// Sets position from FindPositionByNormal and returns the plane from the six-plane search.
		/// The plane search returns the first match in Left-to-Back order while the position search
		/// keeps the last, so the two agree only when a single plane matches.
		/// </summary>
		public Plane FindPlaneByNormal(XYZ normal, ref CutPosition position)
        {
			position = FindPositionByNormal(normal);
			return FindPlaneByNormal(normal, false);			
		}

		/// <summary>
		/// A plane matches when IsTwoPointsEqualByDoubleComparison finds its normal equal to normal
		/// within 0.0001. The search checks Left and Right (unless onlySide is set), then Top,
		/// Bottom, Front and Back, and returns the first match; it returns null when normal is null
		/// or nothing matches.
		/// </summary>
		public Plane FindPlaneByNormal(XYZ normal, bool onlySide = false)
		{
			if (normal != null)
			{
				if (!onlySide)
				{
					if (Left != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Left.Normal, normal, 0.0001))
                    {
						return Left;
                    }

					if (Right != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Right.Normal, normal, 0.0001))
					{
						return Right;
					}
				}

				if (Top != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Top.Normal, normal, 0.0001))
				{
					return Top;
				}

				if (Bottom != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Bottom.Normal, normal, 0.0001))
				{
					return Bottom;
				}

				if (Front != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Front.Normal, normal, 0.0001))
				{
					return Front;
				}

				if (Back != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Back.Normal, normal, 0.0001))
				{
					return Back;
				}
			}

			return null;
		}

		/// <summary>
		/// Cuts on Top or Bottom give the Front/Back pair, and cuts on Front or Back give the
		/// Top/Bottom pair. Any other position, including Left, Right and None, leaves p1 and p2 as
		/// the caller passed them.
		/// </summary>
		public void GetCrossMessPlanes(CutPosition position, ref Plane p1, ref Plane p2)
		{
			if (position == CutPosition.FenceSide || position == CutPosition.FenceOpSide)
			{
				p1 = Front;
				p2 = Back;
			}
			else if (position == CutPosition.TopSide || position == CutPosition.TableSide)
			{
				p1 = Top;
				p2 = Bottom;
			}
		}

		/// <summary>
		/// Finds the first plane, checked in the order Bottom, Top, Back, Front, that one of the
		/// faces belongs to, and returns that face, the plane and its CutPosition; Left and Right
		/// are never tested. A face qualifies if IsFaceOnPlane holds for its F, or, failing that,
		/// if the check on its C passes and the projection of C onto the plane lies closer than
		/// TRESHOLD. A null list or any exception returns false with the outs left null and None.
		/// </summary>
		public bool FaceIsOnSidePlane(List<FaceInfo> faces, out FaceInfo fI, out Plane p, out CutPosition position)
		{
			fI = null;
			p = null;
			position = CutPosition.None;
			try
			{
				if (Bottom != null)
				{
					// The second Any tests C only with IsPointInFrontOfPlaneByNormal, while the
					// Find below also requires C to lie within TRESHOLD of the plane. When no face
					// meets both, fI stays null and the search moves on to the next plane.
					if (faces.Any(x => PlaneUtils.IsFaceOnPlane(x.F, Bottom, false, 0.001)) ||
						faces.Any(x => PlaneUtils.IsPointInFrontOfPlaneByNormal(x.C, Bottom, false, PlaneUtils.TRESHOLD)))
					{
						fI = faces.Find(x => PlaneUtils.IsFaceOnPlane(x.F, Bottom, false, 0.001));

						if (fI == null)
						{
							fI = faces
								.Find(x => PlaneUtils.IsPointInFrontOfPlaneByNormal(x.C, Bottom, false, PlaneUtils.TRESHOLD) && ProjectionUtils.PointProjectionOnPlane(Bottom, x.C).DistanceTo(x.C) < PlaneUtils.TRESHOLD);
						}

						if (fI != null)
						{
							position = CutPosition.FenceOpSide;
							p = Bottom;
							return true;
						}
					}
				}

				if (Top != null)
				{
					if (faces.Any(x => PlaneUtils.IsFaceOnPlane(x.F, Top, false, 0.001)) ||
					    faces.Any(x => PlaneUtils.IsPointInFrontOfPlaneByNormal(x.C, Top, false, PlaneUtils.TRESHOLD)))
					{
						fI = faces.Find(x => PlaneUtils.IsFaceOnPlane(x.F, Top, false, 0.001));

						if (fI == null)
						{
							fI = faces.Find(x => PlaneUtils.IsPointInFrontOfPlaneByNormal(x.C, Top, false, PlaneUtils.TRESHOLD) && ProjectionUtils.PointProjectionOnPlane(Top, x.C).DistanceTo(x.C) < PlaneUtils.TRESHOLD);
						}

						if (fI != null)
						{
							position = CutPosition.FenceSide;
							p = Top;
							return true;
						}
					}
				}

				if (Back != null)
				{
					if (faces.Any(x => PlaneUtils.IsFaceOnPlane(x.F, Back, false, 0.001)) ||
						faces.Any(x => PlaneUtils.IsPointInFrontOfPlaneByNormal(x.C, Back, false, PlaneUtils.TRESHOLD)))
					{
						fI = faces.Find(x => PlaneUtils.IsFaceOnPlane(x.F, Back, false, 0.001));

						if (fI == null)
						{
							fI = faces.Find(x => PlaneUtils.IsPointInFrontOfPlaneByNormal(x.C, Back, false, PlaneUtils.TRESHOLD) && ProjectionUtils.PointProjectionOnPlane(Back, x.C).DistanceTo(x.C) < PlaneUtils.TRESHOLD);
						}

						if (fI != null)
						{
							position = CutPosition.TableSide;
							p = Back;
							return true;
						}
					}
				}

				if (Front != null)
				{
					if (faces.Any(x => PlaneUtils.IsFaceOnPlane(x.F, Front, false, 0.001)) ||
						faces.Any(x => PlaneUtils.IsPointInFrontOfPlaneByNormal(x.C, Front, false, PlaneUtils.TRESHOLD)))
					{
						fI = faces.Find(x => PlaneUtils.IsFaceOnPlane(x.F, Front, false, 0.001));

						if (fI == null)
						{
							fI = faces.Find(x => PlaneUtils.IsPointInFrontOfPlaneByNormal(x.C, Front, false, PlaneUtils.TRESHOLD) && ProjectionUtils.PointProjectionOnPlane(Front, x.C).DistanceTo(x.C) < PlaneUtils.TRESHOLD);
						}

						if (fI != null)
						{
							position = CutPosition.TopSide;
							p = Front;
							return true;
						}
					}
				}
			}
			catch { }
			return false;
		}

		/// <summary>
		/// True as soon as the face lies on any of the six planes (Bottom, Top, Back, Front, Left,
		/// Right) within 0.001. Unlike the list overload, this includes Left and Right and ignores
		/// C. Exceptions give false.
		/// </summary>
		public bool FaceIsOnSidePlane(FaceInfo f)
		{
			try
            {
				if (Bottom != null && PlaneUtils.IsFaceOnPlane(f.F, Bottom, false, 0.001))
				{
					return true;
				}

				if (Top != null && PlaneUtils.IsFaceOnPlane(f.F, Top, false, 0.001))
				{
					return true;
				}

				if (Back != null && PlaneUtils.IsFaceOnPlane(f.F, Back, false, 0.001))
				{
					return true;
				}

				if (Front != null && PlaneUtils.IsFaceOnPlane(f.F, Front, false, 0.001))
				{
					return true;
				}

				if (Left != null && PlaneUtils.IsFaceOnPlane(f.F, Left, false, 0.001))
				{
					return true;
				}

				if (Right != null && PlaneUtils.IsFaceOnPlane(f.F, Right, false, 0.001))
				{
					return true;
				}
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Collects one (position, plane, point) tuple for each plane the curve crosses, in the
		/// order Left, Right, Top, Bottom, Front, Back; onlySidePlanes drops Left and Right. With
		/// includeOnlyIntersectionsInsideBoundig set, a crossing is kept only if IsPointInside
		/// accepts it, with checkOnPlane passed through. A null plane or null crossing adds no
		/// entry, so the list may be empty.
		/// </summary>
		public List<Tuple<CutPosition, Plane, XYZ>> FindIntersectingPlanes(Curve hitTest, bool includeOnlyIntersectionsInsideBoundig = false, bool checkOnPlane = true, bool onlySidePlanes = false)
		{
			var intPlanes = new List<Tuple<CutPosition, Plane, XYZ>>();
			#region
			if (!onlySidePlanes)
			{
				if (Left != null)
				{
					XYZ intLPt = IntersectionUtils.CurvePlaneIntersection(hitTest, Left, false);
					if (intLPt != null)
					{
						if (!includeOnlyIntersectionsInsideBoundig || IsPointInside(intLPt, checkOnPlane))
						{
							intPlanes.Add(Tuple.Create(CutPosition.Left, Left, intLPt));
						}
					}
				}

				if (Right != null)
				{
					XYZ intRPt = IntersectionUtils.CurvePlaneIntersection(hitTest, Right, false);
					if (intRPt != null)
					{
						if (!includeOnlyIntersectionsInsideBoundig || IsPointInside(intRPt, checkOnPlane))
						{
							intPlanes.Add(Tuple.Create(CutPosition.Right, Right, intRPt));
						}
					}
				}
			}

			if (Top != null)
			{
				XYZ intTPt = IntersectionUtils.CurvePlaneIntersection(hitTest, Top, false);
				if (intTPt != null)
				{
					if (!includeOnlyIntersectionsInsideBoundig || IsPointInside(intTPt, checkOnPlane))
					{
						intPlanes.Add(Tuple.Create(CutPosition.FenceSide, Top, intTPt));
					}
				}
			}

			if (Bottom != null)
			{
				XYZ intBPt = IntersectionUtils.CurvePlaneIntersection(hitTest, Bottom, false);
				if (intBPt != null)
				{
					if (!includeOnlyIntersectionsInsideBoundig || IsPointInside(intBPt, checkOnPlane))
					{
						intPlanes.Add(Tuple.Create(CutPosition.FenceOpSide, Bottom, intBPt));
					}
				}
			}

			if (Front != null)
			{
				XYZ intFPt = IntersectionUtils.CurvePlaneIntersection(hitTest, Front, false);
				if (intFPt != null)
				{
					if (!includeOnlyIntersectionsInsideBoundig || IsPointInside(intFPt, checkOnPlane))
					{
						intPlanes.Add(Tuple.Create(CutPosition.TopSide, Front, intFPt));
					}
				}
			}

			if (Back != null)
			{
				XYZ intBaPt = IntersectionUtils.CurvePlaneIntersection(hitTest, Back, false);
				if (intBaPt != null)
				{
					if (!includeOnlyIntersectionsInsideBoundig || IsPointInside(intBaPt, checkOnPlane))
					{
						intPlanes.Add(Tuple.Create(CutPosition.TableSide, Back, intBaPt));
					}
				}
			}
			#endregion
			return intPlanes;
		}

		/// <summary>
		/// Tests Back, Front, Bottom and Top, but not Left or Right, with IsCurveOnPlane at
		/// TRESHOLD.
		/// </summary>
		public bool LineLiesOnSidePlane(Curve c)
		{
					return PlaneUtils.IsCurveOnPlane(Back, c, PlaneUtils.TRESHOLD) || PlaneUtils.IsCurveOnPlane(Front, c, PlaneUtils.TRESHOLD) || 
						PlaneUtils.IsCurveOnPlane(Bottom, c, PlaneUtils.TRESHOLD) || PlaneUtils.IsCurveOnPlane(Top, c, PlaneUtils.TRESHOLD);
		}

		/// <summary>
		/// Picks the first curve lying on Left; failing that, on Top, then Right, then Bottom.
		/// Front and Back are not consulted. Returns null when no curve lies on any of the four,
		/// and a null list throws.
		/// </summary>
		public Curve FindOuterCurveByPriority(List<Curve> curves)
		{
			var classbody = curves.Find(x => PlaneUtils.LineLiesOnThePlane(Left, x, 0.001));

			if (classbody == null)
			{
				classbody = curves.Find(x => PlaneUtils.LineLiesOnThePlane(Top, x, 0.001));

				if (classbody == null)
				{
					classbody = curves.Find(x => PlaneUtils.LineLiesOnThePlane(Right, x, 0.001));
				}

				if (classbody == null)
				{
					classbody = curves.Find(x => PlaneUtils.LineLiesOnThePlane(Bottom, x, 0.001));
				}
			}
			return classbody;
		}

		/// <summary>
		/// Takes the curve's crossing with Back, or with Front if Back is not crossed, and requires
		/// that point not to be in front of Top or Bottom and to be within distanceTolerance of
		/// both. When neither Back nor Front is crossed, the same test runs on the Top or Bottom
		/// crossing against Back and Front. With no crossing at all the result is false.
		/// </summary>
		public bool LineIntersectsSidePlaneInBoundsOfPerpendicularPlanes(Document doc, Curve c, double distanceTolerance = 0)
        {
			bool tableSideIntersection = false;
			XYZ inPt = null;

			var intBack = IntersectionUtils.CurvePlaneIntersection(c, Back, false);
			var intFront = IntersectionUtils.CurvePlaneIntersection(c, Front, false);

			if (intBack != null || intFront != null)
            {
				inPt = intBack != null ? intBack : intFront;

				tableSideIntersection = !PlaneUtils.IsPointInFrontOfPlaneByNormal(inPt, Top, true, PlaneUtils.TRESHOLD) && !PlaneUtils.IsPointInFrontOfPlaneByNormal(inPt, Bottom, true, PlaneUtils.TRESHOLD);
				if (tableSideIntersection)
				{
					tableSideIntersection = DoubleUtilities.IsLessOrEqual(ProjectionUtils.PointProjectionOnPlane(Top, inPt).DistanceTo(inPt), distanceTolerance) && DoubleUtilities.IsLessOrEqual(ProjectionUtils.PointProjectionOnPlane(Bottom, inPt).DistanceTo(inPt), distanceTolerance);
				}
			}
			else
			{
				var intBottom = IntersectionUtils.CurvePlaneIntersection(c, Bottom, false);
				var intTop = IntersectionUtils.CurvePlaneIntersection(c, Top, false);

				if (intTop != null || intBottom != null)
				{
					inPt = intTop != null ? intTop : intBottom;

					tableSideIntersection = !PlaneUtils.IsPointInFrontOfPlaneByNormal(inPt, Back, true, PlaneUtils.TRESHOLD) && !PlaneUtils.IsPointInFrontOfPlaneByNormal(inPt, Front, true, PlaneUtils.TRESHOLD);

					if (tableSideIntersection)
					{
						tableSideIntersection = DoubleUtilities.IsLessOrEqual(ProjectionUtils.PointProjectionOnPlane(Back, inPt).DistanceTo(inPt), distanceTolerance) && DoubleUtilities.IsLessOrEqual(ProjectionUtils.PointProjectionOnPlane(Front, inPt).DistanceTo(inPt), distanceTolerance);
					}
				}
			}

			return tableSideIntersection;
		}

		/// <summary>
		/// Rotation about Front's normal through the lower-left corner of the Back face, the first
		/// entry from GetCornerPointsOfPlanesIntersectingPlane. Transform.CreateRotationAtPoint
		/// takes the angle in radians. If the corners cannot be found, indexing the null result
		/// throws.
		/// </summary>
		public Transform CreateRotationTranformByLeftLowerCorner(double rotationAngle)
        {
			List<XYZ> corner = GetCornerPointsOfPlanesIntersectingPlane(Back);
			return Transform.CreateRotationAtPoint(Front.Normal, rotationAngle, corner[0]);
		}

		/// <summary>
		/// Transforms the Left, Right, Bottom and Top planes by the specified Transform Object
		/// </summary>
		public void TransformPlanes(Transform transform)
		{
			// Each plane is rebuilt from its transformed normal and origin. Front, Back and
			// AppliedTransform are untouched, nothing is null-checked, and cached lines are not
			// recomputed.
			Left = PlaneUtils.NewPlane(transform.OfVector(Left.Normal), transform.OfPoint(Left.Origin));
			Right = PlaneUtils.NewPlane(transform.OfVector(Right.Normal), transform.OfPoint(Right.Origin));
			Bottom = PlaneUtils.NewPlane(transform.OfVector(Bottom.Normal), transform.OfPoint(Bottom.Origin));
			Top = PlaneUtils.NewPlane(transform.OfVector(Top.Normal), transform.OfPoint(Top.Origin));

		}

		/// <summary>
		/// Move the Planes by specifed Transform Object
		/// </summary>
		/// <param name="linkedTransfom"></param>
		public void ApplyTransform(Transform linkedTransfom)
		{
			// Stored as given. Each non-null plane is then replaced by the result of
			// TransformUtils.GetPlaneTransformed, null planes stay null, and cached edge and
			// center lines are left as they were.
			AppliedTransform = linkedTransfom;

			if (Left != null)
            {
				Left = TransformUtils.GetPlaneTransformed(Left, linkedTransfom);
            }
			if (Right != null)
			{
				Right = TransformUtils.GetPlaneTransformed(Right, linkedTransfom);
			}

			if (Top != null)
			{
				Top = TransformUtils.GetPlaneTransformed(Top, linkedTransfom);
			}

			if (Bottom != null)
			{
				Bottom = TransformUtils.GetPlaneTransformed(Bottom, linkedTransfom);
			}

			if (Front != null)
			{
				Front = TransformUtils.GetPlaneTransformed(Front, linkedTransfom);
			}

			if (Back != null)
			{
				Back = TransformUtils.GetPlaneTransformed(Back, linkedTransfom);
			}
		}

		/// <summary>
		/// Returns the first point that is not in front of any existing plane, using checkOnPlane
		/// false and TRESHOLD. Returns null for a null or empty list, when no point qualifies, or
		/// on an exception. AllPlanes is rebuilt for every point tested.
		/// </summary>
		public XYZ FindPointInsideBoundary(List<XYZ> points)
		{
			try
			{
				if (!CollectionUtils.IsNullOrEmptyIList(points))
				{
					return points.Find(p => AllPlanes.All(plane => !PlaneUtils.IsPointInFrontOfPlaneByNormal(p, plane, false, PlaneUtils.TRESHOLD)));
				}
			}
			catch
			{

			}
			return null;
		}


		/// <summary>
		/// True only when p is not in front of any non-null plane; a null p or an exception gives
		/// false. With no planes set, All over the empty list is true, so every non-null point
		/// counts as inside.
		/// </summary>
		public bool IsPointInside(XYZ p, bool checkOnPlane = true, double treshold = PlaneUtils.TRESHOLD)
        {
			try
            {
				if (p != null)
				{
					return AllPlanes.All(plane => !PlaneUtils.IsPointInFrontOfPlaneByNormal(p, plane, checkOnPlane, treshold));
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Searches Top, Bottom, Front and Back for the plane whose normal is a quarter turn from
		/// the cut plane's normal, measured with XYZ.AngleOnPlaneTo about Right's normal
		/// (counterclockwise, in [0, 2π)). Example: with Right's normal (1,0,0) and a cut normal
		/// (0,0,1), the quarter turn is (0,-1,0), so the plane facing that way is returned, while
		/// the one facing (0,1,0), at 3π/2, is not. Returns null without Right or when nothing
		/// matches.
		/// </summary>
		public Plane FindPlaneWith90DegAngleToPlaneInRegardsOfRightPlane(Plane cutPositionPlane)
		{
			if (Right != null)
			{
				if (Top != null)
				{
					if (DoubleUtilities.IsDoublesEqual(cutPositionPlane.Normal.AngleOnPlaneTo(Top.Normal, Right.Normal), Math.PI / 2))
					{
						return Top;
					}
				}

				if (Bottom != null)
				{
					if (DoubleUtilities.IsDoublesEqual(cutPositionPlane.Normal.AngleOnPlaneTo(Bottom.Normal, Right.Normal), Math.PI / 2))
					{
						return Bottom;
					}
				}

				if (Front != null)
				{
					if (DoubleUtilities.IsDoublesEqual(cutPositionPlane.Normal.AngleOnPlaneTo(Front.Normal, Right.Normal), Math.PI / 2))
					{
						return Front;
					}
				}

				if (Back != null)
				{
					if (DoubleUtilities.IsDoublesEqual(cutPositionPlane.Normal.AngleOnPlaneTo(Back.Normal, Right.Normal), Math.PI / 2))
					{
						return Back;


					}
				}
			}
			return null;
		}

		/// <summary>
		/// Maps a CutPosition to its plane; None or any unlisted value gives null.
		/// </summary>
		public Plane GetBoundingPlaneByPosition(CutPosition position)
		{	

			if (position == CutPosition.FenceOpSide)
			{
				return Bottom;
			}

			if (position == CutPosition.FenceSide)
			{
				return Top;
			}

			if (position == CutPosition.TableSide)
			{
				return Back;
			}
			
			if (position == CutPosition.TopSide)
			{
				return Front;
			}

			if (position == CutPosition.Left)
			{
				return Left;
			}

			if (position == CutPosition.Right)
			{
				return Right;
			}
			
			return null;
		}


		/// <summary>
		/// Scans Left to Back, keeping the plane with the smallest AngleUtils.GetSmallestAngle to
		/// basisX. IsLessOrEqual lets a later plane win a tie, so with equal angles the one checked
		/// last is kept. Returns null only when every plane is null.
		/// </summary>
		public Plane FindPlaneBySmallestAngleToDir(XYZ basisX)
		{
			Plane fP = null;
			var minAngle = double.MaxValue;
			if (Left != null)
			{
				minAngle = AngleUtils.GetSmallestAngle(basisX, Left.Normal);
				fP = Left;
			}

			if (Right != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngle(basisX, Right.Normal), minAngle))
			{
				minAngle = AngleUtils.GetSmallestAngle(basisX, Right.Normal);
				fP = Right;				
			}

			if (Top != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngle(basisX, Top.Normal), minAngle))
			{
				minAngle = AngleUtils.GetSmallestAngle(basisX, Top.Normal);
				fP = Top;
			}

			if (Bottom != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngle(basisX, Bottom.Normal), minAngle))
			{
				minAngle = AngleUtils.GetSmallestAngle(basisX, Bottom.Normal);
				fP = Bottom;
			}

			if (Front != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngle(basisX, Front.Normal), minAngle))
			{
				minAngle = AngleUtils.GetSmallestAngle(basisX, Front.Normal);
				fP = Front;
			}

			if (Back != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngle(basisX, Back.Normal), minAngle))
			{
				fP = Back;				
			}
			
			return fP;
		}

		/// <summary>
		/// First tries an exact normal match through FindPlaneByNormal, which ignores
		/// excludePositions. Otherwise it compares GetAngleOnPlane values, with Right's normal as
		/// the plane normal, in the order Top, Bottom, Front, Back, Left, Right, skipping excluded
		/// positions; IsLessOrEqual lets later candidates win ties. Returns null with position None
		/// when Right is null.
		/// </summary>
		public Plane FindPlaneBySmallestAngleToDirInRegardsOfRightPlane(XYZ v, out CutPosition position, List<CutPosition> excludePositions = null,  bool getMinAngle = true)
		{
			position = CutPosition.None;
			if (Right != null)
			{
				if (excludePositions == null)
				{
					excludePositions = new List<CutPosition>();
				}

				// When this matches, the ref overload has already set position, and the angle
				// search is skipped.
				Plane selectedPlane = FindPlaneByNormal(v, ref position);
				if (selectedPlane == null)
				{
					var minAngle = double.MaxValue;

					if (excludePositions.All(pos => pos != CutPosition.FenceSide) && Top != null && DoubleUtilities.IsLessOrEqual(GeometryExtensions.VectorExtentions.GetAngleOnPlane(Top.Normal, v, Right.Normal, getMinAngle, false, false), minAngle))
					{
						minAngle = GeometryExtensions.VectorExtentions.GetAngleOnPlane(Top.Normal, v, Right.Normal, getMinAngle, false, false);
						selectedPlane = Top;
						position = CutPosition.FenceSide;
					}

					if (excludePositions.All(pos => pos != CutPosition.FenceOpSide) && Bottom != null && DoubleUtilities.IsLessOrEqual(GeometryExtensions.VectorExtentions.GetAngleOnPlane(Bottom.Normal, v, Right.Normal, getMinAngle, false, false), minAngle))
					{
						minAngle = GeometryExtensions.VectorExtentions.GetAngleOnPlane(Bottom.Normal, v, Right.Normal, getMinAngle, false, false);
						selectedPlane = Bottom;
						position = CutPosition.FenceOpSide;
					}

					if (excludePositions.All(pos => pos != CutPosition.TopSide) && Front != null && DoubleUtilities.IsLessOrEqual(GeometryExtensions.VectorExtentions.GetAngleOnPlane(Front.Normal, v, Right.Normal, getMinAngle, false, false), minAngle))
					{
						minAngle = GeometryExtensions.VectorExtentions.GetAngleOnPlane(Front.Normal, v, Right.Normal, getMinAngle, false, false);
						selectedPlane = Front;
						position = CutPosition.TopSide;
					}

					if (excludePositions.All(pos => pos != CutPosition.TableSide) && Back != null && DoubleUtilities.IsLessOrEqual(GeometryExtensions.VectorExtentions.GetAngleOnPlane(Back.Normal, v, Right.Normal, getMinAngle, false, false), minAngle))
					{
						selectedPlane = Back;
						position = CutPosition.TableSide;
					}

					if (excludePositions.All(pos => pos != CutPosition.Left) && Left != null && DoubleUtilities.IsLessOrEqual(GeometryExtensions.VectorExtentions.GetAngleOnPlane(Left.Normal, v, Right.Normal, getMinAngle, false, false), minAngle))
					{
						minAngle = GeometryExtensions.VectorExtentions.GetAngleOnPlane(Left.Normal, v, Right.Normal, getMinAngle, false, false);
						selectedPlane = Left;
						position = CutPosition.Left;
					}

					if (excludePositions.All(pos => pos != CutPosition.Right) && Right != null && DoubleUtilities.IsLessOrEqual(GeometryExtensions.VectorExtentions.GetAngleOnPlane(Right.Normal, v, Right.Normal, getMinAngle, false, false), minAngle))
					{
						selectedPlane = Right;
						position = CutPosition.Right;
					}
				}

				return selectedPlane;
			}
			return null;
		}

		/// <summary>
		/// Each plane passes through the point that PointUtils.FindPoint picks from the distinct
		/// points for one frame direction. The opposite planes in each pair face opposite ways: Top
		/// along BottomToTop and Bottom against it, Right along LeftToRight and Left against it,
		/// and the Normal pair likewise. Returns null for null or empty input or on any exception.
		/// </summary>
		public static BoundingPlanes Create(List<XYZ> points, FrameVectorBase fv)
		{
			try
			{
				if (!CollectionUtils.IsNullOrEmptyIList(points))
				{
					points = PointUtils.GetDistinctPoints(points);
					var bottomPoint = PointUtils.FindPoint(points, fv.BottomToTop, null, null);
					var bottomPlane = PlaneUtils.NewPlane(fv.BottomToTop.Negate(), bottomPoint);

					var topPoint = PointUtils.FindPoint(points, fv.BottomToTop.Negate(), null, null);
					var topPlane = PlaneUtils.NewPlane(fv.BottomToTop, topPoint);

					var leftPoint = PointUtils.FindPoint(points, fv.LeftToRight, null, null);
					var leftPlane = PlaneUtils.NewPlane(fv.LeftToRight.Negate(), leftPoint);


					var rightPoint = PointUtils.FindPoint(points, fv.LeftToRight.Negate(), null, null);
					var rightPlane = PlaneUtils.NewPlane(fv.LeftToRight, rightPoint);

					var backPoint = PointUtils.FindPoint(points, fv.Normal.Negate(), null, null);
					var backPlane = PlaneUtils.NewPlane(fv.Normal, backPoint);

					var frntPoint = PointUtils.FindPoint(points, fv.Normal, null, null);
					var frntPlane = PlaneUtils.NewPlane(fv.Normal.Negate(), frntPoint);


					// The argument order must match the constructor (left, right, top, bottom,
					// front, back). Here the plane whose normal is fv.Normal fills the front slot,
					// and the one facing against it fills the back slot.
					return new BoundingPlanes(leftPlane, rightPlane, topPlane, bottomPlane, backPlane, frntPlane);
				}
			} catch { }
			return null;
		}

		/// <summary>
		/// Resolves the plane for cutPosition and delegates to the overload below. Unknown
		/// positions and exceptions leave the refs unchanged.
		/// </summary>
		public void FindLeftRightSidePlanesForCutPossition(CutPosition cutPosition, ref Plane leftPlane, ref Plane rightPlane)
		{
			try
			{
				var cutPositionPlane = GetBoundingPlaneByPosition(cutPosition);

				if (cutPositionPlane != null)
				{
					FindLeftRightSidePlanesForCutPossition(cutPositionPlane, ref leftPlane, ref rightPlane);
				}
			}
			catch { }
		}

		/// <summary>
		/// Right comes from the quarter-turn search about Right's normal, and left is the plane
		/// whose normal is exactly opposite. Continuing the example above, a cut on the (0,0,1)
		/// plane gives right = the (0,-1,0) plane and left = the (0,1,0) plane;
		/// LeftRightPlanesByLeftSidePosition swaps the two. If the flag is set and no opposite
		/// plane exists, rightPlane becomes null, the next read throws, and leftPlane keeps its old
		/// value.
		/// </summary>
		public void FindLeftRightSidePlanesForCutPossition(Plane cutPositionPlane, ref Plane leftPlane, ref Plane rightPlane)
		{
			try
			{
				rightPlane = FindPlaneWith90DegAngleToPlaneInRegardsOfRightPlane(cutPositionPlane);
				if (rightPlane != null)
				{
					if (LeftRightPlanesByLeftSidePosition)
					{
						rightPlane = FindPlaneByNormal(rightPlane.Normal.Negate(), false);
					}
					leftPlane = FindPlaneByNormal(rightPlane.Normal.Negate(), false);
				}
			}
			catch { }
		}

		/// <summary>
		/// Gathers points from the curves with CurveUtils.GetPointsOfCurves and builds the planes
		/// from pv.FrameVectorsBase.
		/// </summary>
		public static BoundingPlanes Create(List<Curve> curves, PositionVectors pv)
		{
			return Create(CurveUtils.GetPointsOfCurves(curves, true, true, false, false), pv.FrameVectorsBase);
		}

		/// <summary>
		/// Uses the same exact-normal test as FindPlaneByNormal, but every check runs, so the last
		/// match in the order Left, Right, Top, Bottom, Front, Back wins. Returns None when normal
		/// is null or nothing matches.
		/// </summary>
		public CutPosition FindPositionByNormal(XYZ normal)
        {
			CutPosition position = CutPosition.None;
			if (normal != null)
			{
				if (Left != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Left.Normal, normal, 0.0001))
				{
					position = CutPosition.Left;
				}

				if (Right != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Right.Normal, normal, 0.0001))
				{
					position = CutPosition.Right;
				}

				if (Top != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Top.Normal, normal, 0.0001))
				{
					position = CutPosition.FenceSide;
				}

				if (Bottom != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Bottom.Normal, normal, 0.0001))
				{
					position = CutPosition.FenceOpSide;
				}

				if (Front != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Front.Normal, normal, 0.0001))
				{
					position = CutPosition.TopSide;
				}

				if (Back != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Back.Normal, normal, 0.0001))
				{
					position = CutPosition.TableSide;
				}
			}
			return position;
		}

		/// <summary>
		/// Measures the distance from p to its projection on each plane, which is the perpendicular
		/// distance. Ties go to the later plane in AllPlanes order, and the result is null only
		/// when no plane is set.
		/// </summary>
		public Plane FindNearestPlaneToPoint(XYZ p)
		{
			Plane selectedPlane = null;
			var nearestDistance = double.MaxValue;

			foreach (var plane in AllPlanes)
			{
				var dProjection = p.DistanceTo(ProjectionUtils.PointProjectionOnPlane(plane, p));

				if (DoubleUtilities.IsLessOrEqual(dProjection, nearestDistance))
				{
					nearestDistance = dProjection;
					selectedPlane = plane;
				}
			}

			return selectedPlane;
		}

		/// <summary>
		/// Same search, restricted to Top, Bottom, Front and Back.
		/// </summary>
		public Plane FindNearestSidePlaneToPoint(XYZ p)
		{
			Plane selectedPlane = null;
			var nearestDistance = double.MaxValue;

			foreach (var plane in SidePlanes)
			{
				var dProjection = p.DistanceTo(ProjectionUtils.PointProjectionOnPlane(plane, p));

				if (DoubleUtilities.IsLessOrEqual(dProjection, nearestDistance))
				{
					nearestDistance = dProjection;
					selectedPlane = plane;
				}
			}

			return selectedPlane;
		}

		/// <summary>
		/// Like FindPlaneBySmallestAngleToDir, but over the four side planes only; ties again go to
		/// the later plane.
		/// </summary>
		public Plane FindSidePlaneBySmallestAngleToDir(XYZ basisX)
		{
			Plane fP = null;
			var minAngle = double.MaxValue;
			if (Top != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngle(basisX, Top.Normal), minAngle))
			{
				minAngle = AngleUtils.GetSmallestAngle(basisX, Top.Normal);
				fP = Top;
			}

			if (Bottom != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngle(basisX, Bottom.Normal), minAngle))
			{
				minAngle = AngleUtils.GetSmallestAngle(basisX, Bottom.Normal);
				fP = Bottom;
			}

			if (Front != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngle(basisX, Front.Normal), minAngle))
			{
				minAngle = AngleUtils.GetSmallestAngle(basisX, Front.Normal);
				fP = Front;
			}

			if (Back != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngle(basisX, Back.Normal), minAngle))
			{
				fP = Back;
			}

			return fP;
		}
		/// <summary>
		/// Works in three stages. First it looks for an exact match of basisX among the four side
		/// planes. Next it passes basisX through VectorUtils.GetVectorOnPlane for the plane through
		/// the origin with the given normal, normalizes it and matches again. Last, it takes the
		/// smallest GetSmallestAngleOnPlane about normal, with ties going to the later plane.
		/// </summary>
		public Plane FindSidePlaneBySmallestAngleToDir(XYZ basisX, XYZ normal)
		{
			Plane fP = FindPlaneByNormal(basisX, true);
			if(fP == null)
            {
				Plane clampPlane = PlaneUtils.NewPlane(normal, XYZ.Zero);
				// The null-conditional skips Normalize when no vector comes back, and the second
				// exact match is then not tried.
				var clampVAtPlane = VectorUtils.GetVectorOnPlane(basisX, clampPlane)?.Normalize();
				if (clampVAtPlane != null)
				{
					fP = FindPlaneByNormal(clampVAtPlane, true);
				}

				if(fP == null)
                {
					var minAngle = double.MaxValue;
					if (Top != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngleOnPlane(basisX, Top.Normal, normal), minAngle))
					{
						minAngle = AngleUtils.GetSmallestAngleOnPlane(basisX, Top.Normal, normal);
						fP = Top;
					}

					if (Bottom != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngleOnPlane(basisX, Bottom.Normal, normal), minAngle))
					{
						minAngle = AngleUtils.GetSmallestAngleOnPlane(basisX, Bottom.Normal, normal);
						fP = Bottom;
					}

					if (Front != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngleOnPlane(basisX, Front.Normal, normal), minAngle))
					{
						minAngle = AngleUtils.GetSmallestAngleOnPlane(basisX, Front.Normal, normal);
						fP = Front;
					}

					if (Back != null && DoubleUtilities.IsLessOrEqual(AngleUtils.GetSmallestAngleOnPlane(basisX, Back.Normal, normal), minAngle))
					{
						fP = Back;
					}
				}

			}

			return fP;
		}

		/// <summary>
		/// Stores the current Left and Right objects. Later reassignments of Left or Right, for
		/// example by ApplyTransform or OffsetPlane, are not followed, unlike the unset default.
		/// </summary>
		public static void SetStartPlaneAsLeft(BoundingPlanes bp)
        {
			bp.StartPlaneForDistance = bp.Left;
			bp.EndPlaneForDistance = bp.Right;
		}

		/// <summary>
		/// Reverse direction: the start plane is Right and the end plane is Left.
		/// </summary>
		public static void SetStartPlaneAsRight(BoundingPlanes bp)
		{
			bp.StartPlaneForDistance = bp.Right;
			bp.EndPlaneForDistance = bp.Left;
		}

		/// <summary>
		/// If the angle from cutPositionPlane to Left, measured on anlgeOnPlane, is a right angle,
		/// Left is the front side and Right the end side; otherwise the roles are swapped. An
		/// exception leaves both refs unchanged.
		/// </summary>
		public void FindEndSidePlanesForCutPossition(Plane cutPositionPlane, Plane anlgeOnPlane, ref Plane fronSidePlane, ref Plane endSidePlane)
		{
			try
			{
				var angle1 = GeometryExtensions.PlaneExtensions.GetAngleOnPlane(cutPositionPlane, Left, anlgeOnPlane, false);

				if (DoubleExtensionMethods.IsDoubleEqual(angle1, Math.PI / 2))
				{
					fronSidePlane = Left;
					endSidePlane = Right;
				}
				else
				{
					fronSidePlane = Right;
					endSidePlane = Left;
				}
			}
			catch { }
		}

		/// <summary>
		/// Moves each plane whose normal equals normal by offset along that normal, so a positive
		/// offset moves it the way it faces. Example: a plane facing (0,0,1) through z = 2 with
		/// offset 0.5 ends up through z = 2.5. Cached lines are not recomputed.
		/// </summary>
		public void OffsetPlane(XYZ normal, double offset)
        {
			if(Left != null && GeometryExtensions.VectorExtentions.AreEqual(Left.Normal, normal))
            {
				Left = PlaneUtils.NewPlane(Left.Normal, Left.Origin + Left.Normal * offset);
            }

			if (Right != null && GeometryExtensions.VectorExtentions.AreEqual(Right.Normal, normal))
			{
				Right = PlaneUtils.NewPlane(Right.Normal, Right.Origin + Right.Normal * offset);
			}

			if (Top != null && GeometryExtensions.VectorExtentions.AreEqual(Top.Normal, normal))
			{
				Top = PlaneUtils.NewPlane(Top.Normal, Top.Origin + Top.Normal * offset);
			}

			if (Bottom != null && GeometryExtensions.VectorExtentions.AreEqual(Bottom.Normal, normal))
			{
				Bottom = PlaneUtils.NewPlane(Bottom.Normal, Bottom.Origin + Bottom.Normal * offset);
			}

			if (Front != null && GeometryExtensions.VectorExtentions.AreEqual(Front.Normal, normal))
			{
				Front = PlaneUtils.NewPlane(Front.Normal, Front.Origin + Front.Normal * offset);
			}

			if (Back != null && GeometryExtensions.VectorExtentions.AreEqual(Back.Normal, normal))
			{
				Back = PlaneUtils.NewPlane(Back.Normal, Back.Origin + Back.Normal * offset);
			}
		}

		/// <summary>
		/// Finds the quarter-turn plane for pOnRight and returns the plane facing exactly opposite
		/// it, the same plane that FindLeftRightSidePlanesForCutPossition returns as left when the
		/// flag is off. Returns null if either lookup fails.
		/// </summary>
		public Plane FindSideCutPositionByPlaneOnRight(Plane pOnRight)
		{
			try
			{
				Plane createPlane = FindPlaneWith90DegAngleToPlaneInRegardsOfRightPlane(pOnRight);
				if(createPlane != null)
                {
					return FindPlaneByNormal(createPlane.Normal.Negate(), false);
                }
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Keeps the planes whose normals are parallel to the given plane's in either direction
		/// within 0.0001, takes the one whose origin PointExtensions.DistanceTo ranks lowest, and
		/// reports its BoundingPlanePosition. With no parallel plane, it returns null and leaves
		/// bpSide as passed.
		/// </summary>
		public Plane FindNearestParallelPlaneToPlane(Plane plane, ref BoundingPlanePosition bpSide)
		{
			Plane oPlane = null;
			try
			{
				var parallelPlanes = AllPlanes.FindAll(x => GeometryExtensions.VectorExtentions.AreEqualInAnyDirection(x.Normal, plane.Normal, 0.0001));

				if(!CollectionUtils.IsNullOrEmptyIList(parallelPlanes))
                {
					oPlane = parallelPlanes.OrderBy(x => GeometryExtensions.PointExtensions.DistanceTo(x.Origin, plane, false, 1, -1)).FirstOrDefault();
					bpSide = FindBoundingPlanePosition(oPlane.Normal);
				}
			}
			catch { }
			return oPlane;
		}

		/// <summary>
		/// Same last-match scan as FindPositionByNormal, but it returns BoundingPlanePosition
		/// values, which map one to one onto the six plane properties.
		/// </summary>
		public BoundingPlanePosition FindBoundingPlanePosition(XYZ normal)
		{
			BoundingPlanePosition position = BoundingPlanePosition.None;
			if (normal != null)
			{
				if (Left != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Left.Normal, normal, 0.0001))
				{
					position = BoundingPlanePosition.Left;
				}

				if (Right != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Right.Normal, normal, 0.0001))
				{
					position = BoundingPlanePosition.Right;
				}

				if (Top != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Top.Normal, normal, 0.0001))
				{
					position = BoundingPlanePosition.Top;
				}

				if (Bottom != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Bottom.Normal, normal, 0.0001))
				{
					position = BoundingPlanePosition.Bottom;
				}

				if (Front != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Front.Normal, normal, 0.0001))
				{
					position = BoundingPlanePosition.Front;
				}

				if (Back != null && PointUtils.IsTwoPointsEqualByDoubleComparison(Back.Normal, normal, 0.0001))
				{
					position = BoundingPlanePosition.Back;
				}
			}
			return position;
		}

		/// <summary>
		/// Inverse of FindBoundingPlanePosition; None or any unlisted value gives null.
		/// </summary>
		public Plane FindPlaneByBoundingPosition(BoundingPlanePosition boundingPosition)
        {

			Plane p = null;
            switch (boundingPosition)
            {
				case BoundingPlanePosition.Left:
					p = Left; 
					break;
				case BoundingPlanePosition.Right:
					p = Right;
					break;
				case BoundingPlanePosition.Top:
					p = Top;
					break;
				case BoundingPlanePosition.Bottom:
					p = Bottom;
					break;
				case BoundingPlanePosition.Front:
					p = Front;
					break;
				case BoundingPlanePosition.Back:
					p = Back;
					break;
				default:
					break;
			}

			return p;
		}

		/// <summary>
		/// End points of the four edges, in the order Back/Top, Front/Top, Back/Bottom,
		/// Front/Bottom; reading the properties triggers the lazy calculation. An exception stops
		/// the additions, and the points gathered so far are returned.
		/// </summary>
		public List<XYZ> EndPoints()
        {
			var points = new List<XYZ>();

			try
			{
                points.AddRange(GeometryExtensions.CurveExtensions.EndPoints(TableFenceL));
                points.AddRange(GeometryExtensions.CurveExtensions.EndPoints(BoardTopFenceL));
                points.AddRange(GeometryExtensions.CurveExtensions.EndPoints(TableFenceOpositeL));
                points.AddRange(GeometryExtensions.CurveExtensions.EndPoints(BoardTopOpositeFenceL));
            }
			catch (Exception)
			{
			}
			return points;
        }
	}
}
