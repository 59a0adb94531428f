using System;
using System.Collections;
using System.Collections.Generic;

namespace RalnoDor.CollectionExtensions
{
    /// <summary>
    /// A value that may be missing: None, or Some holding one value (which may itself be null). As a sequence it
    /// gives no item or that one.
    /// </summary>
    public class Maybe<T> : IEnumerable<T>
    {
        private readonly T[] _values;

        private Maybe(params T[] values)
        {
            _values = values;
        }

        public static Maybe<T> None()
        {
            return new Maybe<T>();
        }

        public static Maybe<T> Some(T value)
        {
            return new Maybe<T>(value);
        }

        /// <summary>
        /// Runs the action on the value, where there is one.
        /// </summary>
        public Maybe<T> Do(Action<T> action)
        {
            foreach (var value in _values)
            {
                action(value);
            }
            return this;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)_values).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
