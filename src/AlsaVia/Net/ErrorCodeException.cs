/*
 * An exception that carries an integer error code. Built from a code, it takes its message from
 * ErrorMessages.GetMessage; built from a message, its code is zero.
 */
using System;

namespace AlsaVia.Net
{
    internal class ErrorCodeException : Exception
    {
        /// <summary>
        /// Passes a null inner exception to the two-argument constructor, so the code is zero here
        /// too.
        /// </summary>
        public ErrorCodeException(string message)
            : this(message, null)
        {
        }

        public ErrorCodeException(string message, Exception innerException)
            : base(message, innerException)
        {
            errorCode = 0;
        }

        public ErrorCodeException(int code)
            : base(ErrorMessages.GetMessage(code))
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
        /// Returns the same value as ErrorCode.
        /// </summary>
        public int ErrorNumber
        {
            get
            {
                return errorCode;
            }
        }

        private readonly int errorCode;
    }
}
