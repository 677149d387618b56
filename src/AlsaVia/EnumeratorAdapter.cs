/*
 * Adapts non-generic enumeration to the generic interfaces by casting each element to T only when
 * it is reached. A wrong element type therefore shows up as a cast exception during iteration, not
 * when the adapter is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AlsaVia
{
    class EnumeratorAdapter
    {
        public static IEnumerator<T> AsTypedEnumerator<T>(IEnumerator enumerator)
        {
            return new TypedEnumeratorWrapper<T>(enumerator);
        }

        /// <summary>
        /// Runs lazily: nothing is read from source and nothing is cast until the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<T> CastToEnumerable<T>(IEnumerable source)
        {
            foreach (object item in source)
            {
                yield return (T)item;
            }
        }
		
        class TypedEnumeratorWrapper<T> : IEnumerator<T>, IDisposable, IEnumerator
        {
            private readonly IEnumerator innerEnumerator;

            public TypedEnumeratorWrapper(IEnumerator enumerator)
            {
                innerEnumerator = enumerator;
            }
			
            public T Current
            {
                get
                {
                    return (T)innerEnumerator.Current;
                }
            }
			
            /// <summary>
            /// Does nothing, so disposing the wrapper leaves the wrapped enumerator undisposed.
            /// </summary>
            public void Dispose()
            {
            }
			
            object IEnumerator.Current
            {
                get
                {
                    return innerEnumerator.Current;
                }
            }
			
            public bool MoveNext()
            {
                return innerEnumerator.MoveNext();
            }
			
            public void Reset()
            {
                innerEnumerator.Reset();
            }
        }
    }
}
