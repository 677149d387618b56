/*
 * Abstract stream base that gives subclasses an OnDisposing hook for their own cleanup during
 * disposal.
 */
using System;
using System.IO;

namespace AlsaVia
{
    internal abstract class ResourceStream : Stream, IDisposable
    {
        protected ResourceStream()
        {
        }

        protected virtual void OnDisposing()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The hook runs only on an explicit Dispose, not from a finalizer, and before the
                // base stream disposes.
                this.OnDisposing();
            }
            base.Dispose(disposing);
        }
    }
}
