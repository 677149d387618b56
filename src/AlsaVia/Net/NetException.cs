/*
 * Network exception carrying an integer error code: the code constructor takes its message from
 * NetErrors.GetErrorMessage, while message-only constructors leave the code at zero.
 */
using System;
namespace AlsaVia.Net
{
    class NetException : Exception
    {
        readonly int errorCode;
        public NetException(string message) : this(message, (Exception)null) { }
        public NetException(string message, Exception innerException) : base(message, innerException)
        {
            errorCode = 0;
        }
        public NetException(int errorCode) : base(NetErrors.GetErrorMessage(errorCode))
        {
            this.errorCode = errorCode;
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
