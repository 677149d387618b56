/*
 * Abstract stream giving subclasses an OnDisposing hook during explicit disposal.
 */
using System.IO;
using System.Security;

using AlsaVia;

namespace AlsaVia
{
	abstract class NotifyingStream : Stream
	{
		protected NotifyingStream()
		{
		}

		protected virtual void OnDisposing()
		{
		}

		protected override void Dispose(bool disposing)
		{
			// The hook runs before base disposal, and never when disposing is false.
			if (disposing)
			{
				this.OnDisposing();
			}
			base.Dispose(disposing);
		}
	}
}
