/*
 * Gives Stream subclasses an OnDisposing hook that runs before base cleanup, only when disposing
 * is true.
 */
using System.IO;
namespace AlsaVia
{
	internal abstract class DisposableStreamBase : Stream
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				OnDisposing();
			}
			base.Dispose(disposing);
		}

		protected virtual void OnDisposing()
		{
		}

		protected DisposableStreamBase()
		{
		}
	}
}
