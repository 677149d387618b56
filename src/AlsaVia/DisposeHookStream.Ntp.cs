/*
 * Abstract stream base that gives subclasses an OnDisposing hook run during Dispose.
 */
using System.IO;

namespace AlsaVia
{
	internal abstract class DisposeHookStream : Stream
    {
        protected DisposeHookStream()
        {
        }

		protected virtual void OnDisposing()
        {
        }

		protected override void Dispose(bool disposing)
        {
            // The hook runs only on explicit disposal, not finalizer calls, before base cleanup.
            if (disposing)
            {
                this.OnDisposing();
            }
            base.Dispose(disposing);
        }
    }
}
