/*
 * Abstract stream that runs the OnCleanup hook on explicit disposal, before base stream disposal.
 */
using System.IO;

namespace AlsaVia
{
	abstract class CleanupStream : Stream
	{
		protected CleanupStream()
		{
		}

		protected virtual void OnCleanup()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.OnCleanup();
			}
			base.Dispose(disposing);
		}
	}
}
