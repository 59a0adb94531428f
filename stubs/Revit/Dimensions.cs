// Stand-in of the Revit API's dimensions (Autodesk.Revit.DB): a straight dimension between parallel references (planar
// faces across its line, lines square to it), its references ordered along its line and its segments measured from
// them. A reference the stand-in cannot place on the line (a curved face, an element without geometry) needs the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ReferenceArray : IEnumerable
    {
        private readonly List<Reference> _references = new List<Reference>();

        public int Size => _references.Count;

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public Reference this[int index] => _references[index];

        public Reference get_Item(int index) => _references[index];

        public void Append(Reference reference) => _references.Add(reference);

        public IEnumerator GetEnumerator() => _references.GetEnumerator();
    }

    public class DimensionSegment
    {
        internal DimensionSegment(double value, XYZ origin)
        {
            Value = value;
            Origin = origin;
        }

        public double? Value { get; }

        public XYZ Origin { get; }
    }

    public class DimensionSegmentArray : IEnumerable
    {
        private readonly List<DimensionSegment> _segments;

        internal DimensionSegmentArray(IEnumerable<DimensionSegment> segments)
        {
            _segments = segments.ToList();
        }

        public int Size => _segments.Count;

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public DimensionSegment this[int index] => _segments[index];

        public DimensionSegment get_Item(int index) => _segments[index];

        public IEnumerator GetEnumerator() => _segments.GetEnumerator();
    }

    public class DimensionType : ElementType
    {
    }

    public class Dimension : Element
    {
        public Curve Curve { get; internal set; }

        public ReferenceArray References { get; internal set; }

        /// <summary>
        /// Empty where the dimension has one segment (two references).
        /// </summary>
        public DimensionSegmentArray Segments { get; internal set; }

        public int NumberOfSegments => Segments.Size;

        /// <summary>
        /// The distance measured, where the dimension has one segment; null otherwise.
        /// </summary>
        public double? Value { get; internal set; }

        public XYZ Origin { get; internal set; }

        public DimensionType DimensionType { get; internal set; }

        public View View { get; internal set; }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        /// <summary>
        /// A dimension of the document's first dimension type.
        /// </summary>
        public Dimension NewDimension(View view, Line line, ReferenceArray references)
        {
            return NewDimension(view, line, references, new FilteredElementCollector(_document).OfClass(typeof(DimensionType)).Cast<DimensionType>().FirstOrDefault());
        }

        /// <summary>
        /// A dimension along the line between the references, ordered along its direction; needs an open transaction.
        /// </summary>
        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            if (!_document.IsModifiable)
                throw new Exceptions.ModificationOutsideTransactionException("A dimension is created in a transaction only.");
            if (references.Size < 2)
                throw new Exceptions.ArgumentException("A dimension needs two references at least.");
            var placed = references.Cast<Reference>().Select(x => Tuple.Create(x, PositionAlong(line, x))).OrderBy(x => x.Item2).ToList();
            var ordered = new ReferenceArray();
            placed.ForEach(x => ordered.Append(x.Item1));
            var segments = placed.Skip(1).Select((x, i) => new DimensionSegment(x.Item2 - placed[i].Item2, line.Origin + line.Direction * ((x.Item2 + placed[i].Item2) / 2))).ToList();
            return _document.AddElement(new Dimension()
            {
                Curve = line,
                References = ordered,
                Segments = new DimensionSegmentArray(segments.Count > 1 ? segments : new List<DimensionSegment>()),
                Value = segments.Count == 1 ? segments[0].Value : null,
                Origin = segments.Count == 1 ? segments[0].Origin : null,
                DimensionType = dimensionType,
                View = view
            });
        }

        /// <summary>
        /// Where the reference crosses the line, as a distance from the line's origin along its direction.
        /// </summary>
        private double PositionAlong(Line line, Reference reference)
        {
            var geometry = reference.GeometryObject ?? (_document.GetElement(reference) as Grid)?.Curve;
            XYZ point;
            if (geometry is PlanarFace face && face.FaceNormal.CrossProduct(line.Direction).IsZeroLength())
                point = face.Origin;
            else if (geometry is Line referenceLine && Math.Abs(referenceLine.Direction.DotProduct(line.Direction)) < 1e-9)
                point = referenceLine.Origin;
            else if (geometry is PlanarFace || geometry is Line)
                throw new Exceptions.ArgumentException("The references are not parallel to one another across the dimension's line.");
            else
                throw new NotSupportedException("Placing this reference on a dimension's line needs the host's geometry kernel.");
            return (point - line.Origin).DotProduct(line.Direction);
        }
    }
}
