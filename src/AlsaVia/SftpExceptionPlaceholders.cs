/*
 * Declares an empty marker attribute and two exception types with no members.
 */
using System;

namespace AlsaVia
{
    internal class MarkerAttribute : Attribute
    {
    }

    internal class SftpException : Exception
    {
    }

    internal class SftpOperationException : Exception
    {
    }
}
