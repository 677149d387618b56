/*
 * A Stream base whose OnDispose hook runs only on explicit disposal, before Stream's own cleanup.
 */
using System.IO;

namespace AlsaVia
{
	internal abstract class DisposableStream:Stream
	{
		protected DisposableStream()
		{
		}
		
		protected virtual void OnDispose()
		{
		}
		
		protected override void Dispose(bool disposing)
		{
			if(disposing)
				OnDispose();
			base.Dispose(disposing);
		}
	}
}
