/*
 * Flags in which Chained (3) and Padded (5) each include the Forward bit 1.
 */
using System;

namespace Compression2
{
    [Flags]
    internal enum CodecMode
    {
        None = 0,
        Forward = 1,
        Chained = 3,
        Padded = 5
    }
}
