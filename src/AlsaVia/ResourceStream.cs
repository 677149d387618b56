/*
 * Abstract stream base that gives subclasses an OnDispose hook, which runs during disposal.
 */
using System.IO;

namespace AlsaVia
{
    internal abstract class ResourceStream : System.IO.Stream
    {
        protected ResourceStream()
        {
        }

        protected virtual void OnDispose()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The hook is skipped on finalizer calls, where disposing is false.
            if (disposing)
            {
                OnDispose();
            }
            base.Dispose(disposing);
        }
    }
}
