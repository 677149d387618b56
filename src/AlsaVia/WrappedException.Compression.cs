/*
 * Wraps another exception, keeping it as the inner exception and copying its message unless a
 * message is given.
 */
using System;

namespace AlsaVia {
    class WrappedException : Exception {
        /// <summary>
        /// A null innerException throws NullReferenceException here, because its Message is read
        /// before the base constructor runs.
        /// </summary>
        public WrappedException(Exception innerException) : this(innerException.Message, innerException) { }
        public WrappedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
