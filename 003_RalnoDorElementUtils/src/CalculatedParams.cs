/*
 * Answers requests for values a Revit element does not store itself, such as its level, the room,
 * space or zone it sits in, and the coordinates of its middle point. GetCalculatedParameter picks
 * a value by name, and room and space lookups share one fallback chain. That chain tries the
 * family's spatial calculation point first, then the from/to calculation points, then the
 * bounding-box midpoint. Other helpers return an element's host or assembly, or the room on a
 * chosen side of a family instance with from/to points, optionally with that point raised to the
 * element's bounding-box mid height.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using System;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using AngleType = Autodesk.Revit.DB.ForgeTypeId;
using RalnoDor.Geometry;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// parameters that do not exist in actual model but can be asked for like room name space level etc.
    /// </summary>
    public static class CalculatedParams
    {
        /// <summary>
        /// Room, space and zone cases return the Parameter object rather than its value, and
        /// coordinate cases return a nullable double. An unknown name returns null unless
        /// defaultToNative asks for the element's own instance-or-type parameter of that name.
        /// </summary>
        public static object GetCalculatedParameter(this Element e, string Name, bool defaultToNative = false)
        {
            try
            {
                // This is computed before the switch for every name, so an exception here sends
                // even the Level or Room cases to the catch and null.
                XYZ midPoint = e.GelLocationMiddlePoint();
                switch (Name)
                {
                    case "Level":
                        return e.GetLevel(false);
                    case "Department":
                        return GetRoom(e).GetParameter(BuiltInParameter.ROOM_DEPARTMENT);
                    case "Room Type":
                        return GetRoom(e).GetParameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                    case "Room Name":
                        // A Room reports its own Name instead of looking up the room at its
                        // position.
                        if (e is Room)
                        {
                            return e.GetParameter("Name");
                        }
                        return GetRoom(e).GetParameter("Name");
                    case "Room Number":
                        if (e is Room)
                        {
                            return e.GetParameter("Number");
                        }
                        return GetRoom(e).GetParameter("Number");
                    case "Space Name":
                        if (e is Space)
                        {
                            return e.GetParameter("Name");
                        }
                        return GetSpace(e)?.GetParameter("Name");
                    case "Space Number":
                        if (e is Space)
                        {
                            return e.GetParameter("Number");
                        }
                        return GetSpace(e)?.GetParameter("Number");
                    case "Zone Name":
                        // Zone goes through the space, so a missing space or a space without a
                        // zone both give null.
                        var space = GetSpace(e);
                        var zoneName = space?.Zone?.GetParameter("Name");
                        return zoneName;
                    case "Coordinate_X":
                        return midPoint?.X;
                    case "Coordinate_Y":
                        return midPoint?.Y;
                    case "Coordinate_Z":
                        return midPoint?.Z;
                    default:
                        if (defaultToNative)
                        {
                            return e.GetParameter_InstanceOrType(Name);
                        }
                        return null;
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the lookups, gives null, so callers cannot
                // tell a failure from a missing value.
                return null;
            }
        }

        public static Element GetHost(this Element element)
        {
            // Elements without HOST_ID_PARAM have no host and return null here.
            var parameter = element.GetParameter(BuiltInParameter.HOST_ID_PARAM);
            if (parameter is null) return null;
            return element.Document.GetElement(parameter.AsElementId());
        }

        public static Element GetAssembly(this Element element)
        {
            // Elements outside any assembly have an invalid AssemblyInstanceId, and looking it up
            // yields null.
            return element.Document.GetElement(element.AssemblyInstanceId);
        }

        /// <summary>
        /// Each step runs only when the previous one found no room. For example, if a door's
        /// calculation point lies in no room and its to side is outside, the from room is used;
        /// otherwise the bounding-box midpoint is tried.
        /// </summary>
        public static Room GetRoom(this Element e)
        {
            var point = GetSpacialPoint(e);
            Room result = null;
            if (point is not null)
            {
                result = e.Document.GetRoomAtPoint(point);
            }
            if (result == null)
            {
                result = GetWindowDoorRoom(e);
            }
            if (result == null)
            {
                point = e.GetBoundingBoxMidPoint();
                if (point is not null)
                {
                    result = e.Document.GetRoomAtPoint(point);
                }
            }
            return result;
        }

        /// <summary>
        /// points[0] is the from point and points[1] the to point. The from room is returned only
        /// when the to side has no room, so a door with rooms on both sides yields null here.
        /// </summary>
        public static Room GetWindowDoorRoom(this Element e)
        {
            if (e is FamilyInstance)
            {
                var fi = e as FamilyInstance;
                if (fi.HasSpatialElementFromToCalculationPoints)
                {
                    var points = fi.GetSpatialElementFromToCalculationPoints();
                    var to = points[1];
                    var from = points[0];
                    var isToOutside = e.Document.GetRoomAtPoint(to) == null;
                    if (isToOutside)
                    {
                        return e.Document.GetRoomAtPoint(from);
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// This matches GetWindowDoorRoom but works on spaces, and a null phase selects the
        /// overloads without a phase.
        /// </summary>
        public static Space GetWindowDoorSpace(this Element e, Autodesk.Revit.DB.Phase phase = null)
        {
            if (e is FamilyInstance)
            {
                var fi = e as FamilyInstance;
                if (fi.HasSpatialElementFromToCalculationPoints)
                {
                    var points = fi.GetSpatialElementFromToCalculationPoints();
                    var to = points[1];
                    var from = points[0];
                    var isToOutside = (phase is null ? e.Document.GetSpaceAtPoint(to) : e.Document.GetSpaceAtPoint(to, phase)) == null;
                    if (isToOutside)
                    {
                        return phase is not null ? e.Document.GetSpaceAtPoint(from, phase) : e.Document.GetSpaceAtPoint(from);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for anything that is not a FamilyInstance or that has no spatial
        /// calculation point.
        /// </summary>
        public static XYZ GetSpacialPoint(this Element e)
        {


            if (e is FamilyInstance)
            {
                var fi = e as FamilyInstance;
                if (fi.HasSpatialElementCalculationPoint)
                {
                    var point = fi.GetSpatialElementCalculationPoint();
                    return point;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetRoom, once a calculation point exists its lookup result is returned even when
        /// null, and the from/to and midpoint fallbacks run only for elements without such a point.
        /// </summary>
        public static Space GetSpace(this Element e, Autodesk.Revit.DB.Phase phase = null)
        {

            var point = GetSpacialPoint(e);
            if (point is not null)
            {
                if (phase is not null)
                {
                    return e.Document.GetSpaceAtPoint(point, phase);
                }
                return e.Document.GetSpaceAtPoint(point);
            }

            var space = GetWindowDoorSpace(e, phase);
            if (space == null)
            {
                point = e.GetBoundingBoxMidPoint();
                if (point is not null)
                {
                    space = phase is null ? e.Document.GetSpaceAtPoint(point) : e.Document.GetSpaceAtPoint(point, phase);
                }
            }
            return space;
        }

        /// <summary>
        /// Returns the room at the to point with no condition on the other side, or null when the
        /// element has no from/to points.
        /// </summary>
        public static Room GetWindowDoorRoomTo(this Element e)
        {
            if (e is FamilyInstance)
            {
                var fi = e as FamilyInstance;
                if (fi.HasSpatialElementFromToCalculationPoints)
                {
                    var points = fi.GetSpatialElementFromToCalculationPoints();
                    var to = points[1];
                    var room = e.Document.GetRoomAtPoint(to);
                    return room;
                }
            }
            return null;
        }
        public static Room GetWindowDoorRoomFrom(this Element e)
        {
            if (e is FamilyInstance)
            {
                var fi = e as FamilyInstance;
                if (fi.HasSpatialElementFromToCalculationPoints)
                {
                    var points = fi.GetSpatialElementFromToCalculationPoints();
                    var from = points[0];
                    var room = e.Document.GetRoomAtPoint(from);
                    return room;
                }
            }
            return null;
        }
        /// <summary>
        /// Only Z changes. A to point of (3, 4, 0.1) with a bounding-box mid Z of 3.5 is looked up
        /// as (3, 4, 3.5), so the point lies at mid height of the opening rather than near its
        /// sill.
        /// </summary>
        public static Room GetWindowDoorRoomToByElevatingSpatialPointToMiddle(this Element e)
        {
            if (e is FamilyInstance)
            {
                var fi = e as FamilyInstance;
                if (fi.HasSpatialElementFromToCalculationPoints)
                {
                    var points = fi.GetSpatialElementFromToCalculationPoints();
                    var to = points[1];
                    var mid = e.GetBoundingBoxMidPoint();
                    to = new XYZ(to.X, to.Y, mid.Z);
                    var room = e.Document.GetRoomAtPoint(to);
                    return room;
                }
            }
            return null;
        }
        /// <summary>
        /// This is the from-side twin of the method above, raising points[0] to the bounding-box
        /// mid Z before the room lookup.
        /// </summary>
        public static Room GetWindowDoorRoomFromByElevatingSpatialPointToMiddle(this Element e)
        {
            if (e is FamilyInstance)
            {
                var fi = e as FamilyInstance;
                if (fi.HasSpatialElementFromToCalculationPoints)
                {
                    var points = fi.GetSpatialElementFromToCalculationPoints();
                    var from = points[0];
                    var mid = e.GetBoundingBoxMidPoint();
                    from = new XYZ(from.X, from.Y, mid.Z);
                    var room = e.Document.GetRoomAtPoint(from);
                    return room;
                }
            }
            return null;
        }
    }
}
