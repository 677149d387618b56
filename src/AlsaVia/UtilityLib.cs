/*
 * Provides a method-only attribute with four boolean switches, plus adapters that present
 * non-generic enumerators and sequences as generic ones. Elements are cast to T only when read, so
 * a wrongly typed element throws InvalidCastException during iteration rather than when wrapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AlsaVia
{
    /// <summary>
    /// Fields are public, so callers set them as named arguments in the attribute usage; the
    /// constructor leaves each one false.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal class AsyncPatternAttribute : Attribute
    {
        public bool IgnoreReturnType;
        public bool EventBasedStyle;
        public bool OldStyleOnly;
        public bool BothStyles;

        public AsyncPatternAttribute()
        {
            IgnoreReturnType = false;
            EventBasedStyle = false;
            OldStyleOnly = false;
            BothStyles = false;
        }
    }
    internal class EnumeratorAdapters
    {
        /// <summary>
        /// Forwards MoveNext, Reset and Current to the inner enumerator; Dispose does nothing, so
        /// the inner enumerator is not disposed through this wrapper.
        /// </summary>
        private class EnumeratorWrapper<T> : IEnumerator<T>, IDisposable, IEnumerator
        {
            private readonly IEnumerator inner;
            public EnumeratorWrapper(IEnumerator enumerator)
            {
                inner = enumerator;
            }
            public T Current
            {
                get
                {
                    return (T)inner.Current;
                }
            }
            public void Dispose()
            {}
            object IEnumerator.Current
            {
                get
                {
                    return inner.Current;
                }
            }
            public bool MoveNext()
            {
                return inner.MoveNext();
            }

            public void Reset()
            {
                inner.Reset();
            }
        }

        public static IEnumerator<T> WrapEnumerator<T>(IEnumerator enumerator)
        {
            return new EnumeratorWrapper<T>(enumerator);
        }

        /// <summary>
        /// Iterator method with deferred execution: nothing runs until enumeration starts, so a
        /// null source throws on the first MoveNext, not at the call.
        /// </summary>
        public static IEnumerable<T> WrapEnumerable<T>(IEnumerable source)
        {
            foreach (object item in source)
            {
                yield return (T)item;
            }
        }
    }
}
