/*
 * Turns a delegate into an IFactory: Construct passes the helper to the function given at
 * construction and returns its result. A null function is rejected in the constructor, so
 * Construct never invokes null.
 */
using RalnoDor.Repository.Data.Factory.Interfaces;
using System;

namespace Tallenex.Revit.SmartBrowserDock.Common.Construction
{
    public class QuickFactory<T, THeper> : IFactory<T, THeper>
    {
        Func<THeper, T> _factoryMethod;

        public QuickFactory(Func<THeper, T> factoryMethod)
        {
            if (factoryMethod == null)
            {
                throw new ArgumentNullException(nameof(factoryMethod));
            }
            _factoryMethod = factoryMethod;
        }

        public T Construct(THeper helper)
        {
            return _factoryMethod(helper);
        }
    }
}
