/*
 * Defines a network exception that keeps an integer error code; the code-based constructor passes
 * ErrorMessages.GetErrorMessage of that code as the message, while the message-based constructors
 * leave the code at zero.
 */
using System;

namespace AlsaVia.Net
{
    class NetException : Exception
    {
        private readonly int errorCode;

        public NetException(string message)
            : this(message, null)
        {
        }

        public NetException(string message, Exception innerException)
            : base(message, innerException)
        {
            errorCode = 0;
        }

        public NetException(int code)
            : base(ErrorMessages.GetErrorMessage(code))
        {
            errorCode = code;
        }

        public int ErrorCode
        {
            get
            {
                return errorCode;
            }
        }

        /// <summary>
        /// Returns the same stored code as ErrorCode.
        /// </summary>
        public int ErrorNumber
        {
            get
            {
                return errorCode;
            }
        }
    }
}
