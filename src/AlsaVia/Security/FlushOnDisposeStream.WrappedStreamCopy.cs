/*
 * Stream wrapper that flushes the wrapped stream on explicit disposal and never calls the base
 * Dispose.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace AlsaVia.Security
{
    internal class FlushOnDisposeStream : ns21.WrappedStream
    {
        private bool disposed;

        public FlushOnDisposeStream(System.IO.Stream stream)
            : base(stream)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes later Dispose calls skip the flush.
            if (disposing && !disposed)
            {
                Stream_0.Flush();
            }
            disposed = true;
        }
    }
}
