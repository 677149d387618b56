/*
 * Gives derived streams one OnDisposing hook that runs only on explicit disposal, before the base
 * Stream finishes its own disposal.
 */
using System;
using System.IO;


namespace AlsaVia
{
    internal abstract class CleanupStream : Stream, IDisposable
    {
        protected CleanupStream()
        {
        }

        protected virtual void OnDisposing()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.OnDisposing();
            }
            base.Dispose(disposing);
        }
    }
}
