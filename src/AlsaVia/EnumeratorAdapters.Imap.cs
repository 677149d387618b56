/*
 * Exposes non-generic enumerators and sequences as typed ones. Each element is cast to T only when
 * it is read, so an element of the wrong type throws InvalidCastException at that point, not when
 * the wrapper is made.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AlsaVia
{
	class EnumeratorAdapters
	{
		public static IEnumerator<T> AsGenericEnumerator<T>(IEnumerator enumerator)
		{
			return new NonGenericEnumeratorAdapter<T>(enumerator);
		}

		public static IEnumerable<T> CastEnumerable<T>(IEnumerable source)
		{
			foreach (object item in source)
				yield return (T)item;
		}

		class NonGenericEnumeratorAdapter<T> : IEnumerator<T>, IDisposable, IEnumerator
		{
			readonly IEnumerator inner;

			public NonGenericEnumeratorAdapter(IEnumerator enumerator)
			{
				inner = enumerator;
			}

			public T Current
			{
				get { return (T)inner.Current; }
			}

			/// <summary>
			/// Does nothing, and leaves the wrapped enumerator as it is.
			/// </summary>
			public void Dispose()
			{
			}

			object IEnumerator.Current
			{
				get { return inner.Current; }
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
