/*
 * Abstract stream base that gives subclasses an OnDisposing hook. The hook runs only on explicit
 * disposal, before the base Stream cleanup.
 */
using System;
using System.IO;

namespace AlsaVia
{
    internal abstract class CallbackStream : Stream, IDisposable
    {
        protected CallbackStream() : base()
        { return; }

        protected virtual void OnDisposing()
        { return; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            { this.OnDisposing(); }

            base.Dispose(disposing);
            return;
        }
    }
}
