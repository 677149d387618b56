/*
 * Exception that carries only a message, passed to the base class.
 */
using System;

namespace AlsaVia
{
    internal class MessageException : Exception
    {
        public MessageException(string message)
            : base(message)
        {
        }
    }
}
