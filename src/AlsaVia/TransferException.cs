/*
 * Wraps another exception as its inner exception, reusing that exception's message unless a
 * separate message is given.
 */
using System;

namespace AlsaVia
{
    class TransferException : Exception
    {
        /// <summary>
        /// Reads the message from innerException, so passing null throws NullReferenceException
        /// here.
        /// </summary>
        public TransferException(Exception innerException)
            : this(innerException.Message, innerException)
        {

        }
        public TransferException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
