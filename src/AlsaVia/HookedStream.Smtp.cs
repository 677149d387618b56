/*
 * Abstract stream base that lets derived streams run cleanup in OnDisposing before the base stream
 * finishes disposing.
 */
namespace AlsaVia
{
    using System;
    using System.IO;

    internal abstract class HookedStream : Stream, IDisposable
    {
        protected HookedStream()
        {
        }

        protected virtual void OnDisposing()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal runs the hook; finalizer-driven disposal, with disposing
            // false, skips it.
            if (disposing)
            {
                this.OnDisposing();
            }
            base.Dispose(disposing);
        }
    }
}
