/*
 * Adapts non-generic enumeration to generic types by casting each element to T when it is read:
 * WrapEnumerator wraps an IEnumerator, and CastEnumerable lazily yields the items of an
 * IEnumerable.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AlsaVia
{
	internal class EnumeratorHelper
	{
		public EnumeratorHelper()
		{
		}

		public static IEnumerator<T> WrapEnumerator<T>(IEnumerator enumerator)
		{
			return new TypedEnumeratorWrapper<T>(enumerator);
		}

		public static IEnumerable<T> CastEnumerable<T>(IEnumerable source)
		{
			foreach (object item in source)
			{
				yield return (T)item;
			}
		}

		private class TypedEnumeratorWrapper<T> : IEnumerator<T>, IDisposable, IEnumerator
		{
			private readonly IEnumerator enumerator;

			public TypedEnumeratorWrapper(IEnumerator innerEnumerator)
			{
				this.enumerator = innerEnumerator;
			}

			public T Current
			{
				get
				{
					// The cast runs on every read, so an element that is not a T throws
					// InvalidCastException here and not when the wrapper is built.
					return (T)((object)this.enumerator.Current);
				}
			}

			/// <summary>
			/// Empty, so disposing the wrapper never disposes the wrapped enumerator.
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
	}
}
