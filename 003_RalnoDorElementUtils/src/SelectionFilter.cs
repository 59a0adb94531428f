/*
 * Implements Revit ISelectionFilter variants that decide, during interactive picking, which
 * elements and references may be picked. Leaf filters test one property of an element: its
 * category, runtime type, unique id, location curve, membership in a given list, or
 * caller-supplied predicates. NestedSelectionFilter, LogicalOrSelectionFilter,
 * LogicalAndSelectionFilter and InverseSelectionFilter wrap other filters and forward, combine or
 * negate their answers, so filters can be composed into trees. Revit calls AllowElement for
 * elements and AllowReference for sub-element picks. Several AllowElement methods catch exceptions
 * and treat them as a rejection. The outer SelectionFilter class holds no state and only groups
 * the nested classes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.ElementUtils
{
    public class SelectionFilter
    {
        /// <summary>
        /// Rejects elements whose UniqueId is in an exclusion list. When an inner filter is given,
        /// it also rejects anything that filter rejects.
        /// </summary>
        public class DistinctElementFiler : ISelectionFilter
        {
            private ISelectionFilter _selectionFilter;
            /// <summary>
            /// The exclusion list. When the constructor receives a non-null list, it stores that
            /// same list object, so ids the caller adds to it later are excluded on the next
            /// AllowElement call.
            /// </summary>
            public List<string> UniqueIds = new List<string>();

            public DistinctElementFiler(List<string> exludeIds, ISelectionFilter selectionFilter)
            {
                // A null list keeps the empty default, so no element is excluded by id.
                if (exludeIds != null)
                {
                    UniqueIds = exludeIds;
                }
                _selectionFilter = selectionFilter;
            }

            public bool AllowElement(Element elem)
            {
                try
                {
                    // The inner filter is optional. With none set, only the id check applies.
                    if (_selectionFilter != null)
                    {
                        if (!_selectionFilter.AllowElement(elem))
                        {
                            return false;
                        }
                    }

                    // Both sides are lowercased before comparing, so "AB-12" in the list excludes
                    // an element whose UniqueId is "ab-12".
                    if (UniqueIds.Any(guid => guid.ToLower() == elem.UniqueId.ToLower())) return false;
                    {
                        return true;
                    }
                }
                catch { }
                // Reached only when something in the try throws, for example a null entry in the
                // list. Any such failure rejects the element.
                return false;
            }

            /// <summary>
            /// References are not filtered here, even those that belong to excluded elements.
            /// </summary>
            public bool AllowReference(Reference reference, XYZ position)
            {
                return true;
            }
        }

        /// <summary>
        /// Accepts any non-null element that has a category. An exception while reading the
        /// category also means rejection.
        /// </summary>
        public class ElementFiler : ISelectionFilter
        {
            public bool AllowElement(Element elem)
            {
                try
                {
                    if (elem?.Category != null)
                    {
                        return true;
                    }
                }
                catch { }
                return false;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return true;
            }
        }

        /// <summary>
        /// Forwards AllowElement to a wrapped filter, guarding against null elements and
        /// exceptions, and refuses all references.
        /// </summary>
        public class NestedSelectionFilter : ISelectionFilter
        {
            /// <summary>
            /// Protected, so a derived class can assign it after using the parameterless
            /// constructor. While it is null, AllowElement throws internally and the catch returns
            /// false.
            /// </summary>
            protected ISelectionFilter Filter;

            public NestedSelectionFilter(ISelectionFilter filter)
            {
                Filter = filter;
            }

            public NestedSelectionFilter()
            {
            }

            public bool AllowElement(Element elem)
            {
                try
                {
                    if (elem != null)
                    {
                        return Filter.AllowElement(elem);
                    }
                }
                catch { }
                return false;
            }

            /// <summary>
            /// Always false, whatever the wrapped filter would say about references.
            /// </summary>
            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }

        /// <summary>
        /// Wraps a single predicate. A null element or a predicate that throws both yield false.
        /// </summary>
        public class PredicateSelectionFilter : ISelectionFilter
        {
            private readonly Predicate<Element> _filter;

            public PredicateSelectionFilter(Predicate<Element> predicate)
            {
                _filter = predicate;
            }

            public bool AllowElement(Element elem)
            {
                try
                {
                    if (elem != null)
                    {
                        return _filter(elem);
                    }
                }
                catch { }
                return false;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return true;
            }
        }

        /// <summary>
        /// Accepts an element only if every predicate accepts it. Evaluation stops at the first
        /// false. An empty sequence accepts every non-null element, because All over no items is
        /// true.
        /// </summary>
        public class PredicatesSelectionFilter : ISelectionFilter
        {
            private readonly IEnumerable<Predicate<Element>> _predicates;

            /// <summary>
            /// The sequence is stored, not copied, and is enumerated again on each AllowElement
            /// call, so a lazily built sequence is re-evaluated every time.
            /// </summary>
            public PredicatesSelectionFilter(IEnumerable<Predicate<Element>> predicates)
            {
                _predicates = predicates;
            }
            public bool AllowElement(Element elem)
            {
                try
                {
                    if (elem != null)
                    {
                        return _predicates.All(predicate => predicate(elem));
                    }
                }
                catch { }
                return false;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return true;
            }
        }

        public class SelectionFilterWithNeededCategories : ISelectionFilter
        {
            /// <summary>
            /// Category ids to accept, compared against Category.Id.IntegerValue. Assign it before
            /// picking starts: AllowElement reads it with no null check and no try/catch, so a null
            /// list throws for any element that has a category.
            /// </summary>
            public List<int> NeededCatIds;

            public bool AllowElement(Element element)
            {
                if (element?.Category != null && NeededCatIds.Contains(element.Category.Id.IntegerValue))
                {
                    return true;
                }

                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }

        /// <summary> Or selection filter, which return true for one of premised filters. </summary>
        public class LogicalOrSelectionFilter : ISelectionFilter
        {
            /// <summary>
            /// Evaluated in list order. Any stops at the first filter that accepts, so later
            /// filters are not called. With no filters, the result is false.
            /// </summary>
            private readonly List<ISelectionFilter> _filters;

            /// <summary>
            /// Initializes a new instance of the <see cref="LogicalOrSelectionFilter"/> class.
            /// </summary>
            /// <param name="filters">The filters.</param>
            public LogicalOrSelectionFilter(List<ISelectionFilter> filters)
            {
                // Keeps the caller's list itself, so later changes to that list change this
                // filter's answers.
                _filters = filters;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="LogicalOrSelectionFilter"/> class.
            /// </summary>
            /// <param name="filters">The filters.</param>
            public LogicalOrSelectionFilter(params ISelectionFilter[] filters)
            {
                _filters = filters.ToList();
            }

            /// <summary>
            /// Check is element allowed.
            /// </summary>
            /// <param name="elem">The element.</param>
            /// <returns>Returns true if one of filters returns true.</returns>
            public bool AllowElement(Element elem)
            {
                return _filters.Any(x => x.AllowElement(elem));
            }

            /// <summary>
            /// Check is reference allowed.
            /// </summary>
            /// <param name="reference">The reference.</param>
            /// <param name="position">The position.</param>
            /// <returns>Returns always false.</returns>
            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }

        /// <summary> Logical and filter. Allows to pick element accepted by all premised selection filters. </summary>
        public class LogicalAndSelectionFilter : ISelectionFilter
        {
            /// <summary>
            /// All stops at the first filter that rejects. With no filters, every element, even
            /// null, is accepted, because All over an empty list is true.
            /// </summary>
            private readonly List<ISelectionFilter> _filters;

            /// <summary>
            /// Initializes a new instance of the <see cref="LogicalAndSelectionFilter"/> class.
            /// </summary>
            /// <param name="filters">The filters.</param>
            public LogicalAndSelectionFilter(List<ISelectionFilter> filters)
            {
                _filters = filters;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="LogicalAndSelectionFilter"/> class.
            /// </summary>
            /// <param name="filters">The filters.</param>
            public LogicalAndSelectionFilter(params ISelectionFilter[] filters)
            {
                _filters = filters.ToList();
            }

            /// <summary>
            /// Check is element allowed.
            /// </summary>
            /// <param name="elem">The element.</param>
            /// <returns>Returns true if all of filters returns true.</returns>
            public bool AllowElement(Element elem)
            {
                return _filters.All(x => x.AllowElement(elem));
            }

            /// <summary>
            /// Check is reference allowed.
            /// </summary>
            /// <param name="reference">The reference.</param>
            /// <param name="position">The position.</param>
            /// <returns>Returns always false.</returns>
            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }

        /// <summary>
        /// Picked element will appear from selection list.
        /// </summary>
        public class PredefinedElementFilter : ISelectionFilter
        {
            /// <summary>
            /// Only one of these two lists is set, depending on which constructor ran. The other
            /// stays null.
            /// </summary>
            private readonly List<Element> _allowedElements;
            private readonly List<ElementId> _allowedElementsIds;

            /// <summary>
            /// Select only, provided element list.
            /// </summary>
            /// <param name="allowedElements">Allowed element list.</param>
            public PredefinedElementFilter(List<Element> allowedElements)
            {
                _allowedElements = allowedElements;
            }

            public PredefinedElementFilter(List<ElementId> allowedElementsIds)
            {
                _allowedElementsIds = allowedElementsIds;
            }

            public bool AllowElement(Element element)
            {
                // Elements without a category are rejected even if they are in the allowed list.
                if (element?.Category != null && IsElementAllowed(element))
                {
                    return true;
                }

                return false;
            }

            private bool IsElementAllowed(Element element)
            {
                // When the element list is set, the id list is never consulted.
                if (_allowedElements != null)
                {
                    // Matches by Id rather than by object, so a different Element instance for the
                    // same element still counts.
                    return _allowedElements.Any(x => x.Id == element.Id);
                }
                // With neither list set, nothing is allowed.
                return _allowedElementsIds != null && _allowedElementsIds.Any(x => x == element.Id);
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts only FamilyInstance elements that also have a category.
        /// </summary>
        public class FamilyInstanceFilter : ISelectionFilter
        {
            public bool AllowElement(Element element)
            {
                if (element?.Category != null && IsElementAllowed(element))
                {
                    return true;
                }

                return false;
            }

            private bool IsElementAllowed(Element element)
            {
                if (element is FamilyInstance)
                {
                    return true;
                }
                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }

        public class PipeFilter : ISelectionFilter
        {
            public bool AllowElement(Element element)
            {
                if (element != null)
                {
                    if (element.Category == null)
                    {
                        return false;
                    }

                    // Matches only the pipe curve category, by comparing the category's integer id
                    // with the enum value cast to int.
                    if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                    {
                        return true;
                    }
                }

                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }

        public class ElementCategoryFilter : ISelectionFilter
        {
            /// <summary>
            /// AllowElement is virtual and these fields are protected, so a derived class can reuse
            /// the configuration while replacing the test.
            /// </summary>
            protected BuiltInCategory[] AllowedCategories;
            protected bool CheckIfElementIsInstance;
            protected Func<Element, bool> AdditionalElementCheck;

            /// <summary>
            /// Single-category form, with no instance check and no extra check.
            /// </summary>
            public ElementCategoryFilter(BuiltInCategory bic)
            {
                AllowedCategories = new BuiltInCategory[] { bic };
            }

            public ElementCategoryFilter(BuiltInCategory[] allowedCategories, bool chekForInstance = false,
                Func<Element, bool> additionalElementCheck = null)
            {
                AllowedCategories = allowedCategories;
                CheckIfElementIsInstance = chekForInstance;
                AdditionalElementCheck = additionalElementCheck;
            }

            public virtual bool AllowElement(Element element)
            {
                if (element != null)
                {
                    // Types are rejected before the category test, so a family type of an allowed
                    // category can't be picked.
                    if (element is ElementType)
                    {
                        return false;
                    }

                    if (element.Category != null)
                    {
                        // Returns on the first matching category, so duplicate entries in the
                        // array never matter. An empty array rejects everything.
                        foreach (var builtInCategory in AllowedCategories)
                        {
                            if ((int)builtInCategory == element.Category.Id.IntegerValue)
                            {
                                var isSucceed = false;
                                // Example: with AllowedCategories {OST_Doors} and chekForInstance
                                // true, a door that is a FamilyInstance gets true here, while a
                                // door element of another class gets false.
                                if (!CheckIfElementIsInstance)
                                {
                                    isSucceed = true;
                                }
                                else if (CheckIfElementIsInstance && element is FamilyInstance)
                                {
                                    isSucceed = true;
                                }

                                // When an extra check is given, its result is combined with the
                                // instance test. With chekForInstance set, a non-FamilyInstance
                                // is rejected whatever the extra check returns.
                                if (AdditionalElementCheck != null)
                                {
                                    isSucceed = isSucceed && AdditionalElementCheck(element);
                                }

                                return isSucceed;
                            }
                        }
                    }
                }

                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }

        public class CurveDrivenElementsFilter : ISelectionFilter
        {
            public bool AllowElement(Element element)
            {
                if (element?.Category != null)
                {
                    if (IsElementAllowed(element))
                    {
                        return true;
                    }
                }

                return false;
            }

            private bool IsElementAllowed(Element element)
            {
                // Only a LocationCurve whose curve is a Line passes. An element located on an arc,
                // or at a point, falls through to the type checks below.
                if (((element.Location as LocationCurve)?.Curve as Autodesk.Revit.DB.Line) != null)
                {
                    return true;
                }

                // Grids, reference planes and levels are accepted by type regardless of their
                // location, but only after the category check in AllowElement has passed.
                if (element is Grid)
                {
                    return true;
                }

                if (element is ReferencePlane)
                {
                    return true;
                }

                if (element is Level)
                {
                    return true;
                }

                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }

        public class ModelLineFilter : ISelectionFilter
        {
            public bool AllowElement(Element element)
            {
                if (element?.Category != null)
                {
                    // Only ModelLine instances pass, and only if they also have a category.
                    if (element is ModelLine)
                    {
                        return true;
                    }
                }

                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }

        public class LinkedFileDoorWindowSelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem)
            {
                if (elem?.Category != null)
                {
                    int catId = elem.Category.Id.IntegerValue;
                    // Accepts three category ids: the door and window categories, plus one more
                    // given as a raw integer.
                    if (catId == -2001352 || catId == (int)BuiltInCategory.OST_Doors || catId == (int)BuiltInCategory.OST_Windows)
                    {
                        return true;
                    }
                }
                return false;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }

            public int BuiltinCategory { get; set; }
        }

        public class LocationLineBasedElementSelectionFilter : ISelectionFilter
        {
            #region Public Methods

            public bool AllowElement(Element element)
            {
                try
                {
                    // Accepts an element when LocationUtils.GetLocationCurve returns a curve for
                    // it. A null result and an exception from that call both reject it.
                    return RalnoDor.Geometry.LocationUtils.GetLocationCurve(element) != null;
                }
                catch { }
                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
            #endregion
        }

        public class SelectionFilterByCategory : ISelectionFilter
        {
            private List<int> _categories;
            private bool _inverse;
            private bool _allowReference;

            /// <summary>
            /// categories holds Category.Id.IntegerValue values. inverse switches the test from "in
            /// the list" to "not in the list". allowReference is returned as-is by AllowReference.
            /// </summary>
            public SelectionFilterByCategory(List<int> categories, bool inverse = false, bool allowReference = false)
            {
                _categories = categories;
                _inverse = inverse;
                _allowReference = allowReference;
            }


            public bool AllowElement(Element elem)
            {
                try
                {
                    // Elements with no category, or with an invalid category id, are rejected in
                    // both modes.
                    if (elem?.Category != null && elem.Category.Id != ElementId.InvalidElementId)
                    {
                        // Example with categories {A}: an element of category A passes when
                        // inverse is false and fails when it is true, and an element of category B
                        // does the opposite. An empty list rejects everything in normal mode and
                        // accepts every categorized element in inverse mode.
                        if ((!_inverse && _categories.Any(id => id == elem.Category.Id.IntegerValue)) ||
                            (_inverse && _categories.All(id => id != elem.Category.Id.IntegerValue)))
                        {
                            return true;
                        }
                    }
                }
                catch { }
                return false;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return _allowReference;
            }
        }

        /// <summary>
        /// Allows every element and decides only on references. A reference is accepted when
        /// FaceUtils.GetFaceFromReference finds a face for it in the stored document.
        /// </summary>
        public class PlanarFaceSelectionFilter : ISelectionFilter
        {
            private readonly Document _doc;

            public PlanarFaceSelectionFilter(Document doc)
            {
                _doc = doc;
            }

            public bool AllowElement(Element elem)
            {
                return true;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return GetFaceFromReference(reference) != null;
            }

            /// <summary>
            /// Public, so callers can turn a picked reference into the same face-and-transform
            /// result the filter tested. It returns FaceUtils' result unchanged.
            /// </summary>
            public RalnoDor.Geometry.FaceAndTransfom GetFaceFromReference(Reference r)
            {
                return RalnoDor.Geometry.FaceUtils.GetFaceFromReference(r, _doc);
            }
        }

        /// <summary>
        /// Negates both answers of the wrapped filter. Example: wrapping PipeFilter accepts every
        /// element except pipes, null elements included, because PipeFilter rejects null. Since
        /// PipeFilter refuses all references, the inverse accepts all of them.
        /// </summary>
        public class InverseSelectionFilter : ISelectionFilter
        {
            private readonly ISelectionFilter _filter;

            public InverseSelectionFilter(ISelectionFilter filter)
            {
                // The wrapped filter must not be null, as neither method checks it.
                _filter = filter;
            }

            public bool AllowElement(Element elem)
            {
                return !_filter.AllowElement(elem);
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return !_filter.AllowReference(reference, position);
            }
        }
    }
}
