/*
 * Derived types can construct it without a message; only this assembly can pass one.
 */
using System;

namespace Exceptions
{
    class GenericException : Exception
    {
        protected GenericException()
        {
        }

        internal GenericException(string message) : base(message)
        {
        }
    }
}
