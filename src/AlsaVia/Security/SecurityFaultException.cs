/*
 * Exception holding a message and, optionally, the exception behind it; internal by default.
 */
using System;

namespace AlsaVia.Security {

    class SecurityFaultException : Exception {

        public SecurityFaultException(string message) : base(message) { }

        /// <summary>
        /// The wrapped exception stays reachable through InnerException.
        /// </summary>
        public SecurityFaultException(string message, Exception innerException) : base(message, innerException) { }
    }
}
