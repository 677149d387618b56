/*
 * Exception whose only constructor requires a caller-supplied message.
 */
using System;

namespace AlsaVia
{
    class MessageException : Exception
    {
        public MessageException(string message)
            : base(message)
        {
        }
    }
}
