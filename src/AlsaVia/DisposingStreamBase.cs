/*
 * Abstract stream base whose managed disposal calls the overridable OnDisposing hook before the
 * base Stream disposal runs.
 */
using System.IO;

namespace AlsaVia
{
	/// <exclude/>
	abstract class DisposingStreamBase : Stream
	{
		protected DisposingStreamBase()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing == true)
			{
				this.OnDisposing();
			}
			base.Dispose(disposing);
		}
		protected virtual void OnDisposing()
		{
		}
	}
}
