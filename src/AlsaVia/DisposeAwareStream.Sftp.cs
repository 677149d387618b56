/*
 * Subclasses override OnDisposing to run cleanup only on explicit Dispose, before the base Stream
 * releases its resources.
 */
using System.IO;

namespace AlsaVia
{
    abstract class DisposeAwareStream : Stream
    {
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
