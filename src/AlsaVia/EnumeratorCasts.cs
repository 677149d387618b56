/*
 * Adapts non-generic enumerators and enumerables to generic ones by casting each element to T.
 * CastEnumerator wraps an IEnumerator: MoveNext and Reset pass straight through, and Current casts
 * on every read. CastEnumerable is an iterator, so it casts lazily as the caller enumerates. An
 * element of the wrong type therefore throws InvalidCastException only when it is read, not when
 * the wrapper is made.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AlsaVia
{
    internal class EnumeratorCasts
    {
        public EnumeratorCasts()
        {
        }

        public static System.Collections.Generic.IEnumerator<T> CastEnumerator<T>(System.Collections.IEnumerator enumerator)
        {
            return new EnumeratorWrapper<T>(enumerator);
        }

        public static System.Collections.Generic.IEnumerable<T> CastEnumerable<T>(System.Collections.IEnumerable source)
        {
            foreach (object item in source)
            {
                // The cast from object unboxes value types exactly, so a boxed int read as long
                // throws InvalidCastException instead of widening.
                yield return (T)item;
            }
        }

        /// <summary>
        /// Holds no state of its own; every call is forwarded to the inner enumerator.
        /// </summary>
        private class EnumeratorWrapper<T> : System.Collections.Generic.IEnumerator<T>, IDisposable, System.Collections.IEnumerator
        {
            private readonly System.Collections.IEnumerator inner;

            public EnumeratorWrapper(System.Collections.IEnumerator inner)
            {
                this.inner = inner;
            }

            public T Current
            {
                get
                {
                    return (T)inner.Current;
                }
            }

            /// <summary>
            /// Does nothing, so the inner enumerator is not disposed by this wrapper.
            /// </summary>
            public void Dispose()
            {
            }

            /// <summary>
            /// The non-generic view returns the inner element as it is, without the cast.
            /// </summary>
            object System.Collections.IEnumerator.Current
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
    }
}
