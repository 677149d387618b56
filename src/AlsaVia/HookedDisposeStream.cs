using System.IO;

namespace AlsaVia
{
	/// <summary>
	/// Adds a protected dispose method to be called by the 
	/// <see cref="Stream.Dispose()"/> method.
	/// </summary>
	/// <remarks>
	/// <para>
	/// How to inherit this class:
	/// <code>
	///	internal class MyClass : HookedDisposeStream
	/// {
	/// 	protected override void OnDisposing()
	/// 	{
	///			// Note base.Dispose() is not needed.
	/// 	}
	/// }
	/// </code>
	/// </para>
	/// </remarks>
	/// <seealso cref="Stream.Dispose()"/>
	abstract class HookedDisposeStream : Stream
	{
		protected HookedDisposeStream() : base()
		{

		}

		protected virtual void OnDisposing()
		{

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only runs on an explicit Dispose, not from a finalizer, so the hook may touch
				// other managed objects.
				OnDisposing();
			}
			// Runs after the hook so the base stream is still usable while OnDisposing cleans up.
			base.Dispose(disposing);
		}
	}
}
