/*
 * Abstract stream base class whose subclasses put their cleanup in OnDispose. OnDispose runs only
 * on explicit disposal, before the base stream is disposed.
 */
using System.IO;

namespace AlsaVia
{
    // Stream which runs a cleanup action when disposed.
    internal abstract class CleanupStream : Stream
    {
        protected CleanupStream()
        {
        }

        protected virtual void OnDispose()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                OnDispose();
            base.Dispose(disposing);
        }
    }
}
