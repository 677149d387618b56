/*
 * Abstract stream base that calls an overridable cleanup hook during disposal, before the base
 * stream's own disposal runs.
 */
using System.IO;

namespace AlsaVia
{
    internal abstract class CleanupStream : Stream
    {
        protected CleanupStream()
        {
        }

        protected virtual void OnDisposing()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The hook runs only on explicit disposal, not from the finalizer path.
            if (disposing)
            {
                OnDisposing();
            }
            base.Dispose(disposing);
        }
    }
}
