/*
 * Abstract Stream base that runs the OnDisposing hook only on explicit disposal, before the base
 * Stream cleanup.
 */
using System;
using System.IO;

namespace AlsaVia
{
	abstract internal class DisposeAwareStream : Stream, System.IDisposable
	{
		protected DisposeAwareStream()
		{
		}

		virtual protected void OnDisposing()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				OnDisposing();

			base.Dispose(disposing);
		}
	}
}
