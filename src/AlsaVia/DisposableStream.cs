/*
 * Stream base class that sends managed disposal to an overridable OnDispose hook, then lets the
 * base Stream finish its own cleanup.
 */
using System.IO;

namespace AlsaVia
{
	internal abstract class DisposableStream : Stream
	{
		protected DisposableStream()
		{}
		
		protected virtual void OnDispose()
		{}
        
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				OnDispose();
			} // if
			base.Dispose(disposing);
		} // Dispose
	} // DisposableStream
}
