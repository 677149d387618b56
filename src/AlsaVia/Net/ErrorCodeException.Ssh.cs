/*
 * Exception carrying an integer error code: either the message is given and the code stays zero,
 * or the message is looked up from the code.
 */
using System;

namespace AlsaVia.Net {
    class ErrorCodeException : Exception {
        private readonly int errorCode;

        public ErrorCodeException(string message)
            : this(message, null) {
        }

        public ErrorCodeException(string message, Exception inner)
            : base(message, inner) {
            // Both message-only constructors end here, so their code reads as zero.
            errorCode = 0;
        }

        public ErrorCodeException(int errorCode)
            : base(ErrorMessages.GetMessage(errorCode)) {
            this.errorCode = errorCode;
        }

        public int ErrorCode { get { return errorCode; } }
        /// <summary>
        /// Returns the same value as ErrorCode.
        /// </summary>
        public int ErrorNumber { get { return errorCode; } }
    }
}
