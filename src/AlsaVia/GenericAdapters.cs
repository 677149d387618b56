/*
 * Adapts non-generic sequences to typed ones by casting each element to T as it is read.
 * CastEnumerator wraps an existing enumerator and forwards every call, casting Current on each
 * access. CastEnumerable returns a hand-built state machine that calls the source's GetEnumerator
 * only on the first MoveNext, and disposes that enumerator when it runs out or a step throws. An
 * element of the wrong type shows up as a cast exception during iteration, not when the adapter is
 * created.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AlsaVia
{
	internal class GenericAdapters
	{
		#region Methods

		#region Methods - Public

		public static IEnumerator<T> CastEnumerator<T>(IEnumerator
			enumerator)
		{
			return new
				CastingEnumerator<T>(enumerator);
		}

		public static IEnumerable<T> CastEnumerable<T>(IEnumerable
			source)
		{
			// State -2 marks an object that is still only an enumerable, so the first
			// GetEnumerator call on the creating thread can take it over instead of allocating.
			CastingEnumerable<T> enumerable =
				new CastingEnumerable<T>(-2);
			enumerable.InitialSource = source;
			return enumerable;
		}

		#endregion Methods - Public

		#endregion Methods

		#region Nested Classes

		private class CastingEnumerator<T> : IEnumerator<T>, IDisposable, IEnumerator
		{
			#region Fields, constructors, interface implementation and events

			private readonly IEnumerator inner;

			public CastingEnumerator(IEnumerator
				enumerator)
			{
				this.inner =
					enumerator;
			}

			public T Current
			{
				get
				{
					return
						(T)this.inner.
							Current;
				}
			}

			public void Dispose()
			{
			}

			object IEnumerator.Current
			{
				get
				{
					return
						this.inner.
							Current;
				}
			}

			public bool MoveNext()
			{
				return
					this.inner.
						MoveNext();
			}

			public void Reset()
			{
				this.inner.Reset();
			}

			#endregion Fields, constructors, interface implementation and events
		}

		private sealed class CastingEnumerable<T> : IEnumerator<T>, IEnumerable<T>,
			IDisposable, IEnumerable, IEnumerator
		{
			#region Fields, constructors, interface implementation and events

			private T current;
			/// <summary>
			/// The state values are: -2 not yet enumerated, 0 enumerator not started, 1 inner
			/// enumerator obtained and mid-step, 2 positioned on an element, -1 finished.
			/// </summary>
			private int state;
			private int initialThreadId;

			public IEnumerable Source;
			public IEnumerable InitialSource;
			public object CurrentObject;
			public IEnumerator Enumerator;
			public IDisposable Disposable;

			[System.Diagnostics.DebuggerHidden]
			public CastingEnumerable(int state)
			{
				this.state = state;
				initialThreadId =
					System.Environment.
						CurrentManagedThreadId;
			}

			[System.Diagnostics.DebuggerHidden]
			IEnumerator<T> IEnumerable<T>.GetEnumerator()
			{
				CastingEnumerable<T> enumerable;
				// A second GetEnumerator call, or a call from another thread, gets a fresh
				// instance so that each enumeration has its own state; every instance reads
				// InitialSource.
				if (System.Environment.
					CurrentManagedThreadId == initialThreadId && state == -2)
				{
					state = 0;
					enumerable = this;
				}
				else
				{enumerable = new CastingEnumerable<T>(0);
				}enumerable.Source = InitialSource;
				return enumerable;
			}

			[System.Diagnostics.DebuggerHidden]
			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<T>)this).GetEnumerator();
			}

			bool IEnumerator.MoveNext()
			{
				bool completed = false;
				bool result;
				try
				{
					switch (state)
					{
						case 0:
							{
								state = -1;
								this.
									Enumerator =
									Source.
									GetEnumerator();
								state = 1;
								break;
							}
						case 2:
							{
								state = 1;
								break;
							}
						default:
							{
								completed = true;
								return false;
							}
					}
					// The cast happens here, so an element that is not a T throws, and the finally
					// block then releases the inner enumerator.
					if (Enumerator.MoveNext())
					{
						CurrentObject = Enumerator.Current;
						current = (T)CurrentObject;
						state = 2;
						result = true;
					}
					else
					{
						// Reaching the end of the source sets state -1, so any later MoveNext
						// returns false at once.
						ReleaseEnumerator();
						result = false;
					}
					completed = true;
				}
				finally
				{
					if (!completed)
					{
						((IDisposable)this).Dispose();
					}
				}return result;
			}

			T System.Collections.Generic.IEnumerator<T>.
				Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{return current;
				}
			}

			[System.Diagnostics.DebuggerHidden]
			void IEnumerator.Reset()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Only states 1 and 2 hold a live inner enumerator; in any other state there is
			/// nothing to release.
			/// </summary>
			void IDisposable.Dispose()
			{
				switch (state)
				{
					default:
						{
							return;
						}
					case 1:
					case 2:
						{
							try
							{
							}
							finally
							{
								ReleaseEnumerator();
							}
							return;
						}
				}
			}

			object IEnumerator.Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{return current;
				}
			}

			private void ReleaseEnumerator()
			{
				state = -1;
				// Enumerators that do not implement IDisposable are simply dropped.
				Disposable = Enumerator as IDisposable;
				if (Disposable != null)
				{Disposable.Dispose();
				}
			}
			#endregion Fields, constructors, interface implementation
			// and events
		}

		#endregion Nested Classes
	}
}
