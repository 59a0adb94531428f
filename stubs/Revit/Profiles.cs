// Stand-in of the Revit API (Autodesk.Revit.DB) for the profiles of hosts and their openings: an opening's boundary,
// roofs as hosts, walls' sweeps and reveals, Hermite splines (curves of free-form edges), and the members of curve and edge arrays and outlines
// that profiles are read with.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class Opening
    {
        /// <summary>
        /// Host side: whether the opening is a rectangle given by two corners, BoundaryRect, rather than by curves.
        /// </summary>
        public bool IsRectBoundary { get; set; }

        /// <summary>
        /// Host side: the two opposite corners of a rectangular opening.
        /// </summary>
        public IList<XYZ> BoundaryRect { get; set; } = new List<XYZ>();

        /// <summary>
        /// Host side: the curves of the opening's boundary.
        /// </summary>
        public CurveArray BoundaryCurves { get; set; } = new CurveArray();
    }

    /// <summary>
    /// A sweep or reveal run along walls.
    /// </summary>
    public class WallSweep : Element
    {
        /// <summary>
        /// Host side: the walls it runs along.
        /// </summary>
        public List<ElementId> HostIds { get; } = new List<ElementId>();

        public IList<ElementId> GetHostIds() => HostIds;
    }

    /// <summary>
    /// A roof: a host whose inserts cut it.
    /// </summary>
    public class RoofBase : HostObject
    {
    }

    /// <summary>
    /// A spline through points with tangents at them; evaluating it needs the host's geometry kernel.
    /// </summary>
    public class HermiteSpline : Curve
    {
        protected override double ParameterLength => throw Kernel();

        protected override XYZ PointAt(double parameter) => throw Kernel();

        protected override XYZ TangentAt(double parameter) => throw Kernel();

        protected override double ClosestParameter(XYZ point) => throw Kernel();

        public override Curve CreateTransformed(Transform transform) => throw Kernel();

        private static NotSupportedException Kernel() => new NotSupportedException("Evaluating a Hermite spline needs the host's geometry kernel.");
    }

    public partial class CurveArray
    {
        /// <summary>
        /// The curve at the index (named apart from get_Item, which the array also has).
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Curve")]
        public Curve this[int index]
        {
            get => _curves[index];
            set => _curves[index] = value;
        }
    }

    public partial class EdgeArrayArray
    {
        public bool IsEmpty => Loops.Count == 0;
    }

    public partial class Outline
    {
        public double GetDiagonalLength() => MinimumPoint.DistanceTo(MaximumPoint);
    }
}
