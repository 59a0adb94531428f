// Stand-in of the Revit API (Autodesk.Revit.DB element filters): collectors over the document's elements, filters by
// class, category and bounding box, and the boxes themselves. Whether solids of elements meet needs the host's kernel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }

        public XYZ Max { get; set; }

        public bool Enabled { get; set; } = true;
    }

    public partial class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; }

        public XYZ MaximumPoint { get; }

        /// <summary>
        /// Whether the boxes meet, each grown by the tolerance.
        /// </summary>
        public bool Intersects(Outline outline, double tolerance)
        {
            return MinimumPoint.X <= outline.MaximumPoint.X + tolerance && outline.MinimumPoint.X <= MaximumPoint.X + tolerance
                && MinimumPoint.Y <= outline.MaximumPoint.Y + tolerance && outline.MinimumPoint.Y <= MaximumPoint.Y + tolerance
                && MinimumPoint.Z <= outline.MaximumPoint.Z + tolerance && outline.MinimumPoint.Z <= MaximumPoint.Z + tolerance;
        }
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory _category;
        private readonly bool _inverted;

        public ElementCategoryFilter(BuiltInCategory category, bool inverted = false)
        {
            _category = category;
            _inverted = inverted;
        }

        public override bool PassesFilter(Element element) => (element.Category?.Id.IntegerValue == (int)_category) != _inverted;
    }

    /// <summary>
    /// Elements whose box meets the outline, grown by the tolerance.
    /// </summary>
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        private readonly Outline _outline;
        private readonly double _tolerance;

        public BoundingBoxIntersectsFilter(Outline outline, double tolerance = 0)
        {
            _outline = outline ?? throw new ArgumentNullException(nameof(outline));
            _tolerance = tolerance;
        }

        public override bool PassesFilter(Element element)
        {
            var box = element.get_BoundingBox(null);
            return box != null && _outline.Intersects(new Outline(box.Min, box.Max), _tolerance);
        }
    }

    public class ElementIntersectsElementFilter : ElementFilter
    {
        public ElementIntersectsElementFilter(Element element)
        {
        }

        public override bool PassesFilter(Element element)
        {
            throw new NotSupportedException("Whether the solids of elements meet needs the host's geometry kernel.");
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        public FilteredElementCollector(Document document)
        {
            _elements = document.Elements;
        }

        /// <summary>
        /// The elements a view shows: which those are needs the host's graphics.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            throw new NotSupportedException("Which elements a view shows needs the host.");
        }

        /// <summary>
        /// An empty id list gives an empty collector here; Revit throws an ArgumentException for
        /// it.
        /// </summary>
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            _elements = document.Elements.Where(x => elementIds.Contains(x.Id)).ToList();
        }

        public FilteredElementCollector Excluding(ICollection<ElementId> idsToExclude) => Where(x => !idsToExclude.Contains(x.Id));

        /// <summary>
        /// Any type is accepted here; Revit refuses classes it cannot filter natively, such as
        /// Room, with an ArgumentException.
        /// </summary>
        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);

        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));

        public FilteredElementCollector OfCategoryId(ElementId categoryId) => Where(x => x.Category?.Id == categoryId);

        public FilteredElementCollector WhereElementIsElementType() => Where(x => x is ElementType);

        public FilteredElementCollector WhereElementIsNotElementType() => Where(x => !(x is ElementType));

        /// <summary>
        /// Elements placed by a location curve.
        /// </summary>
        public FilteredElementCollector WhereElementIsCurveDriven() => Where(x => x.Location is LocationCurve);

        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesFilter);

        public IList<Element> ToElements() => _elements.ToList();

        public ICollection<ElementId> ToElementIds() => _elements.Select(x => x.Id).ToList();

        public int GetElementCount() => _elements.Count();

        public IEnumerator<Element> GetEnumerator() => _elements.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private FilteredElementCollector Where(Func<Element, bool> predicate)
        {
            _elements = _elements.Where(predicate).ToList();
            return this;
        }
    }
}
