// Stand-in of the Revit API (Autodesk.Revit.DB): the document with its elements held in memory, their ids, categories,
// locations, parameters and geometry, and the changes an open transaction can roll back. Members marked "host side" stand for what the host's model holds; an add-in does not call them.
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
        private readonly List<Element> _elements = new List<Element>();

        public bool Contains(Element element) => _elements.Any(x => x.Id == element.Id);

        public bool Insert(Element element)
        {
            if (Contains(element))
                return false;
            _elements.Add(element);
            return true;
        }
    }

    /// <summary>
    /// The categories of the current selection, given to a command's availability check.
    /// </summary>
    public partial class CategorySet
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
        OST_Windows = -2000014,
        OST_Doors = -2000023,
        OST_Roofs = -2000035,
        OST_Floors = -2000032,
        OST_Lines = -2000051,
        OST_Cornices = -2000058,
        OST_Rooms = -2000160,
        OST_Grids = -2000220,
        OST_Levels = -2000240,
        OST_Parts = -2000269,
        OST_Columns = -2000100,
        OST_StructuralColumns = -2001300,
        OST_StructuralFraming = -2001320,
        OST_StructConnections = -2001330,
        OST_ProjectBasePoint = -2001271,
        OST_RvtLinks = -2001352,
        OST_MEPSpaces = -2003600,
        OST_DuctCurves = -2008000,
        OST_DuctFitting = -2008010,
        OST_PipeCurves = -2008044,
        OST_CableTray = -2008130,
        OST_Conduit = -2008132,
        OST_ProjectInformation = -2003101,
        OST_GenericModel = -2000151,
        OST_SpecialityEquipment = -2001350,
        OST_FloorOpening = -2000995,
        OST_ShaftOpening = -2000996,
        OST_SWallRectOpening = -2000997,
        OST_RoofOpening = -2000998,
        OST_ArcWallRectOpening = -2000999,
        OST_CeilingOpening = -2001000
    }

    public partial class Category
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

        /// <summary>
        /// The category of the id among those of the document's elements; null where none has it.
        /// </summary>
        public static Category GetCategory(Document document, ElementId categoryId)
        {
            return document.Elements.Select(x => x.Category).FirstOrDefault(x => x?.Id == categoryId);
        }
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

    public partial class Element
    {
        private GeometryElement _geometry;
        private readonly List<Parameter> _parameters = new List<Parameter>();

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

        public string UniqueId { get; internal set; }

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

        /// <summary>
        /// Host side: the level the element stands on.
        /// </summary>
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Host side: the assembly the element belongs to.
        /// </summary>
        public ElementId AssemblyInstanceId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Host side: the group the element belongs to.
        /// </summary>
        public ElementId GroupId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Host side.
        /// </summary>
        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Host side: the element whose deletion deletes this one too (a sketch line with its floor).
        /// </summary>
        public ElementId DeletedWith { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Host side: the elements whose solids cut this one.
        /// </summary>
        public List<ElementId> CuttingSolidIds { get; } = new List<ElementId>();

        /// <summary>
        /// Host side: the void family instances that cut this one.
        /// </summary>
        public List<ElementId> CuttingVoidInstanceIds { get; } = new List<ElementId>();

        public ParameterSet Parameters => new ParameterSet(_parameters);

        /// <summary>
        /// Host side: the element gets the parameter.
        /// </summary>
        public Parameter AddParameter(Parameter parameter)
        {
            parameter.Element = this;
            _parameters.Add(parameter);
            return parameter;
        }

        public Parameter get_Parameter(BuiltInParameter parameterId) => _parameters.FirstOrDefault(x => x.Id.IntegerValue == (int)parameterId);

        public Parameter LookupParameter(string name) => _parameters.FirstOrDefault(x => x.Definition.Name == name);

        public IList<Parameter> GetParameters(string name) => _parameters.Where(x => x.Definition.Name == name).ToList();

        public virtual ElementId GetTypeId() => ElementId.InvalidElementId;

        public GeometryElement get_Geometry(Options options) => _geometry;

        /// <summary>
        /// Host side: the element's geometry. Each face and each curve at its top gets a reference to the element.
        /// </summary>
        public void SetGeometry(GeometryElement geometry)
        {
            _geometry = geometry;
            var index = 0;
            foreach (var face in GeometryElement.Solids(geometry, null).SelectMany(x => x.Item2.Faces.Faces))
            {
                face.Reference = new Reference(this, face) { Index = index++ };
            }
            foreach (var curve in geometry?.OfType<Curve>() ?? Enumerable.Empty<Curve>())
            {
                curve.Reference = new Reference(this, curve) { Index = index++ };
            }
        }

        public GeometryObject GetGeometryObjectFromReference(Reference reference) => reference.GeometryObject;

        /// <summary>
        /// The box around the element's geometry (its solids and curves), or null where it has none.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            var points = GeometryElement.Points(_geometry).ToList();
            if (points.Count == 0)
                return null;
            return new BoundingBoxXYZ()
            {
                Min = new XYZ(points.Min(x => x.X), points.Min(x => x.Y), points.Min(x => x.Z)),
                Max = new XYZ(points.Max(x => x.X), points.Max(x => x.Y), points.Max(x => x.Z))
            };
        }
    }

    public class ElementType : Element
    {
    }

    public partial class View : Element
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Coarse;

        public int Scale { get; set; } = 100;
    }

    public enum ViewFamily
    {
        Drafting = 118
    }

    public class ViewFamilyType : ElementType
    {
        /// <summary>
        /// Host side: the family of views of the type.
        /// </summary>
        public ViewFamily ViewFamily { get; set; }
    }

    public class ViewDrafting : View
    {
        /// <summary>
        /// A new drafting view of the type; needs an open transaction.
        /// </summary>
        public static ViewDrafting Create(Document document, ElementId viewFamilyTypeId)
        {
            if (!document.IsModifiable)
                throw new Exceptions.ModificationOutsideTransactionException("A view is created in a transaction only.");
            var type = document.GetElement(viewFamilyTypeId) as ViewFamilyType;
            if (type?.ViewFamily != ViewFamily.Drafting)
                throw new Exceptions.ArgumentException("The type is not a drafting view type.");
            return document.AddElement(new ViewDrafting() { Name = "Drafting " + (new FilteredElementCollector(document).OfClass(typeof(ViewDrafting)).GetElementCount() + 1), TypeId = type.Id });
        }

        internal ElementId TypeId { get; set; }

        public override ElementId GetTypeId() => TypeId;
    }

    public class Wall : HostObject
    {
        /// <summary>
        /// Host side: the direction the wall's exterior faces.
        /// </summary>
        public XYZ Orientation { get; set; }

        public bool Flipped { get; set; }

        /// <summary>
        /// Host side.
        /// </summary>
        public WallType WallType { get; set; }

        public override ElementId GetTypeId() => WallType?.Id ?? ElementId.InvalidElementId;
    }

    public class WallType : ElementType
    {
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
        /// From the project's coordinates to the shared ones: turned by the angle about Z, then moved to the origin's
        /// position.
        /// </summary>
        public Transform GetTotalTransform()
        {
            var origin = OriginPosition;
            return Transform.CreateTranslation(new XYZ(origin.EastWest, origin.NorthSouth, origin.Elevation)).Multiply(Transform.CreateRotation(XYZ.BasisZ, origin.Angle));
        }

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

    public partial class Document
    {
        private readonly List<Element> _elements = new List<Element>();
        private readonly Stack<List<Action>> _undo = new Stack<List<Action>>();

        /// <summary>
        /// Ids are counted across documents, as the host's ids of a project and its links seldom meet.
        /// </summary>
        private static int _nextId = 1;

        public Document()
        {
            Create = new Creation.Document(this);
            ActiveProjectLocation = AddElement(new ProjectLocation());
            ProjectInformation = AddElement(new ProjectInfo() { Category = new Category(BuiltInCategory.OST_ProjectInformation, "Project Information") });
        }

        public Creation.Document Create { get; }

        public ApplicationServices.Application Application { get; } = new ApplicationServices.Application();

        public ProjectLocation ActiveProjectLocation { get; }

        private readonly Units _units = new Units(UnitSystem.Metric);

        /// <summary>
        /// The units values are shown in; a new document shows metric units.
        /// </summary>
        public Units GetUnits() => _units;

        public FamilyManager FamilyManager => null;

        /// <summary>
        /// Whether a transaction is open.
        /// </summary>
        public bool IsModifiable => _undo.Count > 0;

        internal IEnumerable<Element> Elements => _elements.ToList();

        /// <summary>
        /// Host side: the element joins the document and gets its id; an open transaction can take it out again.
        /// </summary>
        public T AddElement<T>(T element) where T : Element
        {
            element.Id = new ElementId(_nextId++);
            element.UniqueId = Guid.NewGuid().ToString() + "-" + element.Id.IntegerValue.ToString("x8");
            element.Document = this;
            _elements.Add(element);
            OnUndo(() => _elements.Remove(element));
            return element;
        }

        public Element GetElement(ElementId id) => _elements.FirstOrDefault(x => x.Id == id);

        public Element GetElement(Reference reference) => GetElement(reference.ElementId);

        /// <summary>
        /// Deletes the element and the elements that go with it (hosted on it, or deleted with it), and returns their ids.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            var deleted = new List<Element>();
            var element = GetElement(elementId) ?? throw new Exceptions.ArgumentException("The element is not in the document.");
            CollectDependents(element, deleted);
            var indexes = deleted.ToDictionary(x => x, x => _elements.IndexOf(x));
            deleted.ForEach(x => _elements.Remove(x));
            OnUndo(() => indexes.OrderBy(x => x.Value).ToList().ForEach(x => _elements.Insert(x.Value, x.Key)));
            return deleted.Select(x => x.Id).ToList();
        }

        private void CollectDependents(Element element, List<Element> deleted)
        {
            deleted.Add(element);
            foreach (var dependent in _elements.Where(x => !deleted.Contains(x) && (x.DeletedWith == element.Id || HostOf(x) == element.Id)).ToList())
            {
                CollectDependents(dependent, deleted);
            }
        }

        private static ElementId HostOf(Element element)
        {
            return (element as FamilyInstance)?.Host?.Id ?? (element as Opening)?.Host?.Id ?? (element as Structure.Rebar)?.HostId;
        }

        public Architecture.Room GetRoomAtPoint(XYZ point)
        {
            return _elements.OfType<Architecture.Room>().FirstOrDefault(x => x.IsPointInRoom(point));
        }

        public Architecture.Room GetRoomAtPoint(XYZ point, Phase phase)
        {
            return _elements.OfType<Architecture.Room>().FirstOrDefault(x => x.Phase?.Id == phase.Id && x.IsPointInRoom(point));
        }

        public Mechanical.Space GetSpaceAtPoint(XYZ point)
        {
            return _elements.OfType<Mechanical.Space>().FirstOrDefault(x => x.IsPointInSpace(point));
        }

        public Mechanical.Space GetSpaceAtPoint(XYZ point, Phase phase)
        {
            return _elements.OfType<Mechanical.Space>().FirstOrDefault(x => x.Phase?.Id == phase.Id && x.IsPointInSpace(point));
        }

        public void Regenerate()
        {
            throw new NotSupportedException("Regenerating the model needs the host.");
        }

        public Document EditFamily(Family loadedFamily)
        {
            throw new NotSupportedException("Opening a family for editing needs the host's family editor.");
        }

        public bool Close(bool saveModified)
        {
            throw new NotSupportedException("Closing a document needs the host.");
        }

        /// <summary>
        /// Loads this family document into another; a project document throws.
        /// </summary>
        public Family LoadFamily(Document targetDocument, IFamilyLoadOptions familyLoadOptions)
        {
            throw new Exceptions.InvalidOperationException("This document is not a family document.");
        }

        public bool LoadFamily(string filename, out Family family) => FamilyFile.Load(this, filename, null, null, out family, out _);

        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family) => FamilyFile.Load(this, filename, null, familyLoadOptions ?? throw new ArgumentNullException(nameof(familyLoadOptions)), out family, out _);

        public bool LoadFamilySymbol(string filename, string name, out FamilySymbol symbol) => FamilyFile.Load(this, filename, name, null, out _, out symbol);

        public bool LoadFamilySymbol(string filename, string name, IFamilyLoadOptions familyLoadOptions, out FamilySymbol symbol) => FamilyFile.Load(this, filename, name, familyLoadOptions ?? throw new ArgumentNullException(nameof(familyLoadOptions)), out _, out symbol);

        internal void OpenUndo() => _undo.Push(new List<Action>());

        /// <summary>
        /// Keeps the changes of the innermost open transaction in the one around it, if any.
        /// </summary>
        internal void CloseUndo()
        {
            var changes = _undo.Pop();
            if (_undo.Count > 0)
                _undo.Peek().AddRange(changes);
        }

        internal void RollBackUndo()
        {
            var changes = _undo.Pop();
            for (var i = changes.Count - 1; i >= 0; i--)
            {
                changes[i]();
            }
        }

        internal void OnUndo(Action undo)
        {
            if (_undo.Count > 0)
                _undo.Peek().Add(undo);
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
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

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, DB.Structure.StructuralType structuralType)
        {
            if (!symbol.IsActive)
                throw new Exceptions.ArgumentException("The symbol is not active.");
            return _document.AddElement(new FamilyInstance(symbol) { Location = new LocationPoint(location), Transform = Transform.CreateTranslation(location) });
        }

        public Floor NewFloor(CurveArray profile, bool structural)
        {
            var floorType = new FilteredElementCollector(_document).OfClass(typeof(FloorType)).Cast<FloorType>().FirstOrDefault()
                ?? throw new Exceptions.InvalidOperationException("The document holds no floor type.");
            var level = new FilteredElementCollector(_document).OfClass(typeof(Level)).Cast<Level>().OrderBy(x => Math.Abs(x.Elevation - profile.get_Item(0).GetEndPoint(0).Z)).FirstOrDefault()
                ?? throw new Exceptions.InvalidOperationException("The document holds no level.");
            return NewFloor(profile, floorType, level, structural);
        }

        /// <summary>
        /// A floor on the level with the profile as its sketch: one model line a curve, each with the cantilever of the
        /// floor's edge. The profile must be closed and flat.
        /// </summary>
        public Floor NewFloor(CurveArray profile, FloorType floorType, Level level, bool structural)
        {
            var curves = profile.Cast<Curve>().ToList();
            if (curves.Count < 3 || CurveLoop.Create(curves).IsOpen() || curves.Any(x => Math.Abs(x.GetEndPoint(0).Z - curves[0].GetEndPoint(0).Z) > 1e-9))
                throw new Exceptions.ArgumentException("The profile is not a closed flat loop.");
            var floor = _document.AddElement(new Floor() { FloorType = floorType, LevelId = level.Id, Category = new Category(BuiltInCategory.OST_Floors, "Floors") });
            var plane = SketchPlane.Create(_document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, curves[0].GetEndPoint(0)));
            plane.DeletedWith = floor.Id;
            foreach (var curve in curves)
            {
                var line = NewModelCurve(curve, plane);
                line.DeletedWith = floor.Id;
                line.AddParameter(new Parameter(BuiltInParameter.STRUCTURAL_SLAB_ADD_CANTILEVER_PARAM, 0.0));
            }
            return floor;
        }

        public Floor NewSlab(CurveArray profile, Level level, Line slopedArrow, double slope, bool isStructural)
        {
            throw new NotSupportedException("A sloped slab needs the host's geometry kernel.");
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralMaterialType
    {
        Undefined = 0,
        Steel = 1,
        Concrete = 2,
        Wood = 3,
        Other = 4
    }

    public enum StructuralInstanceUsage
    {
        Undefined = -1,
        Wall = 0,
        Column = 1,
        Girder = 2,
        Joist = 3,
        Purlin = 4,
        Brace = 5,
        HorizontalBracing = 6,
        KickerBracing = 7,
        Other = 8,
        TrussChord = 9,
        TrussWeb = 10,
        Automatic = 11
    }

    /// <summary>
    /// A rebar's shape.
    /// </summary>
    public class RebarShape : Element
    {
    }

    public enum MultiplanarOption
    {
        IncludeOnlyPlanarCurves = 0,
        IncludeAllMultiplanarCurves = 1
    }

    public class Rebar : Element
    {
        /// <summary>
        /// Host side: the element the bars are in.
        /// </summary>
        public ElementId HostId { get; set; } = ElementId.InvalidElementId;

        public ElementId GetHostId() => HostId;

        /// <summary>
        /// Host side: the shape the bars are bent to.
        /// </summary>
        public ElementId ShapeId { get; set; } = ElementId.InvalidElementId;

        public ElementId GetShapeId() => ShapeId;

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
