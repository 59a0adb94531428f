/*
 * Turns a dovetail rectangle mortise family instance that cuts a parsed beam into machining cuts
 * for that beam: one square tenon plus two seat cuts that shape its coned sides. Calculate reads
 * the instance's connector point, directions and CNC parameters. It then finds the beam end plane
 * facing the length direction and that end's left and right side planes. From these it builds two
 * slanted side lines, whose intersections with the end planes size the seat cuts. GetDirection and
 * OpositeSideLocationPoint are static helpers it calls for the depth direction and for the point
 * on the detail's far face.
 */
using RalnoDor.ElementUtils;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.DovtailCuts._excluded
{
	public class DovtailRectangleTenonByDetailCutParserv1 : ICutParser
	{

		/// <summary>
		/// Returns the tenon, then the right-side seat cut, then the left-side seat cut. The list
		/// is empty when the element is not a dovetail rectangle mortise, when a point or plane
		/// lookup fails, or when any step throws.
		/// </summary>
		public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
		{
			List<ICut> result = new List<ICut>();
			try
			{
				if(cut !=null && cut.CuttingElement !=null && DovtailRectangleMortiseByDetailCutParser.IsDovtailRectangleMortiseElement(cut.CuttingElement as FamilyInstance))
				{
					FamilyInstance elem = cut.CuttingElement as FamilyInstance;
					if(beamM != null&& elem !=null)
					{
						XYZ location = CutsByDetailsHelperUtils.GetLocationPointByConnector(elem);
						if(location!=null)
						{
							XYZ dDirection = CutsByDetailsHelperUtils.GetDetailLenghtDirection(elem);
							XYZ dMDirection = CutsByDetailsHelperUtils.GetDetailWidthDirection(elem);

							// The chosen side plane's normal is the axis of the cone rotations
							// below; any position other than Left picks the right plane.
							Plane posPlane = cut.Position == CutPosition.Left ? beamM.BP.Left : beamM.BP.Right;
	
							XYZ opLocation = OpositeSideLocationPoint(elem);

							CutPosition cPosition = CutPosition.None;
							// The beam end the detail's length direction points at; cPosition
							// names that end, and None stops parsing.
							Plane endBeamPlane = beamM.BP.FindPlaneByNormal(dDirection, out cPosition);
							if(cPosition!=CutPosition.None&& endBeamPlane!=null)
							{
								Plane pLeft = null;
								Plane pRight = null;
								beamM.BP.FindLeftRightSidePlanesForCutPossition(endBeamPlane, out pLeft, out pRight);
								if (pLeft !=null&& pRight!=null)
								{
									double dConeOffset = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(ParameterUtilsAc.GetParameter_InstanceOrType(elem, "CNC Offset"));
									double dOffsetTop = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(ParameterUtilsAc.GetParameter_InstanceOrType(elem, "Offset_Top"));
									double dWidth = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(ParameterUtilsAc.GetParameter_InstanceOrType(elem, "Width Max"));
									// The tenon width leaves out the top offset. lenght is the
									// span between the two side lines' start points; for example,
									// Width Max 0.5 and CNC Offset 0.05 give 0.4.
									double nWidth = dWidth - dOffsetTop;
									double lenght = dWidth - (dConeOffset * 2);
									double depth = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(ParameterUtilsAc.GetParameter_InstanceOrType(elem, "CNC Depth"));
									double realLenght = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(ParameterUtilsAc.GetParameter_InstanceOrType(elem, "CNC Length"));

									// Projects the connector point onto the end plane along the
									// length direction, then steps back half of CNC Length. With
									// the end plane at x = 0, direction +X and CNC Length 0.4,
									// location becomes x = -0.2, the tenon middle.
									location = IntersectionUtils.CurvePlaneIntersection(LineUtils.NewLineUnbound(location, dDirection), endBeamPlane, true) + (dDirection.Negate()*(realLenght/2));

									double dCone = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(ParameterUtilsAc.GetParameter_InstanceOrType(elem, "CNC Cone"));


									// Half a length further back (x = -0.4 in that example): the
									// inner end of the tenon, where both side lines start.
									XYZ realMortiseLocationEnd = location + (dDirection.Negate() * (realLenght/2));

									// Turns the length direction by +dCone and by 2π − dCone, the
									// same angle the other way, so the two side lines splay
									// symmetrically.
									Transform transformDnegate = Transform.CreateRotation(posPlane.Normal, dCone);
									Transform transformDnegate2 = Transform.CreateRotation(posPlane.Normal, (2 * Math.PI) - dCone);
									XYZ endPointAfterTransform1 = realMortiseLocationEnd + (pLeft.Normal * (lenght/2));
									XYZ endPointAfterTransform2 = realMortiseLocationEnd + (pRight.Normal * (lenght/2));

									XYZ transformedDnegate = transformDnegate.OfVector(dDirection);
									XYZ transformedDnegate2 = transformDnegate2.OfVector(dDirection);

									// The opposite end plane; the side lines' hits on it set the
									// seat cut depths.
									Plane oball = beamM.BP.FindPlaneByNormal(endBeamPlane.Normal.Negate());

									Line lineD1 = LineUtils.NewLineUnbound(endPointAfterTransform1, transformedDnegate);
									XYZ ipointD1 = IntersectionUtils.CurvePlaneIntersection(lineD1, oball, true);
									XYZ ipoint1D1 = IntersectionUtils.CurvePlaneIntersection(lineD1, endBeamPlane, true);
									// The line is bound to the end plane so its midpoint falls
									// halfway along the tenon side.
									lineD1 = LineUtils.NewLineBound(endPointAfterTransform1, ipoint1D1);

									Line lineD2 = LineUtils.NewLineUnbound(endPointAfterTransform2, transformedDnegate2);
									XYZ ipointD2 = IntersectionUtils.CurvePlaneIntersection(lineD2, oball, true);
									XYZ ipoint1D2 = IntersectionUtils.CurvePlaneIntersection(lineD2, endBeamPlane, true);
									lineD2 = LineUtils.NewLineBound(endPointAfterTransform2, ipoint1D2);

									Tenon tenon = new Tenon();
									tenon.Position = cPosition;
									tenon.Angle = Math.PI / 2;
									tenon.Bevel = 0;
									tenon.Depth = depth;
									// Measured from the far-face point of the detail, not from the
									// connector point.
									tenon.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(opLocation, beamM.BP.StartPlaneForDistance);
									tenon.Length = realLenght;
									tenon.Width = nWidth;
									// Perpendicular distance from the tenon middle to the right
									// side plane.
									tenon.CrossMeas = location.DistanceTo(ProjectionUtils.PointProjectionOnPlane(pRight, location));
									tenon.Shape = TenonShape.Square;
									tenon.Orientation = cut.Position == CutPosition.Left ? VectorDirection._A:VectorDirection._B;
									 result.Add(tenon);

									XYZ cDirection = GetDirection(elem);

									// Seat cut locations are the side line midpoints shifted half
									// the CNC depth along the detail's depth direction.
									XYZ location1 = CurveUtils.GetMiddlePointOfCurve(lineD1) + (cDirection * (depth / 2)) ;
									XYZ location2 = CurveUtils.GetMiddlePointOfCurve(lineD2) + (cDirection * (depth / 2)) ;

									SeatCut seatCut1 = new SeatCut();
									seatCut1.Type = CutType.SeatCut;
									seatCut1.Position = beamM.BP.FindPositionByNormal(pRight.Normal);
									seatCut1.Angle = Math.PI / 2;
									// The right side uses lineD2, rotated by −dCone, so it gets
									// the negative bevel; the left side gets +dCone.
									seatCut1.Bevel = -dCone;
									seatCut1.CutDepth = ipointD2.DistanceTo(ProjectionUtils.PointProjectionOnPlane(pRight, ipointD2));
									seatCut1.CutLenght = depth;
									seatCut1.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(location2, beamM.BP.StartPlaneForDistance);
									result.Add(seatCut1);
									SeatCut seatCut2 = new SeatCut();
									seatCut2.Type = CutType.SeatCut;
									seatCut2.Position = beamM.BP.FindPositionByNormal(pLeft.Normal);
									seatCut2.Angle = Math.PI / 2;
									seatCut2.Bevel = dCone;
									seatCut2.CutDepth = ipointD1.DistanceTo(ProjectionUtils.PointProjectionOnPlane(pLeft, ipointD1));
									seatCut2.CutLenght = depth;
									seatCut2.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(location1, beamM.BP.StartPlaneForDistance);
									result.Add(seatCut2);
								}
							}
						}
					}
				}
			}
			catch 
			{
				// Discards everything, including a tenon already added, so the result holds either
				// all three cuts or none.
				result = new List<ICut>();
			}
			return result;
		}

		public static XYZ GetDirection(FamilyInstance element)
		{
			try
			{
				XYZ element_L = CutsByDetailsHelperUtils.GetDetailLenghtDirection(element);
				XYZ element_M = CutsByDetailsHelperUtils.GetDetailWidthDirection(element);

				// The cross product of the length and width directions, normalised; a null product
				// yields null instead of throwing.
				return VectorUtils.GetCrossProduct(element_L, element_M)?.Normalize();
			}
			catch
			{

			}
			return null;
		}

		public static XYZ OpositeSideLocationPoint(FamilyInstance element)
		{
			try
			{
				XYZ Location = CutsByDetailsHelperUtils.GetLocationPointByConnector(element);

				if (Location != null)
				{
					// A zero CNC Depth returns null rather than the connector point itself.
					double height = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(ParameterUtilsAc.GetParameter_InstanceOrType(element, "CNC Depth"));

					if (!DoubleUtilities.IsDoublesEqual(height, 0))
					{
						return Location + CutsByDetailsHelperUtils.GetDetailNormal(element) * height;
					}
				}
			}
			catch
			{

			}
			// Null when the connector point is missing, the depth is zero or a lookup throws.
			return null;

		}
	}
}
