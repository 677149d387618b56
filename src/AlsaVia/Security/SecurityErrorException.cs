/*
 * Exception carrying a message and, optionally, the exception that caused it; internal by default.
 */
using System;

namespace AlsaVia.Security {

    class SecurityErrorException : Exception {

        public SecurityErrorException(string message) : base(message) { }

        /// <summary>
        /// The cause becomes InnerException, keeping its stack trace.
        /// </summary>
        public SecurityErrorException(string message, Exception innerException) : base(message, innerException) { }
    }
}
