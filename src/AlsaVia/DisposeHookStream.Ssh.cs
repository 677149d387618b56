/*
 * An abstract stream base that calls an overridable OnDisposing hook during explicit disposal.
 */
using System;
using System.IO;

namespace AlsaVia
{
    internal abstract class DisposeHookStream : Stream, IDisposable
    {
        protected DisposeHookStream()
        {
        }

        protected virtual void OnDisposing()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Finalizer-driven disposal (disposing false) skips the hook, because other managed
            // objects may already be finalized by then.
            if (disposing)
            {
                this.OnDisposing();
            }
            base.Dispose(disposing);
        }
    }
}
