/*
 * Adapts non-generic enumerations to typed ones by casting each element to T. WrapEnumerator hands
 * back a CastEnumerator that forwards MoveNext, Reset and Current to the inner enumerator.
 * WrapEnumerable is a lazy iterator. In both, an element of the wrong type throws only when it is
 * read, not when it is wrapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace AlsaVia
{
	internal class EnumeratorAdapter
	{
		public static IEnumerator<T> WrapEnumerator<T>(IEnumerator enumerator)
		{
			return new EnumeratorAdapter.CastEnumerator<T>(enumerator);
		}
		public static IEnumerable<T> WrapEnumerable<T>(IEnumerable source)
		{
			foreach (object currentObject in source)
			{
				yield return (T)currentObject;
			}
		}
		private class CastEnumerator<T> : IDisposable, IEnumerator<T>, IEnumerator
		{
			private readonly IEnumerator inner;
			public CastEnumerator(IEnumerator enumerator)
			{
				this.inner = enumerator;
			}
			public T Current
			{
				get
				{
					return (T)((object)this.inner.Current);
				}
			}
			/// <summary>
			/// Empty body, so disposing this wrapper never disposes the inner enumerator.
			/// </summary>
			public void Dispose()
			{
			}
			object IEnumerator.Current
			{
				get
				{
					return this.inner.Current;
				}
			}
			public bool MoveNext()
			{
				return this.inner.MoveNext();
			}
			public void Reset()
			{
				this.inner.Reset();
			}
		}
	}
}
