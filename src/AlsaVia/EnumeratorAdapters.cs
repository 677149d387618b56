using System;
using System.Collections;
using System.Collections.Generic;

namespace AlsaVia
{
    /// <summary>
    /// Provides adapters between untyped and typed enumerators and enumerables.
    /// </summary>
    internal class EnumeratorAdapters
    {
        /// <summary>
        /// Casts a untyped <see cref="IEnumerator"/> into an <see cref="IEnumerator{T}"/>
        /// </summary>
        /// <typeparam name="T">Target type</typeparam>
        /// <param name="enumerator">The untyped enumerator to wrap.</param>
        /// <returns>A typed enumerator over the elements of <paramref name="enumerator"/>.</returns>
        public static IEnumerator<T> AsTypedEnumerator<T>(IEnumerator enumerator)
        {
            // The adapter forwards every call to the untyped enumerator, so elements are cast one
            // at a time as they are read; a wrong element type fails on access, not here.
            return new TypedEnumeratorAdapter<T>(enumerator);
        }

        /// <summary>
        /// Casts a untyped <see cref="IEnumerable"/> into an <see cref="IEnumerable{T}"/>.
        /// </summary>
        /// <typeparam name="T">Target type</typeparam>
        /// <param name="enumerable">The IEnumerable to cast.</param>
        /// <returns>The <see cref="IEnumerable{T}"/> set from the untyped <paramref name="enumerable"/>.</returns>
        public static IEnumerable<T> CastEach<T>(IEnumerable enumerable)
        {
            // The foreach casts each element to T, so an element of another type throws
            // InvalidCastException when it is reached, after earlier elements were already
            // yielded; a null enumerable throws on first enumeration, not on the call.
            foreach (T item in enumerable)
            {
                // Because this is an iterator, nothing runs until the caller starts enumerating,
                // and each enumeration walks the source again.
                yield return item;
            }
        }

        /// <summary>
        /// Wraps <see cref="IEnumerator"/> to cast it as a typed generic
        /// <see cref="IEnumerator{T}"/>. 
        /// </summary>
        /// <typeparam name="T">The generic target Type</typeparam>
        /// <threadsafety static="true" instance="false"/>
        private class TypedEnumeratorAdapter<T> : IEnumerator<T>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="TypedEnumeratorAdapter{T}"/> class.
            /// </summary>
            /// <param name="enumerator">Untyped <see cref="IEnumerator"/> to cast as <see cref="IEnumerator{T}"/>.</param>
            public TypedEnumeratorAdapter(IEnumerator enumerator)
            {
                // Set IEnumerator
                this.innerEnumerator = enumerator;
            }

            /// <summary>
            /// <para>Gets the current element in the collection.</para>
            /// <para>When this method is called, the enumerator is assumed to have already been initialized.</para>
            /// <para>A successful iteration must have been performed by calling the <see cref="MoveNext"/> method.</para>
            /// </summary>
            /// <returns>The current element in the collection.</returns>
            /// <remarks>
            /// Do not rely on the stored information about the current element by caching any arbitrary variable helapers.
            /// The stored value can be changed by calling the <see cref="MoveNext"/> and <see cref="Reset"/> methods
            /// </remarks>
            public T Current
            {
                // The cast happens on every read of Current; for a value type T a null element
                // throws instead of giving a default.
                get { return (T)innerEnumerator.Current; }
            }

            /// <summary>
            /// <para>Gets the current element in the collection.</para>
            /// <para>When this method is called, the enumerator is assumed to have already been initialized.</para>
            /// <para>A successful iteration must have been performed by calling the <see cref="MoveNext"/> method.</para>
            /// </summary>
            /// <returns>The current element in the collection.</returns>
            /// <remarks>
            /// Do not rely on the stored information about the current element by caching any arbitrary variable helapers.
            /// The stored value can be changed by calling the <see cref="MoveNext"/> and <see cref="Reset"/> methods
            /// </remarks>
            object IEnumerator.Current
            {
                // The non-generic Current returns the element uncast, so it never throws a cast
                // error even when the typed Current would.
                get { return innerEnumerator.Current; }
            }

            /// <summary>
            /// Does nothing; the wrapped enumerator is not disposed.
            /// </summary>
            public void Dispose()
            {
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            /// <returns>
            /// true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.
            /// </returns>
            /// <exception cref="T:System.InvalidOperationException">The collection was modified after the enumerator was created.</exception>
            public bool MoveNext()
            {
                // Advancing is delegated unchanged, so the source's rules on modification during
                // enumeration still apply.
                return innerEnumerator.MoveNext();
            }

            /// <summary>
            /// Sets the enumerator to its initial position.
            /// </summary>
            /// <exception cref="T:System.InvalidOperationException">The collection was modified after the enumerator was created.</exception>
            public void Reset()
            {
                // Reset is delegated unchanged; sources that do not support it still throw.
                innerEnumerator.Reset();
            }

            #region Local Fields

            /// <summary>
            /// The internal <see cref="IEnumerator"/>
            /// </summary>
            private readonly IEnumerator innerEnumerator;

            #endregion Local Fields
        }
    }
}
