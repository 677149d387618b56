/*
 * Internal exception that wraps another one, reusing its message unless a message is given.
 */
using System;

namespace AlsaVia
{
    internal class WrappedException : Exception
    {
        /// <summary>
        /// A null innerException throws NullReferenceException here, since its Message is read
        /// first.
        /// </summary>
        public WrappedException(Exception innerException) : this(innerException.Message, innerException)
        {
        }

        public WrappedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
