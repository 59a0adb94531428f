/*
 * Null-object getter and setter that ignores its inputs. Provide returns default(TValue), which is
 * null for reference types such as object. SetValue reports success without changing anything.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.ParameterValues
{
    public class EmptyValueProvider<T, TSource, TValue> :
        IValueGeterAndSetter<T, TSource, TValue>
    {
        public IValueProvider<T, TSource> ParameterProvider { get; set; }

        public TValue Provide(T item)
        {
            return default(TValue);
        }

        public bool SetValue(T item, TValue value)
        {
            return true;
        }
    }
}
