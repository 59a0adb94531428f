/*
 * Wraps a delegate as a parameterless provider; each Provide call runs the delegate again, so
 * results are never cached between calls.
 */
using System;

namespace Tallenex.Revit.FramingDimensioning.Common.Providers
{
    public class FuncProvider<T> : RalnoDor.Common.ValueProviders.Interfaces.IProvider<T>
    {
        private readonly Func<T> _itemProvider;

        public FuncProvider(Func<T> itemProvider)
        {
            _itemProvider = itemProvider;
        }

        public virtual T Provide()
        {
            return _itemProvider();
        }
    }
}
