/*
 * Lazily yields the document's elements that pass a Revit ElementFilter in a
 * FilteredElementCollector and then an IFilter's Belongs test. As an iterator, Provide does no
 * work until it is enumerated. Each enumeration reads the container's Doc again and reruns the
 * collector.
 */
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementExtentions;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.Common.ValueProviders.Implementations.ElementValues
{
    public class ElementsProviderByElementFilerProvider : IProvider<IEnumerable<Element>>
    {
        #region Fields

        private ElementFilter _collectorFilter;
        private DocumentContainer _docH;
        private IFilter<Element> _filter;
        #endregion Fields

        #region Constructors

        public ElementsProviderByElementFilerProvider(DocumentContainer docH, ElementFilter collectorFilter, IFilter<Element> filter)
        {
            _docH = docH;
            _collectorFilter = collectorFilter;
            _filter = filter;
        }

        #endregion Constructors

        #region Methods

        public IEnumerable<Element> Provide()
        {
            FilteredElementCollector elements = new FilteredElementCollector(this._docH.Doc);
            IEnumerator<Element> elementsEnumeration = elements.WherePasses(_collectorFilter).GetEnumerator();
            while (elementsEnumeration.MoveNext())
            {
                // With ?. and == true, a null _filter yields no elements at all, not every
                // element.
                if (_filter?.Belongs(elementsEnumeration.Current) == true)
                {
                    yield return elementsEnumeration.Current;
                }
            }
        }

        #endregion Methods
    }
}
