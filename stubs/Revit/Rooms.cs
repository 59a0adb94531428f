// Stand-in of the Revit API (rooms, spaces and areas, Autodesk.Revit.DB.Architecture and .Mechanical): a room or space holds
// the volume above its boundary on its level, up to its height.

namespace Autodesk.Revit.DB
{
    public abstract class SpatialElement : Element
    {
        private readonly CurveLoop _boundary;

        /// <summary>
        /// Host side: the element on the level, inside the closed boundary, up to the height above the level.
        /// </summary>
        protected SpatialElement(Level level, CurveLoop boundary, double height)
        {
            Level = level;
            _boundary = boundary;
            UnboundedHeight = height;
            LevelId = level.Id;
        }

        public Level Level { get; }

        public double UnboundedHeight { get; }

        /// <summary>
        /// Host side: the phase the element is in.
        /// </summary>
        public Phase Phase { get; set; }

        protected bool IsPointInside(XYZ point)
        {
            if (point.Z < Level.Elevation - 1e-9 || point.Z > Level.Elevation + UnboundedHeight + 1e-9)
                return false;
            return _boundary.Encloses(new UV(point.X, point.Y), p => new UV(p.X, p.Y));
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class Area : SpatialElement
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public Area(Level level, CurveLoop boundary) : base(level, boundary, 0)
        {
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public Room(Level level, CurveLoop boundary, double height) : base(level, boundary, height)
        {
        }

        public bool IsPointInRoom(XYZ point) => IsPointInside(point);
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Zone : Element
    {
    }

    public class Space : SpatialElement
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public Space(Level level, CurveLoop boundary, double height) : base(level, boundary, height)
        {
        }

        /// <summary>
        /// Host side.
        /// </summary>
        public Zone Zone { get; set; }

        /// <summary>
        /// The room at the space's point; null where the space has no point or no room is there.
        /// </summary>
        public Architecture.Room Room => Location is LocationPoint point ? Document?.GetRoomAtPoint(point.Point) : null;

        public bool IsPointInSpace(XYZ point) => IsPointInside(point);
    }
}
