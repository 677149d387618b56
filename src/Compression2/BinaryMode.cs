/*
 * Internal on/off switch for binary mode; Off is the zero default.
 */
namespace Compression2
{
    internal enum BinaryMode
    {
        Off,
        On
    }
}
