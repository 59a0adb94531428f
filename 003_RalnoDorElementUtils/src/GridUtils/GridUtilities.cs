/*
 * Builds planes and directions from grid curves, and orders or filters GridPlane objects against a
 * line, a point or an element's extent. The plane and direction helpers read each grid's curve
 * through LocationUtils and VectorUtils. The sorting and filtering methods work on GridPlane
 * values through their GridsPlane and GridCurve members. Each method wraps its work in a
 * catch-all, so a failure returns null or a list holding whatever was built before the throw.
 */
using RalnoDor.ElementUtils.GeometryUtils;
using RalnoDor.Geometry;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace RalnoDor.ElementUtils.GridUtils
{
    public static class GridUtilities
    {
        /// <summary>
        /// Passes the grid direction, the Z axis and the curve's first endpoint to
        /// PlaneUtils.NewPlane. Returns null when no direction is found or any step throws.
        /// </summary>
        public static Plane GetGridPlane(Grid grid)
        {
            Plane planeResult = null;
            try
            {
                //grid level always go with z direction
                XYZ normal = XYZ.BasisZ;
                XYZ randomVector = GetGridCurveDirection(grid);
                if (randomVector is not null)
                {
                    planeResult = PlaneUtils.NewPlane(randomVector, normal, CurveUtils.GetEndPoint(LocationUtils.GetGridCurve(grid), 0));
                }
            }
            catch { }
            return planeResult;
        }
        /// <summary>
        /// Same construction, but starting from a curve rather than a Grid.
        /// </summary>
        public static Plane GetGridPlane(Curve gridCurve)
        {
            Plane planeResult = null;
            try
            {
                //grid level always go with z direction
                XYZ normal = XYZ.BasisZ;
                XYZ randomVector = VectorUtils.GetVectorOfCurve(gridCurve);
                if (randomVector is not null)
                {
                    planeResult = PlaneUtils.NewPlane(randomVector, normal, CurveUtils.GetEndPoint(gridCurve, 0));
                }
            }
            catch { }
            return planeResult;
        }

        /// <summary>
        /// Any exception returns null instead of a direction.
        /// </summary>
        public static XYZ GetGridCurveDirection(Grid grid)
        {
            XYZ planeResult = null;
            try
            {
                var gridCurve = LocationUtils.GetGridCurve(grid);
                return VectorUtils.GetVectorOfCurve(gridCurve);
            }
            catch { }
            return planeResult;
        }
        /// <summary>
        /// Orders grids by where their planes meet sortLine, nearest first, measured from the point
        /// at raw parameter 0. Grids whose plane the line does not meet are dropped. Example: hits
        /// 7 and 3 units from that point give the order 3 then 7.
        /// </summary>
        public static List<GridPlane> SortGridsByVector(List<GridPlane> gridPlanes, Line sortLine)
        {
            List<GridPlane> sortedGrids = new List<GridPlane>();
            try
            {
                XYZ commonPoint = sortLine.Evaluate(0, false);
                sortedGrids = gridPlanes.Select(gridPlane => new { gridPlane, intersection = IntersectionUtils.CurvePlaneIntersection(sortLine, gridPlane.GridsPlane, true)})
                    .Where(b=>b.intersection is not null)
                    .Select(b => new { b, distance = Math.Abs(commonPoint.DistanceTo(b.intersection)) })
                    .OrderBy(b => b.distance)
                    .Select(b => b.b.gridPlane)
                    .ToList();
            }
            catch { }
            return sortedGrids;
        }
        /// <summary>
        /// The projection of commonPoint onto each plane gives the point's distance to that plane,
        /// so grids come out nearest plane first. Example: distances 4 and 1 put the second grid
        /// first. Planes that yield no projection are dropped.
        /// </summary>
        public static List<GridPlane> SortGridsByVector(List<GridPlane> gridPlanes, XYZ commonPoint)
        {
           
            List<GridPlane> sortedGrids = new List<GridPlane>();
            try
            {
                sortedGrids = gridPlanes.Select(gridPlane => new { gridPlane, intersection = ProjectionUtils.PointProjectionOnPlane(gridPlane.GridsPlane, commonPoint) })
                    .Where(b => b.intersection is not null)
                    .Select(b => new { b, distance = commonPoint.DistanceTo(b.intersection) })
                    .OrderBy(b => b.distance)
                    .Select(b => b.b.gridPlane)
                    .ToList();
            }
            catch { }
            return sortedGrids;
        }

        /// <summary>
        /// Takes the element's extreme points along X and Y, joins them left to right and bottom to
        /// top, and keeps each grid whose curve meets either line on the plane z = 0. A grid that
        /// meets both lines is added twice. A missing extreme point skips that line's test.
        /// </summary>
        public static List<GridPlane> GetIntersectingGridPlanes(Element directFrameHost, List<GridPlane> gridPlanes)
        {
            List<GridPlane> matchedPlanes = new List<GridPlane>();
            try
            {
                var ptList = ElementGeometryBoundaryUtils.GetAllPointsInGeometry(directFrameHost);
                MostDistantPointsInView mostDistantPointsInView = ElementGeometryBoundaryUtils.GetMostDistantPoints(ptList, XYZ.BasisX, XYZ.BasisY);

                // Both test lines and the grid curves are checked on this horizontal plane through
                // the origin.
                Plane floorPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);

                foreach (GridPlane gridPlane in gridPlanes)
                {
                    if (mostDistantPointsInView.Left is not null && mostDistantPointsInView.Right is not null)
                        if (IntersectionUtils.IsCurvesIntersectingInAnyWayOnPlane(LineUtils.NewLineBound(mostDistantPointsInView.Left, mostDistantPointsInView.Right), gridPlane.GridCurve, floorPlane))
                            matchedPlanes.Add(gridPlane);
                    if (mostDistantPointsInView.Top is not null && mostDistantPointsInView.Bottom is not null)
                    {
                        if (IntersectionUtils.IsCurvesIntersectingInAnyWayOnPlane(LineUtils.NewLineBound(mostDistantPointsInView.Bottom, mostDistantPointsInView.Top), gridPlane.GridCurve, floorPlane))
                        {
                            matchedPlanes.Add(gridPlane);
                        }
                    }
                }
            }
            catch { }
            return matchedPlanes;
        }
        /// <summary>
        /// Wraps each non-null Grid that CollectorUtils returns for the element's document, with no
        /// check of distance to the element. A null element yields an empty list.
        /// </summary>
        public static List<GridPlane> CollectGridPlanesNearElement(Element element)
        {
            List<GridPlane> gridPlanes = new List<GridPlane>();
            try
            {
                if (element != null)
                {
                    var grids = CollectorUtils.GetElements<Grid>(element.Document);
                    foreach (Grid grid in grids)
                    {
                        if (grid != null)
                            gridPlanes.Add(new GridPlane(grid));
                    }
                }
            }
            catch { }
            return gridPlanes;
        }


    }
}
