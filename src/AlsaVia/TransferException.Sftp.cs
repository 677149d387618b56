/*
 * Wraps another exception as a transfer failure, keeping it as the inner exception and optionally
 * overriding its message.
 */
using AlsaVia.FileSystem;
using System;

namespace AlsaVia
{
    class TransferException : Exception
    {
        #region Public Constructors

        /// <summary>
        /// Reuses the inner exception's message, so innerException must not be null.
        /// </summary>
        public TransferException(Exception innerException)
            : this(innerException.Message, innerException)
        {
        }

        public TransferException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion
    }
}
