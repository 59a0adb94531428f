// Stand-in of the Revit API (MEP connectors and moving elements): a family's connectors placed by its instances'
// transforms, joined to one another; rotating and moving an element moves its location and its connectors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum FlowDirectionType
    {
        Bidirectional = 0,
        In = 1,
        Out = 2
    }

    /// <summary>
    /// A connector of a family, in its coordinates, or of an instance, placed by the instance's transform.
    /// </summary>
    public class Connector
    {
        private readonly XYZ _origin;
        private readonly XYZ _direction;
        private readonly List<Connector> _connected = new List<Connector>();

        /// <summary>
        /// Host side: a connector of a family at the point, facing along the direction.
        /// </summary>
        public Connector(XYZ origin, XYZ direction, FlowDirectionType flowDirection)
        {
            _origin = origin;
            _direction = direction.Normalize();
            Direction = flowDirection;
        }

        internal Connector(Connector definition, FamilyInstance owner) : this(definition._origin, definition._direction, definition.Direction)
        {
            Owner = owner;
        }

        public Element Owner { get; }

        public FlowDirectionType Direction { get; }

        public XYZ Origin => Placement.OfPoint(_origin);

        /// <summary>
        /// Origin at the connector, BasisZ along the way it faces.
        /// </summary>
        public Transform CoordinateSystem
        {
            get
            {
                var plane = Plane.CreateByNormalAndOrigin(_direction, _origin);
                var local = Transform.Identity;
                local.Origin = _origin;
                local.BasisX = plane.XVec;
                local.BasisY = plane.YVec;
                local.BasisZ = _direction;
                return Placement.Multiply(local);
            }
        }

        public ConnectorSet AllRefs => new ConnectorSet(_connected);

        public bool IsConnectedTo(Connector connector) => _connected.Contains(connector);

        /// <summary>
        /// Joins connectors of two elements.
        /// </summary>
        public void ConnectTo(Connector connector)
        {
            if (connector.Owner == Owner)
                throw new Exceptions.ArgumentException("A connector is not joined to one of its own element.");
            if (IsConnectedTo(connector))
                throw new Exceptions.InvalidOperationException("The connectors are already joined.");
            _connected.Add(connector);
            connector._connected.Add(this);
        }

        private Transform Placement => (Owner as Instance)?.Transform ?? Transform.Identity;
    }

    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> _connectors;

        internal ConnectorSet(IEnumerable<Connector> connectors)
        {
            _connectors = connectors.ToList();
        }

        public IEnumerator GetEnumerator() => _connectors.GetEnumerator();
    }

    public class ConnectorManager
    {
        private readonly FamilyInstance _owner;
        private List<Connector> _connectors;

        internal ConnectorManager(FamilyInstance owner)
        {
            _owner = owner;
        }

        public ConnectorSet Connectors => new ConnectorSet(_connectors ?? (_connectors = _owner.Symbol.Connectors.Select(x => new Connector(x, _owner)).ToList()));
    }

    public class MEPModel
    {
        internal MEPModel(FamilyInstance owner)
        {
            ConnectorManager = new ConnectorManager(owner);
        }

        public ConnectorManager ConnectorManager { get; }
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Turns the element about the axis, counterclockwise looking against its direction.
        /// </summary>
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            Apply(document, elementId, Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
        }

        public static void MoveElement(Document document, ElementId elementId, XYZ translation)
        {
            Apply(document, elementId, Transform.CreateTranslation(translation));
        }

        private static void Apply(Document document, ElementId elementId, Transform transform)
        {
            var element = document.GetElement(elementId) ?? throw new Exceptions.ArgumentException("The element is not in the document.");
            if (element is Instance instance)
                instance.Transform = transform.Multiply(instance.Transform);
            if (element.Location is LocationPoint point)
                point.Point = transform.OfPoint(point.Point);
            else if (element.Location is LocationCurve curve)
                curve.Curve = curve.Curve.CreateTransformed(transform);
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural = 0,
        Beam = 1,
        Brace = 2,
        Column = 3,
        Footing = 4,
        UnknownFraming = 5
    }
}
