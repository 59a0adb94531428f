// Stand-in of the Revit API (Autodesk.Revit.DB) for framing analysis: direct shapes, solids moved by a transform
// (joining solids needs the host's geometry kernel),
// coordinate frames, which elements cut an element, and the filters that combine filters, test a point against
// elements' boxes, or test elements against a solid (the last needs the host's geometry kernel).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// An element whose geometry is given directly (its solids, handed to it by the host).
    /// </summary>
    public class DirectShape : Element
    {
    }

    public class Frame
    {
        public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ Origin { get; }
        public XYZ BasisX { get; }
        public XYZ BasisY { get; }
        public XYZ BasisZ { get; }
    }

    public static class SolidUtils
    {
        /// <summary>
        /// A copy of the solid: a new solid bounded by the same faces.
        /// </summary>
        public static Solid Clone(Solid solid)
        {
            return new Solid(solid.Faces.Faces);
        }

        /// <summary>
        /// A solid of planar faces moved by the transform, face by face; curved faces need the host's geometry kernel.
        /// </summary>
        public static Solid CreateTransformed(Solid solid, Transform transform)
        {
            return new Solid(solid.Faces.Faces.Select(face =>
            {
                if (!(face is PlanarFace))
                    throw new NotSupportedException("Moving a solid with curved faces needs the host's geometry kernel.");
                var loops = face.GetEdgesAsCurveLoops().Select(l => CurveLoop.Create(l.Select(c => c.CreateTransformed(transform)).ToList())).ToList();
                return (Face)new PlanarFace(loops[0], loops.Skip(1).ToArray());
            }));
        }
    }

    public enum BooleanOperationsType
    {
        Union = 0,
        Difference = 1,
        Intersect = 2
    }

    public static class BooleanOperationsUtils
    {
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            throw new NotSupportedException("Joining or cutting solids needs the host's geometry kernel.");
        }

        public static Solid CutWithHalfSpace(Solid solid, Plane plane)
        {
            throw new NotSupportedException("Cutting a solid by a plane needs the host's geometry kernel.");
        }
    }

    public static class SolidSolidCutUtils
    {
        public static ICollection<ElementId> GetCuttingSolids(Element element) => element.CuttingSolidIds.ToList();
    }

    public static class InstanceVoidCutUtils
    {
        public static ICollection<ElementId> GetCuttingVoidInstances(Element element) => element.CuttingVoidInstanceIds.ToList();
    }

    /// <summary>
    /// Elements that every one of the filters passes.
    /// </summary>
    public class LogicalAndFilter : ElementFilter
    {
        private readonly List<ElementFilter> _filters;

        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) : this(new List<ElementFilter>() { filter1, filter2 })
        {
        }

        public LogicalAndFilter(IList<ElementFilter> filters)
        {
            _filters = filters.ToList();
        }

        public override bool PassesFilter(Element element) => _filters.All(x => x.PassesFilter(element));
    }

    /// <summary>
    /// Elements whose box, grown by the tolerance, holds the point: the box meets the point's outline.
    /// </summary>
    public class BoundingBoxContainsPointFilter : BoundingBoxIntersectsFilter
    {
        public BoundingBoxContainsPointFilter(XYZ point, double tolerance = 0) : base(new Outline(point, point), tolerance)
        {
        }
    }

    public class ElementIntersectsSolidFilter : ElementFilter
    {
        public ElementIntersectsSolidFilter(Solid solid)
        {
        }

        public override bool PassesFilter(Element element)
        {
            throw new NotSupportedException("Whether an element meets a solid needs the host's geometry kernel.");
        }
    }
}
