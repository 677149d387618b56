/*
 * Adapts non-generic enumerators and sequences to generic ones by casting each element to T as it
 * is read. An element that is not a T throws InvalidCastException only when it is reached, not
 * when the adapter is created.
 */
using System.Collections.Generic;
using System;
using System.Collections;

namespace AlsaVia
{
	internal class EnumeratorAdapters
	{
		private class NonGenericEnumeratorWrapper<T> : IEnumerator<T>, IDisposable, IEnumerator
		{
			private readonly IEnumerator enumerator;

			public T Current
			{
				get
				{
					return (T)this.enumerator.Current;
				}
			}

			public NonGenericEnumeratorWrapper(IEnumerator enumerator)
			{
				this.enumerator = enumerator;
			}

			/// <summary>
			/// Does nothing, so disposing the wrapper never disposes the wrapped enumerator.
			/// </summary>
			public void Dispose()
			{
			}

			object IEnumerator.Current
			{
				get
				{
					return this.enumerator.Current;
				}
			}

			public bool MoveNext()
			{
				return this.enumerator.MoveNext();
			}

			public void Reset()
			{
				this.enumerator.Reset();
			}
		}

		public static IEnumerator<T> AsGenericEnumerator<T>(IEnumerator enumerator)
		{
			return new NonGenericEnumeratorWrapper<T>(enumerator);
		}

		public static IEnumerable<T> AsGenericEnumerable<T>(IEnumerable enumerable)
		{
			foreach(object item in enumerable)
				yield return (T)item;
		}
	}
}
