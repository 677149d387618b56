/*
 * Codec flush levels; Finish (3) includes the Flush bit (1).
 */
using System;

[Flags]
internal enum FlushMode
{
    None = 0,
    Flush = 1,
    Finish = 3
}
