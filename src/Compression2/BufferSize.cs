/*
 * Buffer size levels; no member has the value 2, and Extended jumps to 15.
 */
namespace Compression2
{
    internal enum BufferSize
    {
        Default,
        Minimal,
        Small = 3,
        Medium,
        Large,
        Maximum,
        Extended = 0xF,
    }
}
