/*
 * Exception that only subclasses or code in the same assembly can construct.
 */
using System;

namespace Failures
{
    class FailureException : Exception
    {
        /// <summary>
        /// Protected and without a message, so only subclasses call it.
        /// </summary>
        protected FailureException()
        {
        }

        internal FailureException(string message)
          : base(message)
        {
        }
    }
}
