/*
 * Wraps another exception, reusing its message and keeping it as InnerException.
 */
using System;

namespace AlsaVia.Net
{
    class WrappedException : Exception
    {
        public WrappedException(Exception innerException)
          : base(innerException.Message, innerException)
        {
        }
    }
}
