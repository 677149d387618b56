/*
 * Abstract stream base that calls the OnDisposing hook during explicit disposal, before the base
 * Stream disposal, and skips the hook when disposing is false.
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
            if (disposing)
            {
                OnDisposing();
            }
            base.Dispose(disposing);
        }
    }
}
