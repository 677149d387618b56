/*
 * Gives derived streams an OnDispose hook that runs only on explicit disposal, before the base
 * stream disposes itself.
 */
namespace AlsaVia
{
	using System;
	using System.IO;

	abstract class CleanupStream : Stream, IDisposable
	{
		protected CleanupStream() { }

		// Methods
		protected virtual void OnDispose()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.OnDispose();
			}
			base.Dispose(disposing);
		}
	}
}
