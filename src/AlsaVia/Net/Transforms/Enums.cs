/*
 * Internal enums for transform parse results, flags, output sections, error codes and priority
 * levels.
 */
using System;

namespace AlsaVia.Net.Transforms
{
    internal enum ParseStatus
    {
        Failed,
        Succeeded
    }

    /// <summary>
    /// Output (3) and Final (5) each contain the Input bit (1), so a flag test for Input succeeds
    /// for both.
    /// </summary>
    [Flags]
    internal enum TransformFlags
    {
        None,
        Input,
        Output = 3,
        Final = 5
    }

    internal enum OutputKind
    {
        Header = 1,
        Body,
        Footer
    }

    internal enum ErrorCode
    {
        Ok,
        Timeout,
        Busy = 3,
        Closed,
        Aborted,
        Corrupt,
        Fatal = 0xf
    }

    internal enum PriorityLevel
    {
        Low,
        Medium,
        High
    }
}
