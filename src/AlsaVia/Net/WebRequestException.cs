/*
 * Lets callers raise a WebException with a message and status, optionally adding a response, an
 * inner exception, or both.
 */
using System;
using System.Net;

namespace AlsaVia.Net
{
    class WebRequestException : WebException
    {
        public WebRequestException(string message, WebExceptionStatus status) : base(message, status)
        {
        }

        /// <summary>
        /// Passes null for the inner exception, so only the response is attached.
        /// </summary>
        public WebRequestException(string message, WebExceptionStatus status, WebResponse response) : base(message, null, status, response)
        {
        }

        /// <summary>
        /// Passes null for the response.
        /// </summary>
        public WebRequestException(string message, WebExceptionStatus status, Exception innerException) : base(message, innerException, status, null)
        {
        }

        public WebRequestException(string message, WebExceptionStatus status, WebResponse response, Exception innerException) : base(message, innerException, status, response)
        {
        }
    }
}
