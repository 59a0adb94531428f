using System.Collections.Generic;
using RalnoDor.Common.ValueConverter.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.Common.Filtering.Interfaces
{
    /// <summary>
    /// What a rule filters by (a parameter, say): the value it reads, the comparisons it offers, and the conversions
    /// of the user's criterion to the value compared and back. The Guid names it in saved rules.
    /// </summary>
    public interface IFilterBy<TElement, TParameter, TValue>
    {
        string Guid { get; }

        IValueGeterAndSetter<TElement, TParameter, TValue> ValueProvider { get; }

        List<ICriteriaComparer<TElement, TParameter, TValue>> Criterias { get; }

        IValueConverter<object, object> CriteriaValueConverterToApi { get; }

        IValueConverter<object, object> CriteriaValueConverterFromApi { get; }
    }
}
