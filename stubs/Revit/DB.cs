// Stand-in of the Revit API (Autodesk.Revit.DB): the document with its elements held in memory, their ids, categories,
// locations and geometry. Members marked "host side" stand for what the host's model holds; an add-in does not call them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The elements a command is given and may hand back to the host.
    /// </summary>
    public class ElementSet
    {
    }

    /// <summary>
    /// The categories of the current selection, given to a command's availability check.
    /// </summary>
    public class CategorySet
    {
    }

    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public ElementId(BuiltInCategory category) : this((int)category)
        {
        }

        public static ElementId InvalidElementId => new ElementId(-1);

        public int IntegerValue { get; }

        public bool Equals(ElementId other) => other is object && other.IntegerValue == IntegerValue;

        public override bool Equals(object obj) => Equals(obj as ElementId);

        public override int GetHashCode() => IntegerValue;

        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ElementId a, ElementId b) => !(a == b);

        public override string ToString() => IntegerValue.ToString();
    }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_StackedWalls = -2000012,
        OST_Lines = -2000051,
        OST_Grids = -2000220
    }

    public class Category
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public Category(BuiltInCategory category, string name)
        {
            Id = new ElementId(category);
            Name = name;
        }

        public ElementId Id { get; }

        public string Name { get; }
    }

    public class Location
    {
    }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point)
        {
            Point = point;
        }

        public XYZ Point { get; set; }
    }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve)
        {
            Curve = curve;
        }

        public Curve Curve { get; set; }
    }

    public class Element
    {
        private GeometryElement _geometry;

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

        public Document Document { get; internal set; }

        /// <summary>
        /// Host side: set where the element is made.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Host side: set where the element is made.
        /// </summary>
        public Category Category { get; set; }

        /// <summary>
        /// Host side: set where the element is made; the add-in moves an element through the location itself.
        /// </summary>
        public Location Location { get; set; }

        public GeometryElement get_Geometry(Options options) => _geometry;

        /// <summary>
        /// Host side: the element's geometry.
        /// </summary>
        public void SetGeometry(GeometryElement geometry)
        {
            _geometry = geometry;
        }

        public GeometryObject GetGeometryObjectFromReference(Reference reference) => reference.GeometryObject;
    }

    public class View : Element
    {
    }

    public class Wall : Element
    {
        /// <summary>
        /// Host side: the direction the wall's exterior faces.
        /// </summary>
        public XYZ Orientation { get; set; }

        public bool Flipped { get; set; }
    }

    public class TextNote : Element
    {
        public XYZ Coord { get; set; }
    }

    public class Grid : Element
    {
        /// <summary>
        /// Host side: set where the grid is made.
        /// </summary>
        public Curve Curve { get; set; }
    }

    public class Instance : Element
    {
        /// <summary>
        /// Host side: where the instance stands.
        /// </summary>
        public Transform Transform { get; set; } = Transform.Identity;

        public Transform GetTransform() => Transform;
    }

    public class SketchPlane : Element
    {
        private Plane _plane;

        public static SketchPlane Create(Document document, Plane plane)
        {
            return document.AddElement(new SketchPlane() { _plane = plane });
        }

        public Plane GetPlane() => _plane;
    }

    public class ModelCurve : Element
    {
        public Curve GeometryCurve => ((LocationCurve)Location).Curve;

        public SketchPlane SketchPlane { get; internal set; }
    }

    public class ModelLine : ModelCurve
    {
    }

    public class ModelArc : ModelCurve
    {
    }

    /// <summary>
    /// Where the project stands in shared (survey) coordinates.
    /// </summary>
    public class ProjectPosition
    {
        public ProjectPosition(double eastWest, double northSouth, double elevation, double angle)
        {
            EastWest = eastWest;
            NorthSouth = northSouth;
            Elevation = elevation;
            Angle = angle;
        }

        public double EastWest { get; }
        public double NorthSouth { get; }
        public double Elevation { get; }
        public double Angle { get; }
    }

    public class ProjectLocation : Element
    {
        /// <summary>
        /// Host side: the shared coordinates of the project's internal origin, and the angle from project north to
        /// true north.
        /// </summary>
        public ProjectPosition OriginPosition { get; set; } = new ProjectPosition(0, 0, 0, 0);

        /// <summary>
        /// The shared coordinates of a point of the project.
        /// </summary>
        public ProjectPosition GetProjectPosition(XYZ point)
        {
            var origin = OriginPosition;
            var cos = Math.Cos(origin.Angle);
            var sin = Math.Sin(origin.Angle);
            return new ProjectPosition(origin.EastWest + point.X * cos - point.Y * sin, origin.NorthSouth + point.X * sin + point.Y * cos, origin.Elevation + point.Z, origin.Angle);
        }
    }

    public class Document
    {
        private readonly List<Element> _elements = new List<Element>();
        private int _nextId = 1;

        public Document()
        {
            Create = new Creation.Document(this);
            ActiveProjectLocation = AddElement(new ProjectLocation());
        }

        public Creation.Document Create { get; }

        public ProjectLocation ActiveProjectLocation { get; }

        /// <summary>
        /// Host side: the element joins the document and gets its id.
        /// </summary>
        public T AddElement<T>(T element) where T : Element
        {
            element.Id = new ElementId(_nextId++);
            element.Document = this;
            _elements.Add(element);
            return element;
        }

        public Element GetElement(ElementId id) => _elements.FirstOrDefault(x => x.Id == id);

        public Element GetElement(Reference reference) => GetElement(reference.ElementId);

        public void Regenerate()
        {
            throw new NotSupportedException("Regenerating the model needs the host.");
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        private readonly DB.Document _document;

        internal Document(DB.Document document)
        {
            _document = document;
        }

        /// <summary>
        /// A model line or arc drawn on the sketch plane; the curve must lie in the plane.
        /// </summary>
        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            var plane = sketchPlane.GetPlane();
            if (curve.Tessellate().Any(x => Math.Abs((x - plane.Origin).DotProduct(plane.Normal)) > 1e-9))
                throw new ArgumentException("The curve is not in the plane of the sketch plane.");
            ModelCurve modelCurve = curve is Line ? (ModelCurve)new ModelLine() : new ModelArc();
            modelCurve.Location = new LocationCurve(curve);
            modelCurve.SketchPlane = sketchPlane;
            return _document.AddElement(modelCurve);
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum MultiplanarOption
    {
        IncludeOnlyPlanarCurves = 0,
        IncludeAllMultiplanarCurves = 1
    }

    public class Rebar : Element
    {
        /// <summary>
        /// Host side: the centerline of each bar position.
        /// </summary>
        public List<IList<Curve>> Centerlines { get; set; } = new List<IList<Curve>>();

        public IList<Curve> GetCenterlineCurves(bool adjustForSelfIntersection, bool suppressHooks, bool suppressBendRadius, MultiplanarOption multiplanarOption, int barPositionIndex)
        {
            return Centerlines[barPositionIndex].ToList();
        }
    }
}
