/*
 * Exception type with only the implicit parameterless constructor, so the runtime's default
 * message applies.
 */
using System;

namespace AlsaVia
{
    class DefaultException : Exception
    {
    }
}
